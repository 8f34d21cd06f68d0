/*
 * Tracks the active background places and sends background change requests to one of them, turning
 * each background id into a video clip or sprite from the injected libraries. A request's place is
 * taken from the explicit place, then the place name, then the last-used place, which falls back
 * to the place named by an injected default. Places enter and leave the active list through the
 * add and remove methods, and removing the last-used place clears that reference. Each frame it
 * also polls the Home and End keys to start or remove a bounce modifier on the place named "bot1".
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Video;
using Zenject;
using Object = UnityEngine.Object;
using Architecture;
using UnityEngine.InputSystem;

namespace Background
{
	public class BackgroundManager :IInitializable, ITickable
	{		
		[Inject(Id = "DefaultLastUsedBGPlaceName")]
		public string DefaultLastUsedBGPlaceName;

		/// <summary>
		/// The target for requests that give no place. GetLastUsedBGPlaceOrDefault fills it on
		/// first use, and RemoveActiveBackgroundPlace resets it when that place is removed.
		/// </summary>
		private IBackgroundPlace LastUsedBgPlace;

		public bool DefaultLoop = true;
		
		private List<IBackgroundPlace> _allActiveBGPlaces;

		/// <summary>
		/// The list is created on first access, so callers always get a list and never null.
		/// </summary>
		public List<IBackgroundPlace> AllActiveBGPlaces
		{
			get
			{
				if (_allActiveBGPlaces == null)
				{
					_allActiveBGPlaces = new List<IBackgroundPlace>();
				}
				return _allActiveBGPlaces;
			}
			private set => _allActiveBGPlaces = value;
		}

		[Inject]
		private SpriteStock _spriteStock;

		[Inject]
		private VideoLibrary _videoLibrary;

		public void Initialize()
		{

			
		}

		public void Tick()
		{
			// With no keyboard device there is no input to poll, so the frame is skipped.
			if (Keyboard.current == null)
			{
				return;
			}

			if (Keyboard.current.homeKey.wasPressedThisFrame)
			{
				var bounce = new PRIRETRO.BounceBGMod();
				bounce.SetupData(5,new Vector3(0,-50),3);


				// The task is not awaited. If no place named "bot1" is active, the
				// null-conditional call does nothing.
				GetActiveBackgroundPlaceByName("bot1")?.AddReplaceAndStartBackgroundModifierAsync(bounce,default) ;
				
			}

			if (Keyboard.current.endKey.wasPressedThisFrame)
			{
				// Removes the modifier with id "BOUNCE" at once. This also does nothing when
				// "bot1" is absent.
				GetActiveBackgroundPlaceByName("bot1")?.StopCompleteRemoveBackgroundModifierAsync("BOUNCE",true,default) ;
			}
		}

		/// <summary>
		/// Unlike ChangeBackground, this does not check for an empty id and does not record the
		/// place as last used.
		/// </summary>
		public void EnqueueBackground(ChangeBackgroundArgs args)
		{
			GetBGPlaceOrDefault(args)?.ChangeBackground(
				CreatePlaceBackgroundArgsFromArgs(args));
		}

		public void ChangeBackground(string backgroundName)
		{
			// The args carry only the id and the resolved asset. Place, timing and transition keep
			// their defaults, and ChangeMode stays REPLACE.
			GetLastUsedBGPlaceOrDefault()?.ChangeBackground(CreatePlaceBackgroundArgsFromBGId(backgroundName));
		}

		public void ChangeBackground(ChangeBackgroundArgs args)
		{
			if (string.IsNullOrEmpty(args.BgId))
			{
				Debug.Log("null bg name");
				return;
			}

			var place = GetBGPlaceOrDefault(args);
			if (place == null)
			{
				Debug.LogWarning("No background to place background");
				return;
			}

			// REPLACE and ENQUEUE both pass the full args, mode included, to the place. REMOVE
			// destroys the place's background instead.
			args.ChangeMode
				.When(BackgroundChangeMode.REPLACE, BackgroundChangeMode.ENQUEUE)
				.Then(() =>
				{				
					place?.ChangeBackground(CreatePlaceBackgroundArgsFromArgs(args));
				})
				.When(BackgroundChangeMode.REMOVE)
				.Then(() => { place?.DestroyBackground(); });

			// This is recorded even for REMOVE, so later requests that name no place go here.
			LastUsedBgPlace = place;
		}

		public PlaceBackgroundArgs CreatePlaceBackgroundArgsFromBGId(string bgId)
		{
			var placeBackgroundArgs = new PlaceBackgroundArgs();
			placeBackgroundArgs.BgId = bgId;
			placeBackgroundArgs.typeData = CreateBGTypeDataFromBGId(bgId);

			return placeBackgroundArgs;
		}
		
		private PlaceBackgroundArgs CreatePlaceBackgroundArgsFromArgs(ChangeBackgroundArgs args)
		{
			var placeBackgroundArgs = new PlaceBackgroundArgs();
			placeBackgroundArgs.BgId = args.BgId;
			placeBackgroundArgs.Place = args.Place;
			placeBackgroundArgs.transitionDelay = args.transitionDelay;
			placeBackgroundArgs.transitionDuration = args.transitionDuration;
			placeBackgroundArgs.ChangeMode = args.ChangeMode;
			placeBackgroundArgs.PlaceName = args.PlaceName;
			placeBackgroundArgs.coverTransitionTypeId = args.coverTransitionTypeId;

			placeBackgroundArgs.typeData = CreateBGTypeDataFromBGId(placeBackgroundArgs.BgId);

			return placeBackgroundArgs;
		}

		public Object CreateBGTypeDataFromBGId(string bgName)
		{
			// A video takes precedence, so a name found in both libraries yields the VideoClip.
			// The cast lets ?? combine VideoClip and Sprite under Object.
			var obj = GetVideoFromName(bgName) ?? (Object) GetSpriteByName(bgName);
			if (obj == null)
			{
				Debug.Log("Can't find bg of name " +bgName);
				return null;
			}

			return obj;
		}

		[CanBeNull]
		private Sprite GetSpriteByName(string backgroundName)
		{
			return _spriteStock.GetLibraryEntryByName(backgroundName)?.Sprite;
		}

		private VideoClip GetVideoFromName(string bgName)
		{
			return _videoLibrary.GetLibraryEntryByName(bgName)?.Data;
		}

		[CanBeNull]
		public IBackgroundPlace GetActiveBackgroundPlaceByName(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}

			// Matching is exact and case-sensitive, and among duplicate names the first one wins.
			return AllActiveBGPlaces.FirstOrDefault(e => e.GetPlaceName().Equals(name));
		}

		public IBackgroundPlace GetBGPlaceOrDefault(ChangeBackgroundArgs backgroundArgs)
		{
			// Example: with Place null and PlaceName "bot1" inactive, the request falls through to
			// the last-used place.
			return backgroundArgs.Place
			       ?? GetActiveBackgroundPlaceByName(backgroundArgs.PlaceName)
			       ?? GetLastUsedBGPlaceOrDefault();
		}

		public IBackgroundPlace GetLastUsedBGPlaceOrDefault()
		{
			// The default is cached on the first successful lookup. While no place has the default
			// name, this returns null and retries on the next call.
			return LastUsedBgPlace ?? (LastUsedBgPlace = GetActiveBackgroundPlaceByName(DefaultLastUsedBGPlaceName));
		}

		public List<IBackgroundPlace> GetAllActiveBackgroundPlaces()
		{
			return AllActiveBGPlaces;
		}

		public void AddActiveBackgroundPlace(IBackgroundPlace backgroundPlace)
		{
			// Duplicates are ignored, so each place is listed at most once.
			if (!AllActiveBGPlaces.Contains(backgroundPlace))
			{
				AllActiveBGPlaces.Add(backgroundPlace);
			}
		}

		public void RemoveActiveBackgroundPlace(IBackgroundPlace backgroundPlace)
		{
			AllActiveBGPlaces.Remove(backgroundPlace);

			if (LastUsedBgPlace == backgroundPlace)
			{
				LastUsedBgPlace = null;
			}
		}
	}
}
