/*
 * Defines the transition strategy contract that background handlers use as ScriptableObject
 * assets, plus an instant variant. A handler injects its GameObject with InjectGoParent and calls
 * OnInstantiated. It then sets or animates a normalized effect factor (0 hidden, 1 shown) and
 * listens on FinishedTransition. The base class holds the shared target, the duration, the running
 * transition's cancellation source, and the ordering by Id and duration. SetEffectFactor and
 * GetCopy must be overridden. InstantBlinkTransitionEffect sets up the same fade component as the
 * animated fade but applies each requested factor at once.
 */
using System;
using System.Threading;
using Architecture;
using Coffee.UIEffects;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace PRIRETRO
{
    [Serializable]
    [CreateAssetMenu(fileName = "InstantBlinkTransitionEffect", menuName = "SO/TransitionEffect/InstantBlinkTransitionEffect")]
    public class InstantBlinkTransitionEffect : TransitionEffectBase, IComparable<InstantBlinkTransitionEffect>
    {
        private UITransitionEffect uiTransition;
        public Texture texture;

        public override void OnInstantiated()
        {
            uiTransition = goParent.GetOrAddComponent<UITransitionEffect>();
            uiTransition.effectMode = UITransitionEffect.EffectMode.Fade;
            uiTransition.transitionTexture = texture;
            goParent.SetActive(true);
        }

        public override void Destroy()
        {
            UnityEngine.Object.Destroy(uiTransition);
        }

        public override void SetEffectFactor(float showNormalized)
        {
            SetTransitionEffectTargetTo(showNormalized);
            uiTransition.effectFactor = showNormalized;
        }

        public override bool IsTransitionShownState(bool show)
        {
            bool isFadedIn = uiTransition.effectFactor > 0.9;
            return (goParent.activeSelf && isFadedIn) == show;
        }

        /// <summary>
        /// Jumps straight to the factor and raises FinishedTransition synchronously, ignoring
        /// duration and the token.
        /// </summary>
        public override UniTask TransitionToEffectFactorAsync(float showNormalized, CancellationToken cancellationToken)
        {
            SetEffectFactor(showNormalized);
            FinishedTransition?.Invoke(this);
            return UniTask.CompletedTask;
        }

        public override void Finish()
        {
            // This variant creates no source, so clearing the reference is all there is to stop.
            _ctsTransition = null;
            FinishedTransition?.Invoke(this);
        }

        /// <summary>
        /// The copy shares goParent but not uiTransition; OnInstantiated must run on it before any
        /// factor is set.
        /// </summary>
        public override TransitionEffectBase GetCopy()
        {
            var copy = ScriptableObject.CreateInstance<InstantBlinkTransitionEffect>();
            copy.Id = Id;
            copy.duration = duration;
            copy.goParent = goParent;
            copy.texture = texture;
            return copy;
        }

        public int CompareTo(InstantBlinkTransitionEffect other)
        {
            if (ReferenceEquals(this, other)) return 0;
            if (ReferenceEquals(null, other)) return 1;
            var baseComparison = base.CompareTo(other);
            if (baseComparison != 0) return baseComparison;
            return transitionTarget.CompareTo(other.transitionTarget);
        }
    }

    [Serializable]
    public class TransitionEffectBase : ScriptableObject, IComparable<TransitionEffectBase>
    {
        /// <summary>
        /// OnValidate overwrites this with the asset name; the stock lookup and CompareTo both
        /// match on it.
        /// </summary>
        [Tooltip("Set name file to set Id")]
        public string Id;
        public float duration = 1f;
        /// <summary>
        /// Target factor of the current or last transition, set through
        /// SetTransitionEffectTargetTo.
        /// </summary>
        protected float transitionTarget = 0;

        /// <summary>
        /// Not serialized: InjectGoParent sets it at runtime, and it must be set before
        /// OnInstantiated or any shown-state check.
        /// </summary>
        [NonSerialized]
        protected GameObject goParent;

        public Action<TransitionEffectBase> FinishedTransition;

        /// <summary>
        /// Source of the running animated transition. IsTransitioning reads it, and subclasses
        /// replace, cancel or clear it.
        /// </summary>
        public CancellationTokenSource _ctsTransition;
        public virtual bool IsTransitioning()
        {
            return !_ctsTransition.IsNullOrCanceled();
        }

        /// <summary>
        /// Runs in the editor when the asset changes, keeping Id equal to the asset's name.
        /// </summary>
        private void OnValidate()
        {
            Id = name;
        }

        public virtual void OnInstantiated()
        {
        }

        public virtual void Destroy()
        {
        }

        public void InjectGoParent(GameObject gameObject)
        {
            goParent = gameObject;
        }

        public virtual void SetTransitionEffectTargetTo(float showTargetNormalized)
        {
            transitionTarget = showTargetNormalized;
        }

        /// <summary>
        /// Throws so that each concrete strategy must supply its own way of applying a factor.
        /// </summary>
        public virtual void SetEffectFactor(float showNormalized)
        {
            throw new Exception("Class method override required");
        }

        /// <summary>
        /// The default has no animation: it reports completion at once without changing any factor.
        /// </summary>
        public virtual UniTask TransitionToEffectFactorAsync(float showNormalized, CancellationToken cancellationToken)
        {
            FinishedTransition?.Invoke(this);
            return UniTask.CompletedTask;
        }

        public virtual void Finish()
        {
        }

        /// <summary>
        /// Throws on the base type; each subclass builds a new instance of its own type instead.
        /// </summary>
        public virtual TransitionEffectBase GetCopy()
        {
            throw new ArgumentException("Invalid copying class. This class is virtual to remain a SO. Copy derived class instead.");
        }

        public int CompareTo(TransitionEffectBase other)
        {
            if (ReferenceEquals(this, other)) return 0;
            if (ReferenceEquals(null, other)) return 1;
            // Compares Id first (ordinal, ignoring case), then duration: Fade/1 against fade/2
            // gives -1, and Fade/1 against fade/1 gives 0.
            var stringComparison = string.Compare(Id, other.Id, StringComparison.OrdinalIgnoreCase);
            if (stringComparison != 0) return stringComparison;
            return duration.CompareTo(other.duration);
        }


        /// <summary>
        /// The base ignores show and reports only whether goParent is active; the shown subclasses
        /// also check the effect factor.
        /// </summary>
        public virtual bool IsTransitionShownState(bool show)
        {
            return goParent.activeSelf;
        }
    }
}
