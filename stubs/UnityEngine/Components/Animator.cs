// Stand-in for UnityEngine's Animator (parameters kept; no state machine runs), its controller and state-machine behaviours.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; set; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
    }

    public class Animator : Behaviour
    {
        // the parameters in the order they were first set, and their values
        readonly List<AnimatorControllerParameter> _parameters = new List<AnimatorControllerParameter>();
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        readonly List<StateMachineBehaviour> _behaviours = new List<StateMachineBehaviour>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;

        public AnimatorControllerParameter[] parameters => _parameters.ToArray();
        public int parameterCount => _parameters.Count;
        public AnimatorControllerParameter GetParameter(int index) { return _parameters[index]; }

        void Set(string name, object value)
        {
            // An unknown name becomes a new parameter here, while Unity takes parameters from the
            // controller and warns about an unknown name and ignores it.
            if (!_parameters.Exists(p => p.name == name)) _parameters.Add(new AnimatorControllerParameter { name = name });
            _values[name] = value;
        }

        public void SetTrigger(string name) { Set(name, true); }
        public void SetInteger(string name, int value) { Set(name, value); }
        public void SetBool(string name, bool value) { Set(name, value); }
        public void SetFloat(string name, float value) { Set(name, value); }
        public bool GetBool(string name) { return _values.TryGetValue(name, out var v) && v is bool b && b; }

        // values back to their defaults
        public void Rebind() { _values.Clear(); }
        public void Stop() { }

        // the controller's behaviour of that type, one per animator
        public T GetBehaviour<T>() where T : StateMachineBehaviour, new()
        {
            foreach (var b in _behaviours) if (b is T t) return t;
            // Makes and keeps one when none exists, so this stub never gives null, while Unity
            // gives null when the controller has no behaviour of that type.
            var made = new T();
            _behaviours.Add(made);
            return made;
        }

        // Unity's name hash: CRC-32 of the UTF-8 string
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
            }
            return (int)~crc;
        }
    }
}
