using Architecture;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using PRIRETRO;
using UnityEngine;

namespace Background
{
	public class ScaleBGMod: IBGModifier
	{
		private Transform _transformTarget;
		private Vector3 _scale;
		private TweenerCore<Vector3, Vector3, VectorOptions> _tweener;

		private float _duration;
		
		private Vector3 _startingScale;
		
		public Transform Transform => _transformTarget;
		
		public System.Action DestroyInit { get; set; }
		public System.Action FromUnityOnDestroyCallback { get; set; }


		public string Id => "SCALE";
		public bool InstantEnter { get; set; }


		public void SetupData(Vector3 scale, float duration)
		{
			_duration = duration;
			_scale = scale;
		}
		
		public UniTask StartAsync(Transform transformTarget)
		{
			_transformTarget = transformTarget;
			// The scale before the tween is kept so stopping always resets to it, not to the tween
			// target.
			_startingScale = Transform.localScale;


			
			// SetLink ties the tween's lifetime to the target's GameObject.
			_tweener = Transform.DOScale(_scale, _duration)
				.SetLink(Transform.gameObject)
				.SetAutoKill();

			return UniTask.CompletedTask;
		}


		public async UniTask StopAndDestroyAsync(System.Threading.CancellationToken cancellationToken)
		{
			if( _tweener == null){ return;}
			
			// Waits for the tween to finish naturally, or to be killed at its end or with its linked
			// object; a tween with an infinite duration would keep this waiting, and the token is
			// not observed.
			await UniTask.WaitUntil(()=> _tweener == null || !_tweener.IsActive() || _tweener.IsComplete());
			_tweener?.Complete();
			
			if(_transformTarget != null){ _transformTarget.localScale = _startingScale;}
			Destroy();
		}

		public void StopAndDestroyInstant()
		{
			_tweener?.Complete();
			
			if(_transformTarget != null){ _transformTarget.localScale = _startingScale;}
			Destroy();
		}

		public void Destroy()
		{			
			// Callbacks run before the tween is killed, so they still see the tween alive.
			DestroyInit?.Invoke();
			_tweener?.Kill();
			_tweener = null;
		}
	}
}
