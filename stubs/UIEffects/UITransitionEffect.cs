// Stand-in for Coffee.UIEffects' UITransitionEffect: a component that holds its mode, texture and
// effect factor and renders nothing.
using UnityEngine;

namespace Coffee.UIEffects
{
    public class UITransitionEffect : MonoBehaviour
    {
        public enum EffectMode
        {
            Fade
        }

        public EffectMode effectMode;
        public Texture transitionTexture;
        public float effectFactor;
    }
}
