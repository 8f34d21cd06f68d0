/*
 * Runs one named background place: queued background requests are turned, one at a time, into
 * handler objects built from prefabs under a content parent. Each new handler is shown with a
 * transition effect, and the previous one is destroyed a second later. ChangeBackground fills the
 * queue, and Update starts TransitionToNextQueuedBackgroundAsync whenever no transition is
 * running. That method moves MAIN into THROWAWAY, then builds and prepares a new MAIN;
 * FinishedPreparationToShow shows it, starts its content and releases the transition flag. A
 * separate list of modifiers, one per Id, runs on the content parent, and the BGStatus smart enum
 * sorts statuses into a hidden and a visible family.
 */
namespace PRIRETRO
{
    using Architecture;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using Ardalis.SmartEnum;
    using Background;
    using Cysharp.Threading.Tasks;
    using UnityEngine;
    using Zenject;

    // each BackgroundControllerMono regulates background movement in one part (place) of bg space, containing a single, main, full screen BG handler
    public class BackgroundControllerMono : MonoBehaviour, IBackgroundPlace
    {
        [Inject]
        TransitionEffectsStock transitionEffectsStock;

        /// <summary>
        /// Searched in order by InstantiateByTypeCore; the first prefab carrying the wanted handler
        /// component is used, so any later prefab with the same component is never chosen.
        /// </summary>
        [SerializeField]
        protected List<GameObject> prefabsTypeHandler;

        /// <summary>
        /// Parent of every handler instance and the transform that modifiers are started on; a
        /// transition stops before building a new main if it is gone.
        /// </summary>
        [SerializeField]
        protected Transform contentParent;

        /// <summary>
        /// When false the place never registers with the manager, though OnDestroy still calls
        /// RemoveActiveBackgroundPlace.
        /// </summary>
        [SerializeField]
        private bool addBGPlaceToManager = true;

        [Space]
        [SerializeField]
        private string backgroundPlaceName;

        [Space]
        [SerializeField]
        private bool addDefaultSpriteCoverOnAwake;

        [SerializeField]
        private Sprite defaultCoverSprite;

        /// <summary>
        /// Pending changes, consumed one per transition; a REPLACE request empties it before
        /// enqueueing itself.
        /// </summary>
        public Queue<PlaceBackgroundArgs> queueBg = new Queue<PlaceBackgroundArgs>();

        /// <summary>
        /// Set when a request is dequeued, even if that transition is later dropped;
        /// GetBGObjectName reports its BgId.
        /// </summary>
        public PlaceBackgroundArgs CurrentTransitionBGArgs { get; set; }

        /// <summary>
        /// Holds the outgoing main during a transition until DelayDestroyCurrentThrowaway clears
        /// the field and schedules its object's destruction.
        /// </summary>
        [Space]
        [SerializeField]
        private TypeBackgroundHandlerBaseMono THROWAWAY;

        /// <summary>
        /// The handler currently on screen; null when the place starts without a default cover, in
        /// which case ENQUEUE requests do not wait.
        /// </summary>
        [SerializeField]
        private TypeBackgroundHandlerBaseMono MAIN;

        [Inject]
        private BackgroundManager _backgroundManager;

        /// <summary>
        /// Token source of the running transition; a new transition cancels it, and it is set to
        /// null when a transition finishes or is cancelled.
        /// </summary>
        private CancellationTokenSource _transitionCts;

        /// <summary>
        /// Started modifiers; each entry removes itself through the DestroyInit hook attached when
        /// it is added.
        /// </summary>
        public List<IBGModifier> activeModifiers;

        private BGControllerStatus Status
        {
            get
            {
                return BGControllerStatus.EMPTY;
            }
        }

        public bool IsMainPlayingContent()
        {
            return !MAIN.IsNull() && MAIN.IsPlayingContent();
        }

        protected void Awake()
        {
            activeModifiers = new List<IBGModifier>();

            if (prefabsTypeHandler.IsNullOrEmpty())
            {
                UnityEngine.Debug.LogWarning("There are no background handlers prefabs assigned", this);
            }

            if (string.IsNullOrEmpty(this.backgroundPlaceName))
            {
                UnityEngine.Debug.LogError("Set bg place name ", this);
            }

            if (this.addBGPlaceToManager)
            {
                _backgroundManager.AddActiveBackgroundPlace(this);
            }

            // The default cover is shown instantly, with no transition, and becomes MAIN, so the
            // first queued request has something to wait on or replace.
            if (this.addDefaultSpriteCoverOnAwake)
            {
                this.MAIN = InstantiateSetShowAndStartPlay(this.defaultCoverSprite);
            }
        }

        private void OnDestroy()
        {
            _backgroundManager.RemoveActiveBackgroundPlace(this);
        }

        /// <summary>
        /// Raised for the whole of a transition; lowered in FinishedTransitionToShowOfHandler or
        /// when no handler can be built for a request.
        /// </summary>
        private bool transitionActiveFlag = false;
        /// <summary>
        /// Starts at most one transition at a time. The flag is raised inside
        /// TransitionToNextQueuedBackgroundAsync before its first await, so later frames skip until
        /// the transition finishes and lowers it.
        /// </summary>
        private void Update()
        {
            if (transitionActiveFlag)
            {
                return;
            }

            if (queueBg.IsNullOrEmpty())
            {
                return;
            }

            TransitionToNextQueuedBackgroundAsync().Forget();
        }

        public async UniTask TransitionToNextQueuedBackgroundAsync()
        {
            if (queueBg.TryPeek(out var peekedBGUnsafe) && peekedBGUnsafe.ChangeMode == BackgroundChangeMode.ENQUEUE && !this.MAIN.IsNull())
            {
                // In ENQUEUE mode the current main is to be shown, or have played its content, and
                // have stopped playing before the next change. A place with no main goes on at once.
                this.transitionActiveFlag = true;
                await UniTask.Yield();
                await UniTask.WaitUntil(() => this.MAIN.WasShown || this.MAIN.WasContentFullyPlayed);
                await UniTask.WaitUntil(() => !this.MAIN.IsPlayingContent());
            }

            // Set again for the path that skipped the wait above, so Update starts no second
            // transition while this one runs.
            transitionActiveFlag  = true;
            
            // Cancelling the previous source stops its pending delay and preparation; the
            // one-frame yield gives that cancelled work a frame to react before a new source is
            // made.
            _transitionCts?.Cancel();
            if (_transitionCts != null)
            {
                await UniTask.Yield();
            }

            _transitionCts = TaskEx.Refresh(ref _transitionCts);

            // Later checks use this local reference to the transition's own source rather than the
            // field, which other code sets to null.
            var immediateTransitionCts = _transitionCts;
            immediateTransitionCts.Token.Register(async () =>
            {
                if (_transitionCts != null)
                {
                    await UniTask.Yield();
                }
                _transitionCts = null;
            });

            // Dequeued only after the waits, so it takes whatever is first now: if a REPLACE
            // request arrived meanwhile, ChangeBackground cleared the queue and this is the newer
            // request, not the one peeked above.
            CurrentTransitionBGArgs = queueBg.Dequeue();

            // transitionDelay is in seconds; zero or below starts at once.
            if (CurrentTransitionBGArgs.transitionDelay > 0)
            {
                await StartNextDelayAsync(CurrentTransitionBGArgs.transitionDelay, immediateTransitionCts.Token);
            }

            // Stops before MAIN is touched when this transition's source has been cancelled.
            if (immediateTransitionCts.IsNullOrCanceled())
            {
                return;
            }

            // Must run before THROWAWAY is reassigned: the async method clears the field before
            // its first await, so it schedules only the previous throwaway for destruction and
            // leaves the field free for the outgoing main.
            DelayDestroyCurrentThrowaway(1000).Forget();
            this.THROWAWAY = this.MAIN;

            // If the place is being torn down, the outgoing main stays in THROWAWAY and no new
            // handler is made.
            if (this.contentParent.IsNull() || this.transform.IsNull())
            {
                return;
            }
                
            this.MAIN = InstantiateByBGData(CurrentTransitionBGArgs.typeData);
            if (this.MAIN.IsNull())
            {
                // No handler prefab for this data: the change is dropped and the old main stays.
                this.MAIN = this.THROWAWAY;
                this.THROWAWAY = null;
                this.transitionActiveFlag = false;
                return;
            }

            // Example: a Sprite request with BgId "sky" names the object "Sprite sky".
            this.MAIN.name = CurrentTransitionBGArgs.typeData.GetType().Name + " " + CurrentTransitionBGArgs.BgId;
            this.MAIN.SetStrategy(GetEffectCopyOrDefault(CurrentTransitionBGArgs.coverTransitionTypeId));
            this.MAIN.SetBackground(CurrentTransitionBGArgs.typeData);
            await this.MAIN.PrepareToShowAsync(immediateTransitionCts.Token);

            // Not awaited, so TransitionToNextQueuedBackgroundAsync returns once preparation is
            // done. The show and the cleanup continue in the background.
            FinishedPreparationToShow(immediateTransitionCts.Token).Forget();

        }

        /// <summary>
        /// Hands each handler GetCopy's result rather than the stock entry itself; a null id is
        /// what the instantly shown default cover passes.
        /// </summary>
        private TransitionEffectBase GetEffectCopyOrDefault(string transitionTypeId)
        {
            return this.transitionEffectsStock.GetByIdOrDefault(transitionTypeId).GetCopy();
        }

        /// <summary>
        /// Second half of a transition: show the prepared main with its transition effect, then
        /// start its content and release the flag.
        /// </summary>
        private async UniTask FinishedPreparationToShow(CancellationToken token)
        {
            await this.MAIN.ShowAsync(token);
            FinishedTransitionToShowOfHandler(token);
            this.THROWAWAY?.TransitionStrategy?.SetEffectFactor(0);
        }

        /// <summary>
        /// Lowering the flag here is what lets Update start the next queued request; the outgoing
        /// main, moved into THROWAWAY earlier, is scheduled for destruction one second later.
        /// </summary>
        private void FinishedTransitionToShowOfHandler(CancellationToken token)
        {
            this.MAIN.StartPlayContentAsync(token).Forget();
            DelayDestroyCurrentThrowaway(1000).Forget();

            this._transitionCts = null;
            this.transitionActiveFlag = false;
        }

        /// <summary>
        /// The field is cleared before the await, so a later transition can store a new outgoing
        /// handler there while this call holds only its own object; the effect factor is zeroed
        /// first.
        /// </summary>
        private async UniTask DelayDestroyCurrentThrowaway(int ms)
        {
            if (this.THROWAWAY.IsNull())
            {
                return;
            }

            this.THROWAWAY?.TransitionStrategy?.SetEffectFactor(0);

            GameObject throwaway = this.THROWAWAY.gameObject;
            this.THROWAWAY = null;

            await DelayDestroy(throwaway, ms);
        }

        private async UniTask DelayDestroy(GameObject throwaway, int ms)
        {
            if (throwaway.IsNull())
            {
                return;
            }

            await UniTask.Delay(ms);

            // Checked again after the delay because the object may already be gone, for example
            // together with the whole place.
            if (throwaway.IsNull())
            {
                return;
            }

            Destroy(throwaway);
            // Unity destroys objects after the current update, so this yield lets the destruction
            // take effect before the task completes.
            await UniTask.Yield();
        }

        /// <summary>
        /// Seconds become whole milliseconds, truncated: 1.25 s gives 1250 ms and 0.0004 s gives 0
        /// ms. A cancelled token ends the wait with a cancellation exception.
        /// </summary>
        private async UniTask StartNextDelayAsync(float sec, CancellationToken token)
        {
            await UniTask.Delay((int)(sec * 1000), cancellationToken: token);
        }

        /// <summary>
        /// Requests without typeData are ignored. REPLACE empties the queue and asks the current
        /// main to finish its content, so this request comes next and, not being ENQUEUE, skips the
        /// wait; other modes only append.
        /// </summary>
        public void ChangeBackground(PlaceBackgroundArgs args)
        {
            if (args.typeData == null)
            {
                return;
            }

            args.ChangeMode.When(BackgroundChangeMode.REPLACE).Then(() =>
            {
                ClearQueuedBackgrounds();
                this.MAIN?.FinishPlayingContent();
            });

            queueBg.Enqueue(args);
        }

        public void ClearQueuedBackgrounds()
        {
            queueBg.Clear();
        }

        /// <summary>
        /// Builds a handler for a Sprite or VideoClip and shows it at once, with no transition and
        /// no cancellation token, bypassing the queue; Awake uses it for the default cover.
        /// </summary>
        public TypeBackgroundHandlerBaseMono InstantiateSetShowAndStartPlay(UnityEngine.Object obj)
        {
            TypeBackgroundHandlerBaseMono handler = InstantiateGOByObjectData(obj);
            handler.SetBackground(obj);
            handler.SetStrategy(GetEffectCopyOrDefault(null));
            handler.InstaTransitionToShown();
            handler.StartPlayContentAsync(default).Forget();
            return handler;
        }

        /// <summary>
        /// The handler type is chosen from the data's runtime type; null or any other type falls to
        /// the default branch and gives null.
        /// </summary>
        public TypeBackgroundHandlerBaseMono InstantiateGOByObjectData (UnityEngine.Object backgroundData)
        {
            switch (backgroundData)
            {
                case Sprite:
                    {
                        return InstantiateByTypeCore<SpriteTypeBackgroundHandlerMono>();
                    }

                case UnityEngine.Video.VideoClip:
                    {
                        return InstantiateByTypeCore<VideoTypeBackgroundHandlerMono>();
                    }

                default: return null;
            }
        }

        /// <summary>
        /// The index lies past the last child, which puts the new handler at the end of
        /// contentParent's children, after the outgoing main.
        /// </summary>
        private TypeBackgroundHandlerBaseMono InstantiateByBGData(UnityEngine.Object backgroundData)
        {
            TypeBackgroundHandlerBaseMono handler = InstantiateGOByObjectData(backgroundData);
            handler?.gameObject.transform.SetSiblingIndex(contentParent.childCount + 1);
            return handler;
        }

        /// <summary>
        /// Returns null when no prefab has a TYPE component. The clone is created inactive under
        /// contentParent and gets the manager through Construct.
        /// </summary>
        private TYPE InstantiateByTypeCore<TYPE>() where TYPE : TypeBackgroundHandlerBaseMono
        {
            var goOriginal = prefabsTypeHandler.Find(e => e.GetComponent<TYPE>() != null);

            if (!goOriginal)
            {
                return default(TYPE);
            }

            var go = Instantiate(goOriginal, contentParent);
            go.gameObject.SetActive(false);
            var handler = go.GetComponent<TYPE>();
            handler.Construct(_backgroundManager);
            return handler;
        }
        /// <summary>
        /// Keeps at most one modifier per Id: an existing one with the same Id is stopped instantly
        /// first. If the caller's token is already cancelled nothing is added; otherwise the
        /// modifier is listed before StartAsync runs on contentParent.
        /// </summary>
        public async UniTask AddReplaceAndStartBackgroundModifierAsync(IBGModifier modifier, CancellationToken token)
        {
            _modifierCts = TaskEx.Refresh(ref _modifierCts);

            var immediateCts = _modifierCts;

            if (HasModifier(modifier.Id))
            {
                await StopCompleteRemoveBackgroundModifierAsync(modifier.Id, true, _modifierCts.Token);
            }

            if (token.IsNullOrCanceled())
            {
                await StopCompleteRemoveBackgroundModifierAsync(modifier.Id, true, _modifierCts.Token);
                return;
            }

            if (immediateCts.IsNullOrCanceled())
            {
                return;
            }

            if (this.gameObject.IsNull() || this.transform.IsNull())
            {
                return;
            }

            this.activeModifiers.Add(modifier);
            // Whichever path stops the modifier, its DestroyInit takes it out of activeModifiers.
            modifier.DestroyInit += () => this.activeModifiers.Remove(modifier);

            await modifier.StartAsync(contentParent);

        }
        /// <summary>
        /// Uses the first modifier with the Id and does nothing for an unknown Id; removal from
        /// activeModifiers happens through the modifier's DestroyInit hook, not here.
        /// </summary>
        public async UniTask StopCompleteRemoveBackgroundModifierAsync(string id, bool instant, CancellationToken cancellationToken)
        {
            IBGModifier m = activeModifiers.FirstOrDefault(e => e.Id.EqualsEx(id));
            if (m != null)
            {
                if (instant)
                {
                    m.StopAndDestroyInstant();
                }
                else
                {
                    await m.StopAndDestroyAsync(cancellationToken);
                }
            }
        }
        public void StopAndRemoveAllModifiers()
        {
            // Iterates a snapshot because each stop raises DestroyInit, which removes entries from
            // activeModifiers during the loop; the fresh list then drops anything left.
            activeModifiers.ToList().ForEach(e => e.StopAndDestroyInstant());
            activeModifiers = new List<IBGModifier>();
        }
        public bool HasModifier(string id)
        {
            return this.activeModifiers.Any(e => e.Id.EqualsEx(id));
        }

        public void DestroyBackground()
        {
            // Destroying the place's object triggers OnDestroy, which unregisters the place from
            // the manager.
            Destroy(this.gameObject);
        }

        private CancellationTokenSource _modifierCts;

        public GameObject GetGameObject()
        {
            return this.gameObject;
        }

        /// <summary>
        /// BgId of the most recently dequeued request, or null before any request or when it has no
        /// BgId.
        /// </summary>
        public string GetBGObjectName()
        {
            if (CurrentTransitionBGArgs != null && CurrentTransitionBGArgs.BgId != null)
            {
                return CurrentTransitionBGArgs.BgId;
            }

            return null;
        }
        public string GetPlaceName()
        {
            return backgroundPlaceName;
        }
    }

    /// <summary>
    /// Each status is an instance of a subclass, so callers can test families by type: the hidden
    /// family (values 0 to 5) derives from HIDDEN and the visible one (10 to 14) from ANY_VISIBLE.
    /// VISIBLE is itself an ANY_VISIBLE instance, and HIDDEN is both the family and one of its
    /// members.
    /// </summary>
    public class BGStatus : SmartEnum<BGStatus>
    {
        public static readonly BGStatus HIDDEN = new HIDDEN(nameof(HIDDEN), 0);

        public static readonly BGStatus EMPTY = new EMPTY(nameof(EMPTY), 1);

        public static readonly BGStatus UNPREPARED_TO_SHOW = new UNPREPARED_TO_SHOW(nameof(UNPREPARED_TO_SHOW), 3);

        public static readonly BGStatus PREPARING_TO_SHOW = new PREPARING_TO_SHOW(nameof(PREPARING_TO_SHOW), 4);

        public static readonly BGStatus PREPARED_TO_SHOW = new PREPARED_TO_SHOW(nameof(PREPARED_TO_SHOW), 5);

        public static readonly BGStatus VISIBLE = new ANY_VISIBLE(nameof(VISIBLE), 10);

        public static readonly BGStatus TRANSITION_TO_SHOW = new TRANSITION_TO_SHOW(nameof(TRANSITION_TO_SHOW), 11);

        public static readonly BGStatus SHOWN = new SHOWN(nameof(SHOWN), 12);

        public static readonly BGStatus PLAYING_CONTENT = new PLAYING_CONTENT(nameof(PLAYING_CONTENT), 13);

        public static readonly BGStatus CONTENT_FINISHED = new CONTENT_FINISHED(nameof(CONTENT_FINISHED), 14);

        public BGStatus(string name, int value) : base(name, value)
        {
        }
    }

    public class HIDDEN : BGStatus
    {
        public HIDDEN(string name, int value) : base(name, value)
        {
        }
    }

    public class EMPTY : HIDDEN
    {
        public EMPTY(string name, int value) : base(name, value)
        {
        }
    }

    public class UNPREPARED_TO_SHOW : HIDDEN
    {
        public UNPREPARED_TO_SHOW(string name, int value) : base(name, value)
        {
        }
    }

    public class PREPARING_TO_SHOW : HIDDEN
    {
        public PREPARING_TO_SHOW(string name, int value) : base(name, value)
        {
        }
    }

    public class PREPARED_TO_SHOW : HIDDEN
    {
        public PREPARED_TO_SHOW(string name, int value) : base(name, value)
        {
        }
    }

    public class ANY_VISIBLE : BGStatus
    {
        public ANY_VISIBLE(string name, int value) : base(name, value)
        {
        }
    }

    public class TRANSITION_TO_SHOW : ANY_VISIBLE
    {
        public TRANSITION_TO_SHOW(string name, int value) : base(name, value)
        {
        }
    }

    public class SHOWN : ANY_VISIBLE
    {
        public SHOWN(string name, int value) : base(name, value)
        {
        }
    }

    public class PLAYING_CONTENT : ANY_VISIBLE
    {
        public PLAYING_CONTENT(string name, int value) : base(name, value)
        {
        }
    }

    public class CONTENT_FINISHED : ANY_VISIBLE
    {
        public CONTENT_FINISHED(string name, int value) : base(name, value)
        {
        }
    }
}
