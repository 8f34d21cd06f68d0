// Stand-in for UnityEngine.Video: a clip is a blank placeholder of a given length, and the player
// advances its time over the engine's frames, raising prepareCompleted and loopPointReached.
using System;

namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public VideoClip(double length) => this.length = length;

        public double length { get; }
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        /// <summary>
        /// Frame numbers here assume a fixed 30 frames per second for every clip, unlike Unity,
        /// where frame follows the clip's own frame rate.
        /// </summary>
        private const double FrameRate = 30;
        private int _preparedAfterFrame = -1;

        public VideoClip clip;
        public bool isLooping;
        public bool waitForFirstFrame;
        public RenderTexture targetTexture;

        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;

        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public double time { get; set; }
        public long frame { get => (long)(time * FrameRate); set => time = value / FrameRate; }
        public Texture texture => targetTexture;

        /// <summary>The clip is prepared on a later frame.</summary>
        public void Prepare()
        {
            if (!isPrepared && _preparedAfterFrame < 0)
            {
                _preparedAfterFrame = Time.frameCount;
            }
        }

        public void Play()
        {
            Prepare();
            isPlaying = true;
        }

        public void Pause() => isPlaying = false;

        public void Stop()
        {
            isPlaying = isPrepared = false;
            _preparedAfterFrame = -1;
            time = 0;
        }

        private void Update()
        {
            if (clip is null)
            {
                return;
            }

            if (!isPrepared && _preparedAfterFrame >= 0 && Time.frameCount > _preparedAfterFrame)
            {
                isPrepared = true;
                _preparedAfterFrame = -1;
                prepareCompleted?.Invoke(this);
                return;
            }

            if (!isPlaying || !isPrepared)
            {
                return;
            }

            time += Time.deltaTime;
            if (time < clip.length - 1e-6)
            {
                return;
            }

            time = isLooping ? Math.Max(0, time - clip.length) : clip.length;
            isPlaying = isLooping;
            loopPointReached?.Invoke(this);
        }
    }
}
