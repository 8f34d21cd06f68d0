using System;
using UnityEngine;

namespace Background
{
    /// <summary>
    /// Sprites by name, looked up by BackgroundManager.
    /// </summary>
    [CreateAssetMenu(fileName = "SpriteStock", menuName = "Stocks/SpriteStock")]
    public class SpriteStock : NamedLibrary<SpriteStockEntry>
    {
    }

    [Serializable]
    public class SpriteStockEntry : NamedLibraryEntry
    {
        public Sprite Sprite;
    }
}
