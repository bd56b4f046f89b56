// Stand-in for UnityEngine's AudioSource and AudioClip: nothing is heard; a playing source's time runs on the simulated clock up to its clip's length.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        // a blank clip has no samples; the start or a test may give a clip its length
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        AudioClip _clip;
        float _time;          // position when last paused or set
        float _startedAt;     // Time.time when the position was last taken, while playing
        bool _playing, _paused;

        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public AudioClip clip { get => _clip; set { Stop(); _clip = value; } }

        float Length => _clip != null ? _clip.length : 0f;

        float Position()
        {
            if (!_playing) return _time;
            float t = _time + (Time.time - _startedAt);
            if (t < Length) return t;
            if (loop && Length > 0f) return t % Length;
            _playing = false;
            _time = 0f;
            return 0f;
        }

        public float time
        {
            get => Position();
            set { Position(); _time = value; _startedAt = Time.time; }
        }

        public bool isPlaying { get { Position(); return _playing; } }

        // plays on from the position last set or paused at (0 after Stop or the clip's end)
        public void Play() { _time = Position(); _startedAt = Time.time; _playing = _clip != null; _paused = false; }
        public void Pause() { if (isPlaying) { _time = Position(); _playing = false; _paused = true; } }
        public void UnPause() { if (_paused) { _startedAt = Time.time; _playing = true; _paused = false; } }
        public void Stop() { _playing = _paused = false; _time = 0f; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
}
