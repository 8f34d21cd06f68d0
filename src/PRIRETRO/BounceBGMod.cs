/*
 * Moves a transform back and forth between its local position and a target along a DOTween path,
 * as a background modifier. SetupData must run before StartAsync, which records the start position
 * and launches the tween without waiting for it. The stop methods end the tween, put the transform
 * back and call Destroy, whose DestroyInit callback lets the owner drop the modifier.
 */
namespace PRIRETRO
{
    using System;
    using Architecture;
    using Cysharp.Threading.Tasks;
    using DG.Tweening;
    using UnityEngine;
    
    public class BounceBGMod : IBGModifier, IDestroyable
    {
        private Transform _transformTarget;
        private Vector3   _startingLocation;
        private Tweener   _tweener;

        /// <summary>
        /// Loop count for the tween; zero or any negative value means endless looping.
        /// </summary>
        private int _bounceTimes;

        private bool forwardTime;

        public Action   DestroyInit           { get; set; }
        public Action   FromUnityOnDestroyCallback { get; set; }
        public string   Id                    => "BOUNCE";
        public Transform Transform            => _transformTarget;
        public          bool InstantEnter          { get; set; }
        
        private Vector3 _target;

        private float _duration;

        public void SetupData(
            int     bounceTimes,
            Vector3 target,
            float   duration)
        {
            _target       = target;
            _duration     = duration;
            _bounceTimes = bounceTimes; // If -1 unlimited
        }

        public UniTask StartAsync(Transform transformTarget)
        {
            _transformTarget = transformTarget;
            // Must follow the assignment above, since the Transform property reads
            // _transformTarget.
            _startingLocation      = Transform.localPosition;

            // One pass of the path makes three trips out to the target and back.
            var path = new[] { _target, transformTarget.localPosition, _target, transformTarget.localPosition, _target, transformTarget.localPosition };

            // With Yoyo each loop runs the path opposite to the one before: bounceTimes 3 plays
            // forward, backward, forward, each taking _duration seconds. SetLink ties the tween to
            // the target's object, and SetAutoKill kills it once done.
            _tweener = Transform.DOLocalPath(path, _duration, PathType.CubicBezier, PathMode.Full3D, 4, gizmoColor: Color.red)
                .SetLink(Transform.gameObject)
                .SetLoops(_bounceTimes > 0 ? _bounceTimes : -1, LoopType.Yoyo)
                .SetAutoKill();
            // On completion the transform returns to its starting position, whichever end of the
            // path the last loop stopped at.
            _tweener.onComplete += () =>
            {
                if (_transformTarget != null)
                {
                    _transformTarget.localPosition = _startingLocation;
                }
            };
            // Returns at once; the bounce goes on without the caller waiting.
            return UniTask.CompletedTask;
        }

        public async UniTask StopAndDestroyAsync(System.Threading.CancellationToken cancellationToken)
        {
            // Without a tween (never started or already destroyed) this returns without calling
            // Destroy, so DestroyInit is not raised.
            if (_tweener == null)
            {
                return;
            }

            // Waits for the tween to finish its loops; a tween auto-killed at its end or with its
            // linked object is no longer active. An endless bounce only ends through cancellation
            // or an external kill.
            await UniTask.WaitUntil(
                predicate: () => _tweener == null || !_tweener.IsActive() || _tweener.IsComplete() || cancellationToken.IsNullOrCanceled());
            _tweener?.Complete();

            if (_transformTarget != null)
            {
                _transformTarget.localPosition = _startingLocation;
            }

            this.Destroy();
        }

        /// <summary>
        /// Ends the tween at once instead of waiting, then does the same reset and Destroy as the
        /// async stop.
        /// </summary>
        public void StopAndDestroyInstant()
        {
            _tweener?.Complete();

            if (_transformTarget != null)
            {
                _transformTarget.localPosition = _startingLocation;
            }

            this.Destroy();
        }

        public void Destroy()
        {
            // DestroyInit runs first, so the owner's list drops this modifier before the tween is
            // killed; a second call raises it again and finds no tween left.
            this.DestroyInit?.Invoke();
            _tweener?.Kill();
            _tweener = null;
        }
    }
}
