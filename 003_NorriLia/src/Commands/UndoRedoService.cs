using System.Collections.Generic;

namespace NorriLia.Commands
{
    /// <summary>
    /// Keeps a board's history in two stacks. A command moves from one stack to the other on each
    /// undo and redo; a newly executed command drops everything that could be redone.
    /// </summary>
    public class UndoRedoService
    {
        private Stack<Command> undoStack = new Stack<Command>();
        private Stack<Command> redoStack = new Stack<Command>();

        public bool CanUndo
        {
            get { return undoStack.Count > 0; }
        }

        public bool CanRedo
        {
            get { return redoStack.Count > 0; }
        }

        /// <summary>
        /// Runs the command's Execute (empty for changes already made, the removal itself for
        /// RemoveObjectCommand) and records it.
        /// </summary>
        public void Execute(Command command)
        {
            command.Execute();
            undoStack.Push(command);
            redoStack.Clear();
        }

        public void Undo()
        {
            if (undoStack.Count == 0)
                return;

            Command command = undoStack.Pop();
            command.Undo();
            redoStack.Push(command);
        }

        public void Redo()
        {
            if (redoStack.Count == 0)
                return;

            Command command = redoStack.Pop();
            command.Redo();
            undoStack.Push(command);
        }
    }
}
