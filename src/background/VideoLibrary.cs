using System;
using UnityEngine;
using UnityEngine.Video;

namespace Background
{
    /// <summary>
    /// Video clips by name, looked up by BackgroundManager before the sprites.
    /// </summary>
    [CreateAssetMenu(fileName = "VideoLibrary", menuName = "Stocks/VideoLibrary")]
    public class VideoLibrary : NamedLibrary<VideoLibraryEntry>
    {
    }

    [Serializable]
    public class VideoLibraryEntry : NamedLibraryEntry
    {
        public VideoClip Data;
    }
}
