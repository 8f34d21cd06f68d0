/*
 * Describes a background location: its name, its current and queued backgrounds, its game object,
 * and modifiers that are added, started, stopped and removed by id through async calls.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using PRIRETRO;
using UnityEngine;

namespace Background
{
	public interface IBackgroundPlace
	{
		public string GetPlaceName();
		
		PlaceBackgroundArgs CurrentTransitionBGArgs { get; set; }
		public string GetBGObjectName();
		public void ChangeBackground(PlaceBackgroundArgs placeBackgroundArgs);
		public void ClearQueuedBackgrounds();
		public void DestroyBackground();
		public GameObject GetGameObject();


		public UniTask AddReplaceAndStartBackgroundModifierAsync(IBGModifier modifier,CancellationToken token);
		public UniTask StopCompleteRemoveBackgroundModifierAsync(string id, bool instant, CancellationToken token);
		public void StopAndRemoveAllModifiers();

	}
}
