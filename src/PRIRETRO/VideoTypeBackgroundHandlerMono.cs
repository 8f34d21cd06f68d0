/*
 * Shows a VideoClip background through a VideoPlayer that renders into a RenderTexture shown by a
 * RawImage. SetBackground makes a new render texture and loads the clip. PrepareToShowAsync
 * prepares the player and shows its first frame paused, and ShowAsync runs the strategy's
 * transition to factor 1. StartPlayContentAsync plays until the clip's end point, then raises
 * FinishedPlayingContent. Each later stage awaits the earlier ones, so callers may call any of
 * them directly. _ctsPrepare marks a preparation in progress, so parallel calls wait for it
 * instead of preparing again.
 */
using System;
using System.Threading;
using Architecture;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using static Architecture.TaskEx;

namespace PRIRETRO
{
    public class VideoTypeBackgroundHandlerMono : TypeBackgroundHandlerBaseMono
    {
        [SerializeField] private VideoPlayer videoPlayer;
        [SerializeField] private RawImage rawImage;
        [SerializeField] private Texture stockTexture;

        private CancellationTokenSource _ctsPrepare;
        private CancellationTokenSource _ctsShowing;

        /// <summary>
        /// Counts as prepared only with a player, a clip, and the player's own isPrepared flag.
        /// </summary>
        private bool IsPrepared => videoPlayer != null && videoPlayer.clip != null && videoPlayer.isPrepared;

        private bool IsPreparing() => _ctsPrepare != null;

        /// <summary>
        /// Overrides the base so that a handler with no clip never counts as shown.
        /// </summary>
        public override bool IsShown => videoPlayer != null && videoPlayer.clip != null && TransitionStrategy.IsTransitionShownState(true);

        public bool IsShowing() => _ctsShowing != null;

        public override bool IsPlayingContent() => !videoPlayer.IsNull() && videoPlayer.clip != null && videoPlayer.isPlaying;

        protected override void Awake()
        {
            base.Awake();
        }

        private void OnDestroy()
        {
            // Rewinds and stops the player, cancels pending preparation or showing, then releases
            // the render texture so it does not outlive the handler.
            if (videoPlayer != null)
            {
                videoPlayer.frame = 0;
            }

            videoPlayer?.Stop();

            _ctsShowing?.CancelDisposeEx();
            _ctsPrepare?.CancelDisposeEx();
            videoPlayer?.targetTexture?.Release();
        }

        public override async UniTask PrepareToShowAsync(CancellationToken token)
        {
            // An already prepared player returns at once, without raising
            // FinishedPreparationToShow again.
            if (IsPrepared)
            {
                return;
            }

            // A second caller waits for the first preparation instead of starting another.
            if (IsPreparing())
            {
                await UniTask.WaitUntil(() => IsPrepared, PlayerLoopTiming.Update, token);
                return;
            }

            var ctsPrepare = _ctsPrepare = _ctsPrepare.RefreshAndLinkWithEx(token);
            // Clearing the field on cancel lets a later call start a new preparation instead of
            // waiting on one that will never finish.
            ctsPrepare.Token.Register(() => _ctsPrepare = null);
            gameObject.SetActive(true);
            var prep = false;
            // The handler is added for this preparation and removed once it has completed.
            VideoPlayer.EventHandler onPrepared = source =>
            {
                prep = true;
            };
            videoPlayer.prepareCompleted += onPrepared;

            videoPlayer?.Prepare();
            // UniTask.WaitUntil throws OperationCanceledException when its token is canceled, so a
            // canceled preparation leaves the method here.
            await UniTask.WaitUntil(() => prep, PlayerLoopTiming.Update, ctsPrepare.Token);
            videoPlayer.prepareCompleted -= onPrepared;
            await UniTask.Yield();

            // Catches the caller canceling during the extra frame after preparation.
            if (token.IsNullOrCanceled())
            {
                Debug.LogError("token null");
                return;
            }

            // Playing from time 0 and pausing at once puts the first frame into the texture, which
            // the RawImage then shows until playback starts.
            videoPlayer.time = 0;
            videoPlayer.Play();
            rawImage.texture = videoPlayer.texture;
            videoPlayer.Pause();
            videoPlayer.waitForFirstFrame = true;
            // Preparation is done: IsPreparing now returns false, and IsPrepared answers later
            // calls.
            _ctsPrepare = null;
            FinishedPreparationToShow?.Invoke();
        }

        public override void InstaTransitionToShown()
        {
            // Unlike the sprite handler, this leaves WasContentFullyPlayed unchanged, since the
            // clip has not played.
            TransitionStrategy.SetEffectFactor(1);
            WasShown = true;
            FinishedShown?.Invoke();
        }

        public override async UniTask ShowAsync(CancellationToken token)
        {
            await PrepareToShowAsync(token);

            // Returns without raising FinishedShown when the transition already shows.
            if (IsShown)
            {
                return;
            }

            // If another show is in progress, this call waits for it, then still runs its own
            // transition and raises FinishedShown.
            if (IsShowing())
            {
                await UniTask.WaitUntil(() => IsShown, PlayerLoopTiming.Update, token);

                if (token.IsNullOrCanceled())
                {
                    Debug.LogError("token null");
                    return;
                }
            }

            if (TransitionStrategy != null)
            {
                await TransitionStrategy.TransitionToEffectFactorAsync(1, token);
            }

            if (token.IsNullOrCanceled())
            {
                Debug.LogError("token null");
                return;
            }

            // Waits for the strategy's own shown test (for the fade, a factor above 0.9 on an
            // active object), which may lag behind the transition's end.
            await UniTask.WaitUntil(() => TransitionStrategy.IsTransitionShownState(true), PlayerLoopTiming.Update, token);

            if (token.IsNullOrCanceled())
            {
                Debug.LogError("token null");
                return;
            }

            WasShown = true;

            FinishedShown?.Invoke();
        }

        public override async UniTask StartPlayContentAsync(CancellationToken token)
        {
            await PrepareToShowAsync(token);
            await ShowAsync(token);

            if (token.IsNullOrCanceled())
            {
                Debug.LogError("token null");
                return;
            }

            // Content already playing is not restarted, and FinishedPlayingContent is left to the
            // run that started it.
            if (IsPlayingContent())
            {
                return;
            }

            // Linking with the destroy token stops the wait if the handler is destroyed mid-clip.
            var link = token.LinkWithEx(this.GetCancellationTokenOnDestroy());
            videoPlayer?.Play();
            var endReach = false;
            VideoPlayer.EventHandler onEndReached = source =>
            {
                endReach = true;
            };
            // loopPointReached fires when the player reaches the clip's end.
            videoPlayer.loopPointReached += onEndReached;

            await UniTask.WaitUntil(() => endReach, PlayerLoopTiming.Update, link.Token);
            videoPlayer.loopPointReached -= onEndReached;

            if (link.IsNullOrCanceled())
            {
                Debug.LogError("token null");
                return;
            }

            // Set only when the end was reached without cancellation.
            WasContentFullyPlayed = true;
            FinishedPlayingContent?.Invoke();
        }

        private void OnFrameReady(VideoPlayer source, long frameidx)
        {
        }

        public override void FinishPlayingContent()
        {
            // Pauses and marks the content as played without raising FinishedPlayingContent.
            videoPlayer?.Pause();
            WasShown = true;
            WasContentFullyPlayed = true;
        }

        public override void InstaHide()
        {
            // Hides the image by setting its alpha to 0 while the object stays active. Dropping
            // _ctsPrepare lets the next PrepareToShowAsync start afresh.
            videoPlayer?.Stop();
            _ctsPrepare = null;
            rawImage.color = rawImage.color.GetColorWithNewAlpha(0);
        }

        private RenderTexture CreateTexture()
        {
            // Sized from stockTexture with a 16-bit depth buffer, so stockTexture must be
            // assigned.
            var renderTexture = new RenderTexture(stockTexture.width, stockTexture.height, 16);
            renderTexture.Create();
            return renderTexture;
        }

        public override void ClearBackground()
        {
            videoPlayer.clip = null;
        }

        public override bool CanHandleMonoType(UnityEngine.Object type)
        {
            return type is VideoClip;
        }

        public override string GetBGName()
        {
            return videoPlayer.clip.name;
        }

        public override void SetBackground(UnityEngine.Object bgData)
        {
            // A null asset clears the stored data but keeps the clip already loaded.
            if (bgData == null)
            {
                ogBackgroundData = null;
                return;
            }

            ogBackgroundData = bgData;
            VideoClip clip = bgData as VideoClip;
            // Looping follows the manager's default, which decides whether the clip restarts after
            // its end.
            videoPlayer.isLooping = BackgroundManager.DefaultLoop;
            SetVideo(clip);
        }

        private void SetVideo(VideoClip clip)
        {
            // A new render texture is made each time a clip is set; the previous one is released.
            videoPlayer.targetTexture?.Release();
            RenderTexture renderTexture = CreateTexture();
            rawImage.texture = renderTexture;
            videoPlayer.targetTexture = renderTexture;
            videoPlayer.clip = clip;
            // Resets playback to the start of the new clip.
            videoPlayer.Stop();
        }
    }
}
