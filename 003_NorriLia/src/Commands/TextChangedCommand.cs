/*
 * Restores or reapplies the text of a text tool after an edit, setting the text and then sending
 * an ObjectTextChanging message over the session of the tool's board.
 */
namespace NorriLia.Commands
{
    public class TextChangedCommand : Command
    {
        private NorriLia.Tools.ITextTool tool = null;
        private string text;
        private string oldText;
        public override void Execute()
        {
        }
        public override void Undo()
        {
            // The tool is cast to ITool for its board and name, so it must implement both
            // interfaces; a null text is sent as an empty string.
            tool.Text = oldText;
            (tool as NorriLia.Tools.ITool).BoardParent.SkypeSession.SendMessage(new NorriLia.App.Protocol.ObjectTextChanging()
            {
                Name = (tool as NorriLia.Tools.ITool).ToolName,
                Text = oldText == null ? "" : oldText
            });
        }
        public override void Redo()
        {
            tool.Text = text;
            (tool as NorriLia.Tools.ITool).BoardParent.SkypeSession.SendMessage(new NorriLia.App.Protocol.ObjectTextChanging()
            {
                Name = (tool as NorriLia.Tools.ITool).ToolName,
                Text = text == null ? "" : text
            });
        }
        public TextChangedCommand(NorriLia.Tools.ITextTool tool, string text, string oldText)
            : base()
        {
            this.tool = tool;
            this.text = text;
            this.oldText = oldText;
        }
    }
}
