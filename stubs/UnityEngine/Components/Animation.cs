// Stand-in for UnityEngine's legacy Animation: no curves are applied; a played clip counts as playing for its length on the simulated clock.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PlayMode { StopSameLayer, StopAll }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationClip> _clips = new Dictionary<string, AnimationClip>();
        string _current;
        float _end = float.NegativeInfinity;

        public AnimationClip clip { get; set; }

        // stand-in only: the start gives an object its clips, as the scene would
        public void AddClip(AnimationClip clip, string newName) { _clips[newName] = clip; }

        float Length(string name)
        {
            var c = name == null ? clip : _clips.TryGetValue(name, out var found) ? found : null;
            return c != null ? c.length : 0f;
        }

        public bool isPlaying => Time.time < _end;

        public bool Play() { return Play(null); }
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            _current = animation;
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
