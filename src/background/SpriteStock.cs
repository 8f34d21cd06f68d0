using System;
using System.Collections.Generic;
using Architecture;
using JetBrains.Annotations;
using UnityEngine;

namespace Background
{
    /// <summary>
    /// Sprites by name, looked up by BackgroundManager.
    /// </summary>
    [CreateAssetMenu(fileName = "SpriteStock", menuName = "Stocks/SpriteStock")]
    public class SpriteStock : ScriptableObject
    {
        public List<SpriteStockEntry> entries = new List<SpriteStockEntry>();

        [CanBeNull]
        public SpriteStockEntry GetLibraryEntryByName(string name) => entries.Find(e => e.Name.EqualsEx(name));
    }

    [Serializable]
    public class SpriteStockEntry
    {
        public string Name;
        public Sprite Sprite;
    }
}
