// Stand-in for UnityEngine.Playables (PlayableDirector, playables, graphs): a director plays for its asset's duration, no clips are sampled.
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public struct FrameData
    {
    }

    public struct PlayableBinding
    {
        public Object sourceObject { get; set; }
        public Type outputTargetType { get; set; }
    }

    public class PlayableGraph
    {
        internal PlayableDirector _director;

        public void Evaluate(float deltaTime)
        {
            // Only advances the owning director's clock. Unlike Unity, no playable's ProcessFrame
            // is ever called.
            _director?.Advance(deltaTime);
        }
    }

    public struct Playable
    {
        internal PlayableState _state;

        public static Playable Null => default;

        public double GetTime()
        {
            return _state?.time ?? 0d;
        }

        public double GetDuration()
        {
            return _state?.duration ?? 0d;
        }
    }

    internal class PlayableState
    {
        public double time;
        public double duration;
        public object behaviour;
    }

    public struct ScriptPlayable<T> where T : class, IPlayableBehaviour, new()
    {
        private PlayableState _state;

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0)
        {
            // The graph and input count are ignored, and nothing is connected to any graph, unlike
            // Unity. The playable starts at time 0 with duration 0.
            return new ScriptPlayable<T> { _state = new PlayableState { behaviour = new T() } };
        }

        public T GetBehaviour()
        {
            return (T)_state?.behaviour;
        }

        public static implicit operator Playable(ScriptPlayable<T> playable)
        {
            return new Playable { _state = playable._state };
        }
    }

    public interface IPlayableBehaviour
    {
        void ProcessFrame(Playable playable, FrameData info, object playerData);
    }

    public abstract class PlayableBehaviour : IPlayableBehaviour
    {
        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
        }
    }

    public abstract class PlayableAsset : ScriptableObject
    {
        public virtual double duration => 0d;

        public virtual IEnumerable<PlayableBinding> outputs => Array.Empty<PlayableBinding>();

        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }

    public class PlayableDirector : Behaviour
    {
        private PlayableGraph _graph;
        private bool _playing;

        public event Action<PlayableDirector> stopped;

        public PlayableAsset playableAsset { get; set; }
        public double time { get; private set; }
        public double duration => playableAsset != null ? playableAsset.duration : 0d;

        public PlayableGraph playableGraph => _graph ??= new PlayableGraph { _director = this };

        public void Play()
        {
            time = 0d;
            _playing = true;
        }

        public void Stop()
        {
            if (!_playing)
            {
                return;
            }
            _playing = false;
            stopped?.Invoke(this);
        }

        // No bindings are kept: nothing is sampled.
        public void ClearGenericBinding(Object key)
        {
        }

        internal void Advance(float deltaTime)
        {
            if (!_playing)
            {
                return;
            }
            time += deltaTime;
            // With no asset the duration is 0, so the first Evaluate after Play stops the director
            // and raises stopped.
            if (time >= duration)
            {
                Stop();
            }
        }
    }
}
