/*
 * Chains comparison functions: Compare returns the first non-zero result, so later functions only
 * break ties, and returns 0 when all agree or none are given.
 */
using UnityEngine;
using System.Collections.Generic;

using Comparer = System.Collections.Generic.Comparer<WuJiang>;

public class Sort<T> : System.Collections.Generic.IComparer<T>
{
	public Sort(params System.Func<T,T,int>[] comparers){
		Comparers = comparers;
	}

	public static Sort<T> By(params System.Func<T,T,int>[] comparers){
		return new Sort<T>(comparers);
	}

	public int Compare(T x,T y){
		foreach(var comparer in Comparers){
			int r = comparer(x,y);
			if(r != 0){
				return r;
			}
		}
		return 0;
	}
	
	public System.Func<T,T,int>[] Comparers {get;private set;}
}
