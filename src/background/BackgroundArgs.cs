/*
 * Holds the background id and transition settings for a change, with defaults that name the
 * default background and cover transition. It also adds an extension that treats place args
 * without type data as null.
 */
using UnityEngine;

namespace Background
{
    public class BackgroundArgs
    {
        public string BgId = "default";
        public string coverTransitionTypeId = "default";
        public float transitionDuration = 1f;
        public float transitionDelay = 0f;

        /// <summary>
        /// Returns a new instance with the same four field values; the strings are shared, which is
        /// harmless because strings are immutable.
        /// </summary>
        public BackgroundArgs ShallowCopy()
        {
            return new BackgroundArgs
            {
                BgId = this.BgId,
                coverTransitionTypeId = this.coverTransitionTypeId,
                transitionDuration = this.transitionDuration,
                transitionDelay = this.transitionDelay,
            };
        }
    }
    
    public static class BackgroundArgsEx
    {
        public static bool IsNull(this PlaceBackgroundArgs placeBackgroundArgs)
        {
            // True for a missing object or one whose typeData is unset.
            return placeBackgroundArgs == null || placeBackgroundArgs.typeData == null;
        }
    }
}
