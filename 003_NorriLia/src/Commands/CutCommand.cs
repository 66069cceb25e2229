/*
 * Records tools that were already cut from their boards so the cut can be reversed and repeated;
 * Execute does nothing, Undo puts each tool back on its own board and sub-board, and Redo removes
 * each one again.
 */
using System.Collections.Generic;
namespace NorriLia.Commands
{
    public class CutCommand : Command
    {
        private System.Collections.Generic.List<NorriLia.Tools.ITool> tools = new List<NorriLia.Tools.ITool>();
        public override void Execute()
        {
        }
        public override void Undo()
        {
            foreach (NorriLia.Tools.ITool tool in this.tools)
            {
                tool.BoardParent.AddToolOnBoard(tool, tool.SubBoardId, false);
            }
        }
        public override void Redo()
        {
            foreach (NorriLia.Tools.ITool tool in this.tools)
            {
                tool.BoardParent.RemoveToolFromBoard(tool, true);
            }
        }
        public CutCommand(List<NorriLia.Tools.ITool> tools)
            : base()
        {
            this.tools = tools;
        }
    }
}
