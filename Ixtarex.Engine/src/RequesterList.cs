/*
 * Keeps a set of requester names, and a name added many times is stored once, so one Return
 * removes it.
 */
using System.Collections.Generic;

namespace Ixtarex.Engine
{
	public class RequesterList
	{
		SortedSet<string> hashSet= new SortedSet<string>();

		public int Count { get{ return hashSet.Count; } }
		public bool IsEmpty{ get{ return hashSet.Count==0; } }
		public bool HasRequesters{ get{ return hashSet.Count>0; } }

		public void Request(string requester)
		{
			hashSet.Add(requester);
		}

		public void Return(string requester)
		{
			hashSet.Remove(requester);
		}
	}
}
