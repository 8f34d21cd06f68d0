/*
 * Undoable command that applies a background change through BackgroundManager. Supply must be
 * called with the request before execution. ExecuteInternal records the requested place's current
 * background, then replaces or enqueues; UndoInternal replaces back to the recorded name.
 */
using Commands;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace Background
{
    public class BackgroundChangeCommand : Command
    {
        private CommandBackgroundArgs _requestArgs;
        private CommandBackgroundArgs _prevArgs;
        private BackgroundManager _backgroundManager;

        [Inject]
        public void Construct(CommandManager commandManager, BackgroundManager backgroundManager)
        {
            _backgroundManager = backgroundManager;
        }

        /// <summary>
        /// Returns itself, so the request can be supplied and the command passed on in one
        /// expression.
        /// </summary>
        public Command Supply(CommandBackgroundArgs args)
        {
            _requestArgs = args;
            return this;
        }

        protected override UniTask<bool> ExecuteInternal()
        {
            // An empty or missing BgId rejects the command, with no change made and nothing
            // recorded to undo.
            if (string.IsNullOrEmpty(_requestArgs.BgId))
            {
                Debug.Log("Command has null bg name params, returning");
                return UniTask.FromResult(false);
            }

            // The prior name and the place to restore it on both come from the requested Place.
            _prevArgs = new CommandBackgroundArgs { BgId = _requestArgs.Place?.GetBGObjectName(), Place = _requestArgs.Place };
            // REMOVE and any other mode change nothing but still report success.
            if (_requestArgs.ChangeMode == BackgroundChangeMode.REPLACE)
            {
                _backgroundManager.ChangeBackground(_requestArgs);
            }
            else if (_requestArgs.ChangeMode == BackgroundChangeMode.ENQUEUE)
            {
                _backgroundManager.EnqueueBackground(_requestArgs);
            }

            return UniTask.FromResult(true);
        }

        protected override void UndoInternal()
        {
            // If nothing was recorded, for example a place without a current background, undo does
            // nothing.
            if (string.IsNullOrEmpty(_prevArgs.BgId))
            {
                return;
            }

            _backgroundManager.ChangeBackground(_prevArgs);
        }
    }
}
