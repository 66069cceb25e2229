/*
 * Moves a set of tools back to their old positions on Undo, or on to their new ones on Redo, after
 * a drag that was already done, so Execute does nothing. For each tool it sets left and top
 * through IToolHelper. It then sends an ObjectMoving message over the board's session, using the
 * position read back from the tool.
 */
using System.Collections.Generic;
using NorriLia.Tools;
using NorriLia.App.Protocol;
namespace NorriLia.Commands
{
    public class MovedObjectCommand : Command
    {
        private System.Collections.Generic.Dictionary<NorriLia.Tools.ITool, MovingInfo> tools = new System.Collections.Generic.Dictionary<NorriLia.Tools.ITool, MovingInfo>();
        public override void Execute()
        {
        }
        public override void Undo()
        {
            foreach (NorriLia.Tools.ITool tool in tools.Keys)
            {
                IToolHelper.SetLeft(tool, tools[tool].OldX);
                IToolHelper.SetTop(tool, tools[tool].OldY);
                // The message carries the coordinates read back with GetLeft and GetTop after the
                // setters ran, not the stored MovingInfo values.
                tool.BoardParent.SkypeSession.SendMessage(new ObjectMoving()
                {
                    Name = tool.ToolName,
                    X = IToolHelper.GetLeft(tool),
                    Y = IToolHelper.GetTop(tool)
                });
            }
        }
        public override void Redo()
        {
            foreach (NorriLia.Tools.ITool tool in tools.Keys)
            {
                IToolHelper.SetLeft(tool, tools[tool].X);
                IToolHelper.SetTop(tool, tools[tool].Y);
                tool.BoardParent.SkypeSession.SendMessage(new ObjectMoving()
                {
                    Name = tool.ToolName,
                    X = IToolHelper.GetLeft(tool),
                    Y = IToolHelper.GetTop(tool)
                });
            }
        }
        public MovedObjectCommand(System.Collections.Generic.Dictionary<NorriLia.Tools.ITool, MovingInfo> tools)
            : base()
        {
            this.tools = tools;
        }
        /// <summary>
        /// Pairs the position of one tool before the move (OldX, OldY) with its position after the
        /// move (X, Y).
        /// </summary>
        public class MovingInfo
        {
            public double OldX { get; set; }
            public double OldY { get; set; }
            public double X { get; set; }
            public double Y { get; set; }
        }
    }
}
