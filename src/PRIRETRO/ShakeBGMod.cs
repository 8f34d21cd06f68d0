/*
 * Shakes a target Transform's position with a DOTween shake built from the values stored by
 * SetupData, so SetupData must run before StartAsync. StartAsync starts the tween and completes at
 * once without waiting for the shake. The stop methods and Destroy kill the tween with completion,
 * and Destroy also raises DestroyInit.
 */
using System;
using System.Threading;
using Architecture;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;

namespace PRIRETRO
{
    public class ShakeBGMod : IBGModifier, IDestroyable
    {
        private Transform _transform;
        private Tweener _tweener;

        private float _duration;
        private float _strength;
        private int _vibrato;
        private float _randomness;
        private bool _snapping;
        private bool _fadeOut;

        /// <summary>
        /// The parameters and their defaults (1 strength, 10 vibrato, 90 randomness, fade-out on)
        /// are passed to DOShakePosition in the same order.
        /// </summary>
        public void SetupData(float duration, float strength = 1f, int vibrato = 10, float randomness = 90, bool snapping = false,
            bool fadeOut = true)
        {
            _fadeOut = fadeOut;
            _snapping = snapping;
            _randomness = randomness;
            _vibrato = vibrato;
            _strength = strength;
            _duration = duration;
        }

        public UniTask StartAsync(Transform transformTarget)
        {
            // A null target is logged and ignored, leaving any earlier tween as it was.
            if (transformTarget == null)
            {
                Debug.LogError($"modifier's transform is null {GetType()}");
                return UniTask.CompletedTask;
            }
            
            _transform = transformTarget;

            // SetLink ties the tween's life to the target's GameObject, so destroying that object
            // kills the tween.
            _tweener = Transform.DOShakePosition(_duration, _strength, _vibrato, _randomness, _snapping, _fadeOut)
                .SetLink(Transform.gameObject).Pause();
            _tweener?.SetAutoKill();
            _tweener?.Play();
            return UniTask.CompletedTask;
        }

        public UniTask StopAndDestroyAsync(CancellationToken cancellationToken)
        {
            // Kill(true) completes the tween before killing it, leaving the transform at the
            // tween's end state rather than mid-shake.
            _tweener?.Kill(true);
            Destroy();
            return UniTask.CompletedTask;
        }

        public void StopAndDestroyInstant()
        {
            _tweener?.Kill(true);
            Destroy();
        }

        public void Destroy()
        {
            // DestroyInit is raised before the tween is killed.
            DestroyInit?.Invoke();
            _tweener?.Kill(true);
        }

        public string Id => "SHAKE";
        public Transform Transform => _transform;
        public bool InstantEnter { get; set; }

        public Action DestroyInit { get; set; }

        public Action FromUnityOnDestroyCallback { get; set; }
    }
}
