/*
 * Defines the contract for background modifiers that bind to a target transform, start, and then
 * stop and destroy either asynchronously or at once; it also declares an enum of background
 * controller statuses and an opacity accessor.
 */
using System.Threading;
using Architecture;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;

namespace PRIRETRO
{
	public enum BGControllerStatus
	{
		EMPTY,
		COVER_ONLY_ENTERING,
		COVER_ONLY_SHOWN, 
		HANDLER_ENTERING_UNDER_COVER,
		COVERED_HANDLER,
		UNCOVERING_HANDLER,
		COVERING_HANDLER,
		HANDLER_ONLY_SHOWN,
	}

	public interface IBGModifier:IDestroyable
	{
		/// <summary>
		/// Places are asked to remove modifiers by this string, as BackgroundManager.Tick does with
		/// "BOUNCE".
		/// </summary>
		string Id { get; }
		Transform Transform { get;  }
		bool InstantEnter { get; set; }

		UniTask StartAsync(Transform transformTarget);

		UniTask StopAndDestroyAsync(System.Threading.CancellationToken cancellationToken );
		void StopAndDestroyInstant( );
	}

	public interface IOpacity
	{
		void SetOpacity(float normalized);
		float GetOpacityNormalized();
	}

}
