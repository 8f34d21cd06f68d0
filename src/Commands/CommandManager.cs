using System.Collections.Generic;
using Cysharp.Threading.Tasks;

namespace Commands
{
    /// <summary>
    /// Executes commands and keeps those that executed, so the last one can be undone.
    /// </summary>
    public class CommandManager
    {
        private readonly Stack<Command> _executed = new Stack<Command>();

        public async UniTask<bool> Execute(Command command)
        {
            var executed = await command.Execute();
            if (executed)
            {
                _executed.Push(command);
            }

            return executed;
        }

        public bool Undo()
        {
            if (_executed.Count == 0)
            {
                return false;
            }

            _executed.Pop().Undo();
            return true;
        }
    }
}
