/*
 * Keeps callbacks in insertion order in a linked list. A dictionary maps each callback to its
 * node, so Add ignores duplicates and Remove needs no list scan. Call invokes the callbacks in
 * order.
 */
using System;
using System.Collections.Generic;

namespace TMPro {
	public class FastAction
	{
		private LinkedList<Action> delegates = new LinkedList<Action>();
		private Dictionary<Action, LinkedListNode<Action>> lookup = new Dictionary<Action, LinkedListNode<Action>>();
		
		public void Add(Action rhs)
		{
			// Delegates with the same target and method are equal keys, so adding the same one
			// again is ignored.
			if (lookup.ContainsKey(rhs))
				return;
			lookup[rhs] = delegates.AddLast(rhs);
		}
		public void Remove(Action rhs)
		{
			LinkedListNode<Action> node;
			if (lookup.TryGetValue(rhs, out node))
			{
				lookup.Remove(rhs);
				delegates.Remove(node);
			}
		}
		public void Call()
		{
			for (LinkedListNode<Action> current = delegates.First; current != null; current = current.Next)
				current.Value();
		}
	}
}
