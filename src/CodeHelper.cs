/*
 * Loads an assembly from bytes supplied by ResourceManager and resolves type names against it,
 * falling back to the game's own Assembly-CSharp. Found types are cached by name, but names that
 * resolve to nothing are not cached, so every lookup of such a name searches again.
 */
using UnityEngine;
using System.Reflection;
using System;
using System.Collections.Generic;

public class CodeHelper : SingletonBehaviour<CodeHelper>
{
	Assembly assembly;
    Dictionary<string, Type> types = new Dictionary<string, Type>();

	protected override void Awake()
	{
		base.Awake();

		// ResourceManager is created here because LoadCode is called on its instance next.
		GameObject resGo = new GameObject("ResourceManager");
		resGo.AddComponent<ResourceManager>();

		byte[] codeBuf = SingletonBehaviour<ResourceManager>.instance.LoadCode();
		if (codeBuf.Length > 0)
		{
			assembly = Assembly.Load(codeBuf);
		}
	}

	public void Refresh()
	{
		types.Clear();
		byte[] codeBuf = SingletonBehaviour<ResourceManager>.instance.LoadCode();
		// Empty bytes keep the previously loaded assembly, though the type cache is already
		// cleared.
		if (codeBuf.Length > 0)
		{
			assembly = Assembly.Load(codeBuf);
		}
	}

	public Type GetType(string className)
	{
		if (types.ContainsKey(className))
		{
			return types[className];
		}
		Type type = null;
        if (assembly != null)
        {
            type = assembly.GetType(className, false, false);
            if (type == null)
            {
                type = Type.GetType(className + ",Assembly-CSharp");
            }
			if (type != null)
			{
				types.Add(className, type);
			}
            return type;
        }
        type = Type.GetType(className + ",Assembly-CSharp");
		if (type != null)
		{
			types.Add(className, type);
		}
		return type;
	}
}
