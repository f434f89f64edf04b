// Stand-in for the Unity engine (UnityEngine.Video): a video player that counts frames with game time.
// There is no picture to decode; the clip is its frame rate and frame count, set by the host.
namespace UnityEngine.Video
{
    /// <summary>A video asset: its frame rate and number of frames.</summary>
    public class VideoClip : Object
    {
        public double frameRate = 30;
        public ulong frameCount;

        public double length => frameRate > 0 ? frameCount / frameRate : 0;
    }

    /// <summary>Where the player draws the picture.</summary>
    public enum VideoRenderMode { CameraNearPlane = 1, MaterialOverride = 3 }

    /// <summary>
    /// Plays a clip: Prepare makes it ready on the next frame; while playing, frame follows the game
    /// time at the clip's frame rate up to its last frame, where it stops unless looping.
    /// </summary>
    public class VideoPlayer : Behaviour
    {
        public VideoClip clip;
        public VideoRenderMode renderMode = VideoRenderMode.MaterialOverride;
        public Camera targetCamera;
        public bool isLooping;

        private int _prepareFrame = -1;
        private double _time;

        public bool isPlaying { get; private set; }

        /// <summary>The frame shown, counted from 0.</summary>
        public long frame { get; private set; }

        public bool isPrepared => clip != null && _prepareFrame >= 0 && Time.frameCount > _prepareFrame;

        public void Prepare()
        {
            if (_prepareFrame < 0)
                _prepareFrame = Time.frameCount;
        }

        public void Play()
        {
            if (clip == null)
                return;
            Prepare();
            isPlaying = true;
        }

        /// <summary>Stops, goes back to the start and releases the prepared clip.</summary>
        public void Stop()
        {
            isPlaying = false;
            _time = 0;
            frame = 0;
            _prepareFrame = -1;
        }

        private void OnDisable() => Stop();

        private void Update()
        {
            if (!isPlaying || !isPrepared)
                return;
            _time += Time.deltaTime;
            long last = (long)clip.frameCount - 1;
            long f = (long)(_time * clip.frameRate);
            if (f >= last && !isLooping)
            {
                frame = System.Math.Max(last, 0);
                isPlaying = false;
                return;
            }
            if (isLooping && last > 0)
                f %= last + 1;
            frame = f;
        }
    }
}
