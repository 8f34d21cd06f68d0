/*
 * Abstract base for components that each show one kind of background asset, such as a sprite or a
 * video. It holds the BackgroundManager set by Construct, the original background data, the
 * progress events and flags, and the transition strategy that fades the object in and out.
 * SetStrategy must run before showing, because IsShown and the subclasses' show paths read the
 * strategy.
 */
using System;
using System.Threading;
using Architecture;
using Background;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using Object = UnityEngine.Object;

namespace PRIRETRO
{
    public abstract class TypeBackgroundHandlerBaseMono : MonoBehaviour
    {
        protected BackgroundManager BackgroundManager;
        protected BackgroundControllerMono _backgroundControllerMono;
        protected Object ogBackgroundData;

        public Action FinishedPreparationToShow;
        public Action FinishedShown;
        public Action FinishedPlayingContent;

        public bool WasShown;
        public bool WasContentFullyPlayed;


        public abstract bool IsPlayingContent();
        public abstract void SetBackground(Object bgData);
        public abstract UniTask ShowAsync(CancellationToken token);
        public abstract void InstaTransitionToShown();
        public abstract UniTask PrepareToShowAsync(CancellationToken token);
        public abstract UniTask StartPlayContentAsync(CancellationToken token);
        public abstract void FinishPlayingContent();
        public abstract void ClearBackground();
        public abstract bool CanHandleMonoType(Object type);
        public abstract string GetBGName();
        public abstract void InstaHide();

        private TransitionEffectBase transitionStrategy;
        public TransitionEffectBase TransitionStrategy
        {
            get => transitionStrategy;
            private set => transitionStrategy = value;
        }

        /// <summary>
        /// Shown state is left to the strategy, so this throws if no strategy has been set.
        /// </summary>
        public virtual bool IsShown { get => TransitionStrategy.IsTransitionShownState(true); }

        public void SetStrategy(TransitionEffectBase effect)
        {
            // An effect that compares equal to the current one by Id and duration keeps the
            // existing instance; a differing one replaces it.
            if (TransitionStrategy == null || TransitionStrategy.CompareTo(effect) != 0)
            {
                TransitionStrategy = effect;
            }

            // These steps run on every call, so even a kept strategy is bound to this object again
            // and reset to factor 0, hidden.
            TransitionStrategy.InjectGoParent(gameObject);
            TransitionStrategy.OnInstantiated();
            TransitionStrategy.SetEffectFactor(0);
        }

        public void Construct(BackgroundManager backgroundManager)
        {
            BackgroundManager = backgroundManager;
        }

        protected virtual void Awake()
        {
            // Taken from the same GameObject; null if there is none.
            _backgroundControllerMono = GetComponent<BackgroundControllerMono>();
        }

        private void OnDestroy()
        {
        }
    }
}
