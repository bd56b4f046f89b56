// Stand-in for UnityEngine's legacy Animation: no curves are applied; a played clip counts as playing for its length on the simulated clock and sends its events.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PlayMode { StopSameLayer, StopAll }

    public class AnimationEvent
    {
        public string functionName { get; set; }
        public int intParameter { get; set; }
        public float time { get; set; }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
        internal readonly List<AnimationEvent> m_events = new List<AnimationEvent>();
        public void AddEvent(AnimationEvent evt) { m_events.Add(evt); }   // in the order of their time
    }

    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationClip> _clips = new Dictionary<string, AnimationClip>();
        string _current;
        float _end = float.NegativeInfinity, _start;
        int _fired;

        public AnimationClip clip { get; set; }

        // stand-in only: the start gives an object its clips, as the scene would
        public void AddClip(AnimationClip clip, string newName) { _clips[newName] = clip; }

        AnimationClip Clip(string name) => name == null ? clip : _clips.TryGetValue(name, out var found) ? found : null;
        float Length(string name) => Clip(name)?.length ?? 0f;

        // the playing clip's events call their function on the object's scripts as their time passes
        void Update()
        {
            var c = Clip(_current);
            while (c != null && _end > float.NegativeInfinity && _fired < c.m_events.Count && Time.time >= _start + c.m_events[_fired].time)
                gameObject.SendMessage(c.m_events[_fired].functionName, c.m_events[_fired++].intParameter);
        }

        public bool isPlaying => Time.time < _end;

        public bool Play() { return Play(null); }
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            _current = animation;
            _start = Time.time;
            _fired = 0;
            _end = Time.time + Length(animation);
            return true;
        }

        public void PlayQueued(string animation)
        {
            _current = animation;
            _end = Mathf.Max(_end, Time.time) + Length(animation);
        }

        public void Rewind() { if (isPlaying) _end = Time.time + Length(_current); }
        public void Stop(string name) { if (name == _current) _end = float.NegativeInfinity; }
    }
}
