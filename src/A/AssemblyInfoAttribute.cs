/*
 * Defines an attribute whose constructor accepts a string and discards it.
 */
using System;

namespace A
{
	public class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
