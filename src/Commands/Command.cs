using Cysharp.Threading.Tasks;

namespace Commands
{
    /// <summary>
    /// An undoable action; ExecuteInternal answers whether it executed.
    /// </summary>
    public abstract class Command
    {
        public async UniTask<bool> Execute()
        {
            return await ExecuteInternal();
        }

        public void Undo()
        {
            UndoInternal();
        }

        protected abstract UniTask<bool> ExecuteInternal();

        protected abstract void UndoInternal();
    }
}
