/*
 * Records tools that were already pasted, so Undo removes each one from its board and Redo adds it
 * back on its stored sub-board; Execute does nothing.
 */
using System.Collections.Generic;
namespace NorriLia.Commands
{
    public class PasteCommand : Command
    {
        private System.Collections.Generic.List<NorriLia.Tools.ITool> tools = new List<NorriLia.Tools.ITool>();
        public override void Execute()
        {
        }
        public override void Undo()
        {
            foreach (NorriLia.Tools.ITool tool in this.tools)
            {
                tool.BoardParent.RemoveToolFromBoard(tool, true);
            }
        }
        public override void Redo()
        {
            foreach (NorriLia.Tools.ITool tool in this.tools)
            {
                tool.BoardParent.AddToolOnBoard(tool, tool.SubBoardId, false);
            }
        }
        public PasteCommand(List<NorriLia.Tools.ITool> tools)
            : base()
        {
            // The caller's list is kept by reference, so later changes to it change what Undo and
            // Redo act on.
            this.tools = tools;
        }
    }
}
