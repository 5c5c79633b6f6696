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
    }

    public class RuntimeAnimatorController : Object
    {
        internal AnimationClip[] m_clips = new AnimationClip[0];
        public AnimationClip[] animationClips => m_clips;
    }
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        public AnimatorOverrideController() { }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        readonly Dictionary<string, AnimationClip> m_overrides = new Dictionary<string, AnimationClip>();
        public AnimationClip this[string name] { get => m_overrides.TryGetValue(name, out var c) ? c : null; set => m_overrides[name] = value; }
    }

    public struct AnimatorStateInfo
    {
        internal int m_Name, m_FullPath, m_Tag;
        internal float m_Length, m_NormalizedTime, m_Speed;
        public bool IsTag(string tag) => Animator.StringToHash(tag) == m_Tag;
        public int shortNameHash => m_Name;
        public int tagHash => m_Tag;
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip m_Clip;
        internal float m_Weight;
        public AnimationClip clip => m_Clip;
    }

    /// <summary>Keeps its parameters and the last state given to Play; the state's normalized time follows Time since that Play.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> m_params = new Dictionary<int, object>();
        string m_state;
        float m_stateStart;
        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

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
        /// <summary>
        /// A trigger stays set here until ResetTrigger, unlike Unity, where the transition that
        /// uses it resets it; unknown names are accepted silently, where Unity warns.
        /// </summary>
        public void SetTrigger(string name) => m_params[StringToHash(name)] = true;
        public void SetTrigger(int id) => m_params[id] = true;
        public void ResetTrigger(string name) => m_params[StringToHash(name)] = false;
        public void ResetTrigger(int id) => m_params[id] = false;
        public void SetBool(string name, bool value) => m_params[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => m_params[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => m_params.TryGetValue(id, out var v) && v is bool b && b;
        public void SetFloat(string name, float value) => m_params[StringToHash(name)] = value;
        public void SetInteger(string name, int value) => m_params[StringToHash(name)] = value;

        public void Play(string stateName) => Play(stateName, -1, 0f);
        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_state = stateName;
            var clip = ClipFor(stateName);
            m_stateStart = Time.time - normalizedTime * (clip?.length ?? 1f);
        }

        /// <summary>
        /// Clips are matched to states by name here, unlike Unity, which links them through the
        /// controller's states.
        /// </summary>
        AnimationClip ClipFor(string state)
        {
            var clips = runtimeAnimatorController?.animationClips;
            return clips?.FirstOrDefault(c => c != null && c.name == state);
        }
        /// <summary>
        /// layerIndex is ignored: every layer reports the last Play's state, unlike Unity, which
        /// keeps one state per layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var clip = m_state == null ? null : ClipFor(m_state);
            float len = clip != null && clip.length > 0f ? clip.length : 1f;
            int h = StringToHash(m_state ?? "");
            // The tag hash is always 0 here, unlike Unity, which gives the hash of the state's
            // tag.
            return new AnimatorStateInfo
            {
                m_Name = h, m_Tag = 0, m_FullPath = StringToHash("Base Layer." + (m_state ?? "")), m_Length = len, m_Speed = speed,
                m_NormalizedTime = m_state == null ? 0f : (Time.time - m_stateStart) * speed / len
            };
        }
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
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
    }

    public sealed class AnimationState
    {
        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
    }

    /// <summary>Legacy animation component: keeps its clips.</summary>
    public sealed class Animation : Behaviour, IEnumerable
    {
        [SerializeField] internal AnimationClip m_clip;
        [SerializeField] internal List<AnimationClip> m_clips = new List<AnimationClip>();
        public AnimationClip clip { get => m_clip; set => m_clip = value; }
        public IEnumerator GetEnumerator() => m_clips.Select(c => new AnimationState { clip = c, name = c?.name }).GetEnumerator();
    }

    public sealed class AudioClip : Object
    {
        internal AudioClip() { }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// No sound plays and isPlaying stays true until Stop or Pause, unlike Unity, where it
        /// turns false once a non-looping clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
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
        public int particleCount { get; private set; }
        public bool isPlaying => m_playing && !m_paused;
        public bool isStopped => !m_playing;
        public void Play() => Play(true);
        public void Play(bool withChildren) { m_playing = true; m_paused = false; if (withChildren) foreach (var c in Children()) c.Play(false); }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) { m_playing = false; m_paused = false; if (withChildren) foreach (var c in Children()) c.Stop(false); }
        public void Clear() => Clear(true);
        public void Clear(bool withChildren) { particleCount = 0; if (withChildren) foreach (var c in Children()) c.Clear(false); }
        public void Emit(int count) { particleCount += count; }
        /// <summary>
        /// Emitted particles never expire here, so IsAlive stays true after Emit until Clear,
        /// unlike Unity, where they die after their lifetime.
        /// </summary>
        public bool IsAlive(bool withChildren) => isPlaying || particleCount > 0 || (withChildren && Children().Any(c => c.IsAlive(false)));
        IEnumerable<ParticleSystem> Children() => gameObject.GetComponentsInChildren<ParticleSystem>(true).Where(p => p != this);
    }

    /// <summary>Legacy particle emitter.</summary>
    public class ParticleEmitter : Component
    {
    }
}
