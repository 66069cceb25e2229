/*
 * Holds a command that removes tools from a board and can restore them, and a static table of WPF
 * routed commands with localised texts and keyboard shortcuts. Unlike the other commands,
 * RemoveObjectCommand does its work in Execute, and Redo simply calls Execute again. Undo puts
 * every tool back on its sub-board and resends the text of any text tool. The routed commands are
 * created once in static fields and exposed through read-only properties for binding.
 */
using System.Windows.Input;
using Rennorel.I18n;
namespace NorriLia.Commands
{
    public class RemoveObjectCommand : Command
    {
        private NorriLia.Drawing.Board board;
        private System.Collections.Generic.List<NorriLia.Tools.ITool> tools;
        public override void Execute()
        {
            foreach (NorriLia.Tools.ITool item in tools)
            {
                // Removing and re-adding go through the board passed to the constructor, while the
                // text message in Undo goes through the session of item.BoardParent.
                board.RemoveToolFromBoard(item, true);
            }
        }
        public override void Undo()
        {
            foreach (NorriLia.Tools.ITool item in tools)
            {
                board.AddToolOnBoard(item, item.SubBoardId, false);
                if (item is NorriLia.Tools.ITextTool)
                {
                    NorriLia.Tools.ITextTool textTool = item as NorriLia.Tools.ITextTool;
                    //Convert and send to protocol only if text tool containes a not empty text
                    if (!string.IsNullOrWhiteSpace(textTool.Text))
                    {
                        item.BoardParent.SkypeSession.SendMessage(new NorriLia.App.Protocol.ObjectTextChanging()
                        {
                            Name = item.ToolName,
                            Text = textTool.Text
                        });
                    }
                }
            }
        }
        public override void Redo()
        {
            this.Execute();
        }
        public RemoveObjectCommand(NorriLia.Drawing.Board board, System.Collections.Generic.List<NorriLia.Tools.ITool> tools)
            : base()
        {
            this.board = board;
            this.tools = tools;
            // A null list is replaced with an empty one, so Execute, Undo and Redo then loop over
            // nothing instead of throwing.
            if (this.tools == null)
            {
                this.tools = new System.Collections.Generic.List<NorriLia.Tools.ITool>();
            }
        }
    }
}
namespace NorriLia.Commands
{
    /// <summary>
    /// Every command has UICommands as its owner type. The name string identifies the command, and
    /// the first argument is the display text, passed through T._ for translation.
    /// </summary>
    public static class UICommands
    {
        public static RoutedUICommand ExportToImage
        {
            get { return exportToImage; }
        }
        public static RoutedUICommand Print
        {
            get { return print; }
        }
        public static RoutedUICommand DeleteBoardObject
        {
            get { return deleteBoardObject; }
        }
        public static RoutedUICommand SaveBoard
        {
            get { return saveBoard; }
        }
        public static RoutedUICommand SaveBoardAs
        {
            get { return saveBoardAs; }
        }
        public static RoutedUICommand ImportBoard
        {
            get { return importBoard; }
        }
        public static RoutedUICommand OpenBoard
        {
            get { return openBoard; }
        }
        public static RoutedUICommand BringForward
        {
            get { return bringForward; }
        }
        public static RoutedUICommand BringToFront
        {
            get { return bringToFront; }
        }
        public static RoutedUICommand SendBackward
        {
            get { return sendBackward; }
        }
        public static RoutedUICommand SendToBack
        {
            get { return sendToBack; }
        }
        public static RoutedUICommand GoToCustomersForum
        {
            get { return goToCustomersForum; }
        }
        public static RoutedUICommand GoToHelp
        {
            get { return goToHelp; }
        }
        /// <summary>
        /// T._ is called once per text, when these static fields are initialised before the class
        /// is first used.
        /// </summary>
        private static RoutedUICommand exportToImage = new RoutedUICommand(T._("Export to Image..."), "ExportToImage", typeof(UICommands), new InputGestureCollection() {
            new KeyGesture(Key.E, ModifierKeys.Control)
        });
        private static RoutedUICommand print = new RoutedUICommand(T._("Print..."), "Print", typeof(UICommands), new InputGestureCollection() {
            new KeyGesture(Key.P, ModifierKeys.Control)
        });
        /// <summary>
        /// DeleteBoardObject has an empty text, so it is tied to the Delete key but carries no
        /// label of its own.
        /// </summary>
        private static RoutedUICommand deleteBoardObject = new RoutedUICommand("", "DeleteBoardObject", typeof(UICommands), new InputGestureCollection() {
            new KeyGesture(Key.Delete)
        });
        private static RoutedUICommand saveBoard = new RoutedUICommand(T._("Save Board..."), "SaveBoard", typeof(UICommands), new InputGestureCollection() {
            new KeyGesture(Key.S, ModifierKeys.Control)
        });
        /// <summary>
        /// saveBoardAs is given the name "SaveBoard" and no gestures. WPF routes by command
        /// instance, so it still needs its own binding, separate from saveBoard.
        /// </summary>
        private static RoutedUICommand saveBoardAs = new RoutedUICommand(T._("Save Board As..."), "SaveBoard", typeof(UICommands));
        private static RoutedUICommand importBoard = new RoutedUICommand(T._("Import Board..."), "ImportBoard", typeof(UICommands));
        private static RoutedUICommand openBoard = new RoutedUICommand(T._("Open Board..."), "OpenBoard", typeof(UICommands), new InputGestureCollection() {
            new KeyGesture(Key.O, ModifierKeys.Control)
        });
        /// <summary>
        /// The four ordering commands here and the two link commands below have no keyboard
        /// gestures.
        /// </summary>
        private static RoutedUICommand bringForward = new RoutedUICommand(T._("Bring Forward"), "BringForward", typeof(UICommands));
        private static RoutedUICommand bringToFront = new RoutedUICommand(T._("Bring To Front"), "BringToFront", typeof(UICommands));
        private static RoutedUICommand sendBackward = new RoutedUICommand(T._("Send Backward"), "SendBackward", typeof(UICommands));
        private static RoutedUICommand sendToBack = new RoutedUICommand(T._("Send To Back"), "SendToBack", typeof(UICommands));
        private static RoutedUICommand goToCustomersForum = new RoutedUICommand(T._("Customers Forum..."), "GoToCustomersForum", typeof(UICommands));
        private static RoutedUICommand goToHelp = new RoutedUICommand(T._("Online Help..."), "GoToHelp", typeof(UICommands));
    }
}
