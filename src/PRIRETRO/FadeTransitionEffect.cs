/*
 * Drives a UIEffects fade on the handler's GameObject. OnInstantiated configures a
 * UITransitionEffect, SetEffectFactor jumps straight to a value, and TransitionToEffectFactorAsync
 * moves effectFactor toward a target once per Update. The running transition is tracked in the
 * inherited _ctsTransition, and a new transition or Finish cancels it. FinishedTransition is
 * raised only by a run that reaches its target, or by Finish. OnInstantiated must run before any
 * factor method, because those methods read uiTransition.
 */
using System;
using System.Threading;
using Architecture;
using Coffee.UIEffects;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;

namespace PRIRETRO
{
    [Serializable]
    [CreateAssetMenu(fileName = "FadeTransitionEffect", menuName = "SO/TransitionEffect/FadeTransitionEffect")]
    public class FadeTransitionEffect : TransitionEffectBase, IComparable<FadeTransitionEffect>
    {
        private UITransitionEffect uiTransition;
        public Texture texture;

        public override void OnInstantiated()
        {
            // goParent must already be injected through InjectGoParent, or this line throws.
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

        /// <summary>
        /// A factor above 0.9 on an active object counts as shown, and the result says whether that
        /// matches show: with factor 0.95 and the object active, true gives true and false gives
        /// false.
        /// </summary>
        public override bool IsTransitionShownState(bool show)
        {
            bool isFadedIn = uiTransition.effectFactor > 0.9;
            return (goParent.activeSelf && isFadedIn) == show;
        }

        public override async UniTask TransitionToEffectFactorAsync(float showNormalized, CancellationToken cancellationToken)
        {
            // Cancels the running transition, then waits two frames. That loop checks its own
            // source once per Update, so the wait lets it see the cancel and return before this
            // run starts writing effectFactor.
            if (IsTransitioning())
            {
                _ctsTransition?.Cancel();
                await UniTask.Yield();
                await UniTask.Yield();
            }

            // Later checks use this local source, not the field, because a newer call may replace
            // the field while this run is still awaiting.
            var ctsTransition = _ctsTransition = _ctsTransition.RefreshAndLinkWithEx(cancellationToken);
            SetTransitionEffectTargetTo(showNormalized);
            var startingValue = uiTransition.effectFactor;
            var startTime = Time.time;
            // Loop exits on cancel of the caller's token, or when a new transition or Finish cancels
            // this one's source.
            while (uiTransition.effectFactor != transitionTarget && !ctsTransition.IsNullOrCanceled())
            {
                // The elapsed share of duration is used as the MoveTowards step from the fixed
                // start, so the speed is one whole unit per duration. From 0.3 to 1 with duration
                // 2, the factor is 0.8 after 1 s and reaches the target at 1.4 s.
                var factor = (Time.time - startTime) / duration;
                uiTransition.effectFactor = Mathf.MoveTowards(startingValue, transitionTarget, factor);
                await UniTask.Yield(PlayerLoopTiming.Update);
            }

            // A canceled run returns without raising FinishedTransition and without touching
            // _ctsTransition, which may already hold a newer run's source.
            if (ctsTransition.IsNullOrCanceled())
            {
                return;
            }

            _ctsTransition = null;
            ctsTransition.Dispose();

            if (!uiTransition.IsNull())
            {
                uiTransition.effectFactor = transitionTarget;
            }

            FinishedTransition?.Invoke(this);
        }

        public override void Finish()
        {
            // Jumps to the target and cancels any running loop. That loop then returns early, so
            // FinishedTransition is raised here once instead of by the loop.
            if (!uiTransition.IsNull())
            {
                uiTransition.effectFactor = transitionTarget;
            }

            _ctsTransition?.Cancel();
            _ctsTransition = null;
            FinishedTransition?.Invoke(this);
        }

        public override TransitionEffectBase GetCopy()
        {
            // The copy has no uiTransition until OnInstantiated runs on it, and its
            // transitionTarget starts at 0.
            var copy = ScriptableObject.CreateInstance<FadeTransitionEffect>();
            copy.Id = Id;
            copy.duration = duration;
            copy.goParent = goParent;
            copy.texture = texture;
            return copy;
        }

        public int CompareTo(FadeTransitionEffect other)
        {
            if (ReferenceEquals(this, other)) return 0;
            if (ReferenceEquals(null, other)) return 1;
            // Orders by Id ignoring case, then by duration, then by the current target.
            var baseComparison = base.CompareTo(other);
            if (baseComparison != 0) return baseComparison;
            return transitionTarget.CompareTo(other.transitionTarget);
        }
    }
}
