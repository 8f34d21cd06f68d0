/*
 * An undoable command that sets BackgroundManager.DefaultLoop to a supplied value and, on undo,
 * restores the value it replaced.
 */
using Commands;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Assertions;

namespace Background
{
	public class BackgroundLoopDefaultCommand : Command
	{
		private BackgroundManager _backgroundManager;
		private bool _prevLoop;
		private IBackgroundPlace _prevBgPlace;

		private bool _loop;

		private IBackgroundPlace _bgPlace;

		
		[Zenject.Inject]
		public void Construct(CommandManager commandManager, BackgroundManager backgroundManager)
		{
			_backgroundManager = backgroundManager;
		}


		/// <summary>
		/// Stores the flag and returns the command itself, so a caller can configure and pass it on
		/// in one expression.
		/// </summary>
		public Command Supply(bool loop)
		{
			_loop = loop;
			return this;
		}
	
		protected override UniTask<bool> ExecuteInternal()
		{
			
			
			// The old value is captured before it is overwritten so UndoInternal can put it back;
			// undoing without a prior execution sets DefaultLoop to false, the field's default.
			_prevLoop = _backgroundManager.DefaultLoop;
			_backgroundManager.DefaultLoop = _loop;
		
			return UniTask.FromResult(true);
		}

		protected override void UndoInternal()
		{
			_backgroundManager.DefaultLoop = _prevLoop;
		}
	}
}
