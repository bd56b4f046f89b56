using System;
using System.Collections.Generic;

namespace TMPro
{
    /// <summary>
    /// Simple class to handle invokes as an 'event'.
    /// </summary>
    public class FastAction
    {
        /// <summary>
        /// Delegates run in insertion order; the lookup maps each delegate to its list node, so
        /// Remove needs no scan of the list.
        /// </summary>
        private LinkedList<Action> delegates = new LinkedList<Action>();

        private Dictionary<Action, LinkedListNode<Action>> lookup = new Dictionary<Action, LinkedListNode<Action>>();

        public void Add(Action rhs)
        {
            // Though it is possible to add the same delegate twice to multi cast delegate...
            if (this.lookup.ContainsKey(rhs))
            {
                // its wrong behave. some obj won't know 
                return;
            }

            // it will keep the order we are adding and make it faster.
            this.lookup[rhs] = this.delegates.AddLast(rhs);
        }

        public void Remove(Action rhs)
        {
            LinkedListNode<Action> node;
            if (this.lookup.TryGetValue(rhs, out node))
            {
                this.lookup.Remove(rhs);
                this.delegates.Remove(node);
            }
        }

        public void Call()
        {
            // The next node is taken before each call, so a callback may remove itself during Call
            // without ending the walk.
            for (LinkedListNode<Action> current = this.delegates.First; current != null; )
            {
                LinkedListNode<Action> next = current.Next;
                current.Value();
                current = next;
            }
        }
    }
}
