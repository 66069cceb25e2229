namespace NorriLia.Commands
{
    /// <summary>
    /// An undoable step on a board. Most commands are made after their change has already been
    /// applied, so their Execute is empty.
    /// </summary>
    public abstract class Command
    {
        public abstract void Execute();
        public abstract void Undo();
        public abstract void Redo();
    }
}
