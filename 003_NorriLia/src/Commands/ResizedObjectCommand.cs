/*
 * Restores or reapplies the bounds of one tool after a resize that was already made. Undo sets
 * left, top, width and height to the old values through IToolHelper, and Redo sets them to the new
 * ones. Each then sends an ObjectResizing message naming the tool.
 */
using NorriLia.Tools;
using NorriLia.App.Protocol;
namespace NorriLia.Commands
{
    public class ResizedObjectCommand : Command
    {
        private NorriLia.Tools.ITool tool;
        private double x;
        private double y;
        private double width;
        private double height;
        private double oldX;
        private double oldY;
        private double oldWidth;
        private double oldHeight;
        public override void Execute()
        {
        }
        public override void Undo()
        {
            IToolHelper.SetLeft(tool, oldX);
            IToolHelper.SetTop(tool, oldY);
            IToolHelper.SetWidth(tool, oldWidth);
            IToolHelper.SetHeight(tool, oldHeight);
            // Unlike MovedObjectCommand, this message carries the stored numbers directly rather
            // than values read back from the tool.
            tool.BoardParent.SkypeSession.SendMessage(new ObjectResizing()
            {
                Name = tool.ToolName,
                X = oldX,
                Y = oldY,
                Width = oldWidth,
                Height = oldHeight
            });
        }
        public override void Redo()
        {
            IToolHelper.SetLeft(tool, this.x);
            IToolHelper.SetTop(tool, this.y);
            IToolHelper.SetWidth(tool, this.width);
            IToolHelper.SetHeight(tool, this.height);
            tool.BoardParent.SkypeSession.SendMessage(new ObjectResizing()
            {
                Name = tool.ToolName,
                X = x,
                Y = y,
                Width = width,
                Height = height
            });
        }
        /// <summary>
        /// The new bounds come first and the old ones last; swapping them would make Undo apply the
        /// resize and Redo revert it.
        /// </summary>
        public ResizedObjectCommand(NorriLia.Tools.ITool tool, double x, double y, double width, double height, double oldX, double oldY, double oldWidth, double oldHeight)
            : base()
        {
            this.tool = tool;
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
            this.oldX = oldX;
            this.oldY = oldY;
            this.oldWidth = oldWidth;
            this.oldHeight = oldHeight;
        }
    }
}
