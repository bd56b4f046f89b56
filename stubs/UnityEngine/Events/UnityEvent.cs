// Stand-in for UnityEngine.Events (UnityEvent, UnityAction): the members the game calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public enum UnityEventCallState { Off, RuntimeOnly }

    [Serializable]
    public abstract class UnityEventBase
    {
        // persistent calls: what a scene's inspector wiring holds; Instantiate copies them, not the runtime listeners
        [SerializeField] internal List<UnityAction> m_PersistentCalls = new List<UnityAction>();
        [SerializeField] internal List<UnityEventCallState> m_PersistentStates = new List<UnityEventCallState>();
        [NonSerialized] List<UnityAction> m_Calls;
        internal List<UnityAction> Calls => m_Calls ??= new List<UnityAction>();

        public void RemoveAllListeners() { Calls.Clear(); }

        public void SetPersistentListenerState(int index, UnityEventCallState state)
        {
            if (index < m_PersistentStates.Count) m_PersistentStates[index] = state;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Calls.Add(call); }

        // stand-in only: the start wires a scene's button binding with it, as the inspector would
        public void AddPersistentListener(UnityAction call)
        {
            m_PersistentCalls.Add(call);
            m_PersistentStates.Add(UnityEventCallState.RuntimeOnly);
        }

        public void Invoke()
        {
            for (int i = 0; i < m_PersistentCalls.Count; i++)
                if (m_PersistentStates[i] != UnityEventCallState.Off) m_PersistentCalls[i]();
            foreach (var call in Calls.ToArray()) call();
        }
    }
}
