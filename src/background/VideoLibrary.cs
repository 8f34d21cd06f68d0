using System;
using System.Collections.Generic;
using Architecture;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Video;

namespace Background
{
    /// <summary>
    /// Video clips by name, looked up by BackgroundManager before the sprites.
    /// </summary>
    [CreateAssetMenu(fileName = "VideoLibrary", menuName = "Stocks/VideoLibrary")]
    public class VideoLibrary : ScriptableObject
    {
        public List<VideoLibraryEntry> entries = new List<VideoLibraryEntry>();

        [CanBeNull]
        public VideoLibraryEntry GetLibraryEntryByName(string name) => entries.Find(e => e.Name.EqualsEx(name));
    }

    [Serializable]
    public class VideoLibraryEntry
    {
        public string Name;
        public VideoClip Data;
    }
}
