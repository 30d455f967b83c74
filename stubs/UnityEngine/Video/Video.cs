// Stands in for Unity's video module (UnityEngine.Video): nothing is decoded; a prepared clip "plays" for its
// length on the frame loop and then raises loopPointReached (and stops, unless it loops).
namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip = 0, Url = 1 }
    public enum VideoRenderMode { CameraFarPlane = 0, CameraNearPlane = 1, RenderTexture = 2, MaterialOverride = 3, APIOnly = 4 }
    public enum VideoAudioOutputMode { None = 0, AudioSource = 1, Direct = 2, APIOnly = 3 }

    public sealed class VideoClip : Object
    {
        public double length { get; set; }
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public delegate void FrameReadyEventHandler(VideoPlayer source, long frameIdx);
        public delegate void TimeEventHandler(VideoPlayer source, double seconds);

        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;
        public event ErrorEventHandler errorReceived;
        public event FrameReadyEventHandler frameReady;
        public event TimeEventHandler clockResyncOccurred;

        public VideoSource source { get; set; }
        public string url { get; set; }
        public VideoClip clip { get; set; }
        public VideoRenderMode renderMode { get; set; }
        public VideoAudioOutputMode audioOutputMode { get; set; }
        public RenderTexture targetTexture { get; set; }
        public bool isLooping { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool sendFrameReadyEvents { get; set; }
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public double time { get; set; }
        public long frame { get; private set; } = -1;
        // A url's length cannot be known without decoding it: only a clip has one.
        public double length => source == VideoSource.VideoClip && clip != null ? clip.length : 0.0;

        private bool m_Preparing;

        public void Prepare()
        {
            if (isPrepared || m_Preparing) return;
            m_Preparing = true;
            ModuleLoop.Add(Tick);
        }

        public void Play()
        {
            if (!isActiveAndEnabled) return;
            Prepare();
            isPlaying = true;
        }

        public void Pause() { isPlaying = false; }

        public void Stop()
        {
            isPlaying = false;
            isPrepared = false;
            m_Preparing = false;
            time = 0;
            frame = -1;
        }

        public void StepForward()
        {
            frame++;
            if (sendFrameReadyEvents) frameReady?.Invoke(this, frame);
        }

        private bool Tick()
        {
            if (this == null) return false;
            if (!isActiveAndEnabled) { if (isPlaying || m_Preparing) Stop(); return true; }
            if (m_Preparing)
            {
                m_Preparing = false;
                isPrepared = true;
                frame = 0;
                prepareCompleted?.Invoke(this);
                if (sendFrameReadyEvents) frameReady?.Invoke(this, 0);
                return true;
            }
            if (!isPlaying) return true;
            time += Time.deltaTime;
            if (time >= length)
            {
                time = 0;
                if (!isLooping) isPlaying = false;
                loopPointReached?.Invoke(this);
            }
            return true;
        }
    }
}
