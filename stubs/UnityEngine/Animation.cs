// Stand-in for the engine API (UnityEngine): Animator (parameters and the last played state), state infos, StateMachineBehaviour, legacy Animation, clips, audio, particles. They keep what is set on them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Motion : Object { }

    public class AnimationClip : Motion
    {
        public AnimationClip() { }
        public float length { get; set; }
        public float frameRate { get; set; } = 60f;
        public bool legacy { get; set; }
        public WrapMode wrapMode { get; set; }
    }
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public class RuntimeAnimatorController : Object
    {
        internal AnimationClip[] m_clips = new AnimationClip[0];
        public AnimationClip[] animationClips => m_clips;
    }
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        readonly Dictionary<string, AnimationClip> m_overrides = new Dictionary<string, AnimationClip>();
        public AnimationClip this[string name] { get => m_overrides.TryGetValue(name, out var c) ? c : null; set => m_overrides[name] = value; }
    }

    public struct AnimatorStateInfo
    {
        internal int m_Name, m_FullPath, m_Tag;
        internal float m_Length, m_NormalizedTime, m_Speed;
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == m_Name || h == m_FullPath; }
        public bool IsTag(string tag) => Animator.StringToHash(tag) == m_Tag;
        public int shortNameHash => m_Name;
        public int fullPathHash => m_FullPath;
        public int nameHash => m_FullPath;
        public int tagHash => m_Tag;
        public float length => m_Length;
        public float normalizedTime => m_NormalizedTime;
        public float speed => m_Speed;
        public float speedMultiplier => 1f;
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip m_Clip;
        internal float m_Weight;
        public AnimationClip clip => m_Clip;
        public float weight => m_Weight;
    }

    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

    /// <summary>Keeps its parameters and the last state given to Play; the state's normalized time follows Time since that Play.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> m_params = new Dictionary<int, object>();
        string m_state;
        float m_stateStart;
        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool applyRootMotion { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public bool keepAnimatorControllerStateOnDisable { get; set; }
        public int layerCount => 1;
        public bool isInitialized => runtimeAnimatorController != null;
        public bool hasBoundPlayables => runtimeAnimatorController != null;

        /// <summary>A stable hash (the engine uses CRC32 of the name).</summary>
        public static int StringToHash(string name)
        {
            if (name == null) return 0;
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return (int)~crc;
        }
        public void SetTrigger(string name) => m_params[StringToHash(name)] = true;
        public void SetTrigger(int id) => m_params[id] = true;
        public void ResetTrigger(string name) => m_params[StringToHash(name)] = false;
        public void ResetTrigger(int id) => m_params[id] = false;
        public void SetBool(string name, bool value) => m_params[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => m_params[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => m_params.TryGetValue(id, out var v) && v is bool b && b;
        public void SetFloat(string name, float value) => m_params[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => m_params[id] = value;
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(name, value);
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => m_params.TryGetValue(id, out var v) && v is float f ? f : 0f;
        public void SetInteger(string name, int value) => m_params[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => m_params[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => m_params.TryGetValue(id, out var v) && v is int i ? i : 0;

        public void Play(string stateName) => Play(stateName, -1, 0f);
        public void Play(string stateName, int layer) => Play(stateName, layer, 0f);
        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_state = stateName;
            var clip = ClipFor(stateName);
            m_stateStart = Time.time - normalizedTime * (clip?.length ?? 1f);
        }
        public void CrossFade(string stateName, float normalizedTransitionDuration) => Play(stateName);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) => Play(stateName, layer);
        public void Rebind() { m_params.Clear(); m_state = null; }
        public void Update(float deltaTime) { }
        public bool IsInTransition(int layerIndex) => false;
        public float GetLayerWeight(int layerIndex) => 1f;
        public void SetLayerWeight(int layerIndex, float weight) { }
        public bool HasState(int layerIndex, int stateID) => m_state != null && StringToHash(m_state) == stateID;

        AnimationClip ClipFor(string state)
        {
            var clips = runtimeAnimatorController?.animationClips;
            return clips?.FirstOrDefault(c => c != null && c.name == state);
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var clip = m_state == null ? null : ClipFor(m_state);
            float len = clip != null && clip.length > 0f ? clip.length : 1f;
            int h = StringToHash(m_state ?? "");
            return new AnimatorStateInfo
            {
                m_Name = h, m_Tag = 0, m_FullPath = StringToHash("Base Layer." + (m_state ?? "")), m_Length = len, m_Speed = speed,
                m_NormalizedTime = m_state == null ? 0f : (Time.time - m_stateStart) * speed / len
            };
        }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            var clip = m_state == null ? null : ClipFor(m_state);
            return clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { m_Clip = clip, m_Weight = 1f } };
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
    }

    public sealed class AnimationState
    {
        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float normalizedTime { get; set; }
        public float length => clip?.length ?? 0f;
        public bool enabled { get; set; }
        public float weight { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
    }

    /// <summary>Legacy animation component: keeps its clips and which one plays (until its length elapses).</summary>
    public sealed class Animation : Behaviour, IEnumerable
    {
        [SerializeField] internal AnimationClip m_clip;
        [SerializeField] internal List<AnimationClip> m_clips = new List<AnimationClip>();
        string m_playing; float m_playStart;
        public AnimationClip clip { get => m_clip; set => m_clip = value; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        AnimationClip Find(string n) => n == null ? null : (m_clip != null && m_clip.name == n ? m_clip : m_clips.FirstOrDefault(c => c != null && c.name == n));
        public AnimationState this[string name] { get { var c = Find(name); return c == null ? null : new AnimationState { clip = c, name = name }; } }
        public void AddClip(AnimationClip clip, string newName) { if (clip != null) { var c = (AnimationClip)Instantiate(clip); c.name = newName; m_clips.Add(c); } }
        public int GetClipCount() => m_clips.Count;
        public bool Play() => m_clip != null && Play(m_clip.name);
        public bool Play(string animation)
        {
            if (Find(animation) == null && m_clip == null) return false;
            m_playing = animation; m_playStart = Time.time; return true;
        }
        public bool Play(PlayMode mode) => Play();
        public bool Play(string animation, PlayMode mode) => Play(animation);
        public void Stop() => m_playing = null;
        public void Stop(string name) { if (m_playing == name) m_playing = null; }
        public void Rewind() { if (m_playing != null) m_playStart = Time.time; }
        public void Sample() { }
        public void CrossFade(string animation) => Play(animation);
        public bool IsPlaying(string name) => m_playing == name && isPlaying;
        public bool isPlaying
        {
            get
            {
                if (m_playing == null) return false;
                var c = Find(m_playing) ?? m_clip;
                if (c != null && c.wrapMode != WrapMode.Loop && wrapMode != WrapMode.Loop && Time.time - m_playStart >= c.length) m_playing = null;
                return m_playing != null;
            }
        }
        public IEnumerator GetEnumerator() => m_clips.Select(c => new AnimationState { clip = c, name = c?.name }).GetEnumerator();
    }

    public sealed class AudioClip : Object
    {
        internal AudioClip() { }
        public float length { get; set; }
        public int samples { get; set; }
        public int channels { get; set; } = 1;
        public int frequency { get; set; } = 44100;
        public bool LoadAudioData() => true;
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get; set; }
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Play(ulong delay) => isPlaying = true;
        public void PlayDelayed(float delay) => isPlaying = true;
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
        public void UnPause() => isPlaying = true;
    }

    /// <summary>Particles: keeps its settings and play state; no particle is simulated.</summary>
    public sealed class ParticleSystem : Component
    {
        bool m_playing, m_paused;
        public float duration { get; set; } = 5f;
        public float startLifetime { get; set; } = 5f;
        public float startSpeed { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public bool loop { get; set; } = true;
        public float playbackSpeed { get; set; } = 1f;
        public bool enableEmission { get; set; } = true;
        public int particleCount { get; private set; }
        public float time { get; set; }
        public bool isPlaying => m_playing && !m_paused;
        public bool isPaused => m_paused;
        public bool isStopped => !m_playing;
        public bool isEmitting => isPlaying;
        public void Play() => Play(true);
        public void Play(bool withChildren) { m_playing = true; m_paused = false; if (withChildren) foreach (var c in Children()) c.Play(false); }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) { m_playing = false; m_paused = false; if (withChildren) foreach (var c in Children()) c.Stop(false); }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren) { if (m_playing) m_paused = true; if (withChildren) foreach (var c in Children()) c.Pause(false); }
        public void Clear() => Clear(true);
        public void Clear(bool withChildren) { particleCount = 0; if (withChildren) foreach (var c in Children()) c.Clear(false); }
        public void Simulate(float t) { }
        public void Emit(int count) { particleCount += count; }
        public bool IsAlive() => IsAlive(true);
        public bool IsAlive(bool withChildren) => isPlaying || particleCount > 0 || (withChildren && Children().Any(c => c.IsAlive(false)));
        IEnumerable<ParticleSystem> Children() => gameObject.GetComponentsInChildren<ParticleSystem>(true).Where(p => p != this);
    }

    /// <summary>Legacy particle emitter: keeps its settings.</summary>
    public class ParticleEmitter : Component
    {
        public bool emit { get; set; } = true;
        public float minEmission { get; set; }
        public float maxEmission { get; set; }
        public int particleCount { get; private set; }
        public void Emit() => particleCount++;
        public void Emit(int count) => particleCount += count;
        public void ClearParticles() => particleCount = 0;
    }
}
