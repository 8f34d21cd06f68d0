/*
 * Shows a static Sprite background in a UI Image, with the reveal done by the assigned
 * TransitionStrategy. A sprite has no playback, so preparation and content playing finish at once.
 * Showing is just the transition to factor 1. After it, WasShown and WasContentFullyPlayed are
 * both set and FinishedShown is raised.
 */
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Architecture;
using Cysharp.Threading.Tasks;

using static Architecture.TaskEx;

namespace PRIRETRO
{
    public class SpriteTypeBackgroundHandlerMono : TypeBackgroundHandlerBaseMono
    {
        public Image image;

        public override bool IsPlayingContent()
        {
            return false;
        }

        public override void InstaTransitionToShown()
        {
            TransitionStrategy?.SetEffectFactor(1);
            WasShown = true;
            WasContentFullyPlayed = true;
            FinishedShown?.Invoke();
        }

        public override async UniTask ShowAsync(CancellationToken token)
        {
            // When another transition is already running, this call only waits for it to end. It
            // sets no flags and raises no FinishedShown, leaving that to the call that started the
            // transition.
            if (TransitionStrategy.IsTransitioning())
            {
                await UniTask.WaitUntil(() => !TransitionStrategy.IsTransitioning(),PlayerLoopTiming.Update);
                return;
            }
            // Links the caller's token with this object's destroy token, so the transition and the
            // wait stop if the handler is destroyed. The linked source is disposed when the method
            // returns.
            using var linkCts = token.LinkWithEx(this.GetCancellationTokenOnDestroy());
            var link = linkCts.Token;
            await TransitionStrategy.TransitionToEffectFactorAsync(1, link);
            await UniTask.WaitUntil(() => !TransitionStrategy.IsTransitioning(), PlayerLoopTiming.Update, link);
            // Only the caller's token is checked here, so the flags are set only if the caller did
            // not cancel.
            if (token.IsNullOrCanceled())
            {
                return;
            }

            WasShown = true;
            WasContentFullyPlayed = true;
            FinishedShown?.Invoke();
        }

        public override UniTask PrepareToShowAsync(CancellationToken token)
        {
            // Nothing needs loading, so preparation reports itself done at once.
            FinishedPreparationToShow?.Invoke();
            return UniTask.CompletedTask;
        }

        public override UniTask StartPlayContentAsync(CancellationToken token)
        {
            return UniTask.CompletedTask;
        }

        public override void FinishPlayingContent()
        {
            WasShown = true;
            WasContentFullyPlayed = true;
        }

        public override void InstaHide()
        {
            if (gameObject != null)
            {
                gameObject?.SetActive(false);
            }
        }

        public override void SetBackground(Object bgData)
        {
            // Anything that is not a Sprite leaves ogBackgroundData null and keeps the current
            // image.
            ogBackgroundData = bgData as Sprite;
            if (ogBackgroundData == null)
            {
                return;
            }

            SetImage(ogBackgroundData as Sprite);
        }

        public override void ClearBackground()
        {
            image.sprite = null;
        }

        public override bool CanHandleMonoType(Object type)
        {
            return type is Sprite;
        }

        public override string GetBGName()
        {
            return image.sprite.name;
        }

        private void SetImage(Sprite sprite)
        {
            image.sprite = sprite;
            // Keeps the image's RGB tint and raises alpha so the sprite is visible even after an
            // alpha of zero.
            image.color = new Color(image.color.r, image.color.g, image.color.b, 255);
        }
    }
}
