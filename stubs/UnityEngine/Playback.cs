// Stands in for Unity's Animation, ParticleSystem and AudioSource: no pictures or sound, only a playing
// state that ends after the clip's, system's or sound's length (from the layouts, 1 s by default).
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        internal float len = 1f;
        public float length { get { return len; } }
    }

    public class AnimationState
    {
        internal AnimationClip clip;
        public float speed { get; set; } = 1f;
        /// <summary>
        /// Stored only: setting time does not move playback here, since isPlaying counts from the
        /// moment Play was called, whereas in Unity it jumps the animation to that time.
        /// </summary>
        public float time { get; set; }
        public string name { get { return clip.name; } }
        public float length { get { return clip.length; } }
    }

    public sealed class Animation : Behaviour
    {
        readonly List<AnimationState> _states = new List<AnimationState>();
        [System.NonSerialized] AnimationState _playing;
        [System.NonSerialized] double _start;

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;

        // Layout key "Animation.clips = idle walk:0.5 attack": clip names, each with an optional length in seconds.
        internal string clips
        {
            set
            {
                _states.Clear();
                foreach (string s in value.Split(new[] { ' ', ';', ',' }, System.StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] p = s.Split(':');
                    AddClip(new AnimationClip { name = p[0], len = p.Length > 1 ? float.Parse(p[1], CultureInfo.InvariantCulture) : 1f }, p[0]);
                }
                clip = _states.Count > 0 ? _states[0].clip : null;
            }
        }

        public void AddClip(AnimationClip c, string newName) { c.name = newName; _states.RemoveAll(s => s.clip.name == newName); _states.Add(new AnimationState { clip = c }); }
        public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s?.clip; }
        public int GetClipCount() { return _states.Count; }
        public AnimationState this[string name]
        {
            get { foreach (AnimationState s in _states) if (s.clip.name == name) return s; return null; }
        }

        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(string animation)
        {
            AnimationState s = this[animation];
            if (s == null || !isActiveAndEnabled) return false;
            _playing = s;
            _start = Time.scaledClock;
            return true;
        }
        public void Stop() { _playing = null; }
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which applies the current animation state to
        /// the object.
        /// </summary>
        public void Sample() { }
        public bool isPlaying
        {
            // A clip here never loops: playing ends once elapsed scaled time times the absolute
            // speed reaches the clip's length, so a 0.5 s clip at speed 2 stops after 0.25 s,
            // where Unity keeps a looping clip playing.
            get { return _playing != null && isActiveAndEnabled && (Time.scaledClock - _start) * System.Math.Abs(_playing.speed) < _playing.clip.length - 1e-6; }
        }

        internal override void EngineEnable() { if (playAutomatically) Play(); }
        internal override void EngineDisable() { _playing = null; }
    }

    public sealed class ParticleSystem : Component
    {
        internal float _duration = 1f, _startDelay, _startLifetime, _startSize = 1f;
        internal bool _loop;
        internal Color _startColor = Color.white;
        [System.NonSerialized] bool _playing;
        [System.NonSerialized] double _start;

        public struct MinMaxCurve
        {
            public float constant { get; set; }
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }
        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }
        // As in Unity, the module is a handle: writes go through to its system.
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get { return ps._duration; } set { ps._duration = value; } }
            public bool loop { get { return ps._loop; } set { ps._loop = value; } }
            public MinMaxCurve startDelay { get { return new MinMaxCurve(ps._startDelay); } set { ps._startDelay = value.constant; } }
            public MinMaxCurve startLifetime { get { return new MinMaxCurve(ps._startLifetime); } set { ps._startLifetime = value.constant; } }
            public MinMaxCurve startSize { get { return new MinMaxCurve(ps._startSize); } set { ps._startSize = value.constant; } }
            public MinMaxGradient startColor { get { return new MinMaxGradient(ps._startColor); } set { ps._startColor = value.color; } }
            public bool playOnAwake { get { return ps.playOnAwake; } set { ps.playOnAwake = value; } }
        }

        public MainModule main { get { return new MainModule(this); } }
        public float duration { get { return _duration; } internal set { _duration = value; } }
        public float startDelay { get { return _startDelay; } set { _startDelay = value; } }
        public float startLifetime { get { return _startLifetime; } set { _startLifetime = value; } }
        public bool loop { get { return _loop; } set { _loop = value; } }
        public bool playOnAwake { get; set; } = true;

        public bool isPlaying
        {
            get { return _playing && go.activeInHierarchy && (_loop || Time.scaledClock - _start < _startDelay + _duration + _startLifetime - 1e-6); }
        }

        public void Play(bool withChildren = true) { foreach (ParticleSystem p in Systems(withChildren)) { p._playing = true; p._start = Time.scaledClock; } }
        public void Stop(bool withChildren = true) { foreach (ParticleSystem p in Systems(withChildren)) p._playing = false; }
        /// <summary>
        /// Does nothing here; in Unity it removes the system's live particles.
        /// </summary>
        public void Clear(bool withChildren = true) { }
        // Fast-forwards and leaves the system paused, as Unity does.
        public void Simulate(float t, bool withChildren = true, bool restart = true) { Stop(withChildren); }

        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            return withChildren ? go.GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        internal override void EngineEnable() { if (playOnAwake) Play(false); }
        internal override void EngineDisable() { _playing = false; }
    }

    public class AudioClip : Object
    {
        internal float len = 1f;
        public float length { get { return len; } }
    }

    public sealed class AudioSource : Behaviour
    {
        [System.NonSerialized] double _end, _oneShotEnd;
        [System.NonSerialized] bool _playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;

        // Sound runs on the unscaled clock.
        public bool isPlaying
        {
            get { return isActiveAndEnabled && ((_playing && (loop || Time.unscaledClock < _end)) || Time.unscaledClock < _oneShotEnd); }
        }

        public void Play()
        {
            if (clip == null || !isActiveAndEnabled) return;
            _playing = true;
            _end = Time.unscaledClock + clip.length / System.Math.Max(0.01, System.Math.Abs(pitch)) - 1e-6;
        }
        public void PlayOneShot(AudioClip c, float volumeScale = 1f)
        {
            if (c == null || !isActiveAndEnabled) return;
            _oneShotEnd = System.Math.Max(_oneShotEnd, Time.unscaledClock + c.length - 1e-6);
        }
        public void Stop() { _playing = false; _oneShotEnd = 0; }

        internal override void EngineEnable() { if (playOnAwake) Play(); }
        internal override void EngineDisable() { Stop(); }
    }
}
