// Stands in for Unity's Playables/Timeline (UnityEngine.Playables): a director holds its asset and settings;
// Play/Stop only change its state, no tracks are evaluated.
namespace UnityEngine.Playables
{
    public enum PlayState { Paused = 0, Playing = 1, Delayed = 2 }
    public enum DirectorWrapMode { Hold = 0, Loop = 1, None = 2 }
    public enum DirectorUpdateMode { DSPClock = 0, GameTime = 1, UnscaledGameTime = 2, Manual = 3 }

    public abstract class PlayableAsset : ScriptableObject
    {
        public virtual double duration { get; set; }
    }

    public class PlayableDirector : Behaviour
    {
        public PlayableAsset playableAsset { get; set; }
        public DirectorUpdateMode timeUpdateMode { get; set; } = DirectorUpdateMode.GameTime;
        public DirectorWrapMode extrapolationMode { get; set; }
        public bool playOnAwake { get; set; } = true;
        public PlayState state { get; private set; }
        public double time { get; set; }
        public double duration => playableAsset != null ? playableAsset.duration : 0.0;

        public void Play() { state = PlayState.Playing; }
        public void Pause() { state = PlayState.Paused; }
        public void Stop() { state = PlayState.Paused; time = 0; }
    }
}
