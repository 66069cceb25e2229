using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NorriLia.Tools;

namespace NorriLia.Drawing.IO
{
    /// <summary>
    /// Board files as XML: a Board element (name, connected users, shown sub-board) holding one
    /// SubBoard element per sub-board, each with its tools' _SaveV1 elements in z-order. Pictures
    /// are kept as files beside the board file, under the names the Image elements carry.
    /// </summary>
    class XmlLoadSaveWorker : LoadSaveWorker
    {
        Board board;

        /// <summary>
        /// The board given here is the one LoadBoard fills.
        /// </summary>
        public XmlLoadSaveWorker(Board board)
        {
            this.board = board;
        }

        #region Read and write methods

        public override void SaveBoard(string filename, Board board, SaveLoadSettings settings)
        {
            XElement root = new XElement("Board", new XAttribute("current", board.CurrentSubBoardId));
            if (settings.SaveBoardName)
            {
                root.Add(new XAttribute("name", board.BoardName));
            }
            if (settings.SaveUsersInSession)
            {
                foreach (string handle in board.SkypeSession.ConnectedUserHandles)
                {
                    root.Add(new XElement("User", new XAttribute("handle", handle)));
                }
            }

            string folder = Path.GetDirectoryName(Path.GetFullPath(filename));
            for (int id = 0; id < board.SubBoards.Count; id++)
            {
                XElement subBoard = new XElement("SubBoard", new XAttribute("id", id));
                foreach (ITool tool in board.Tools.Where(i => i.SubBoardId == id))
                {
                    XElement element = ((IVersionedLoadSave)tool)._SaveV1();
                    if (tool is Image && element.Attribute("src") != null)
                    {
                        string picture = Path.Combine(folder, element.Attribute("src").Value);
                        string source = GetPicturePath((Image)tool);
                        if (!string.Equals(Path.GetFullPath(source), picture, StringComparison.OrdinalIgnoreCase))
                        {
                            File.Copy(source, picture, true);
                        }
                    }
                    subBoard.Add(element);
                }
                root.Add(subBoard);
            }
            new XDocument(root).Save(filename);
        }

        /// <summary>
        /// Adds the file's tools to the board given to the constructor, as remote adds (nothing is
        /// sent). closingEventHandler, when given, is called with that board once the file is loaded.
        /// </summary>
        public override void LoadBoard(string filename, SaveLoadSettings settings, EventHandler closingEventHandler)
        {
            XElement root = XDocument.Load(filename).Root;
            if (settings.ReplaceCurrentBoard)
            {
                board.ClearBoard();
            }
            if (settings.SaveBoardName && root.Attribute("name") != null)
            {
                board.BoardName = root.Attribute("name").Value;
            }
            if (settings.SaveUsersInSession)
            {
                foreach (XElement user in root.Elements("User"))
                {
                    board.SkypeSession.ConnectToUser(user.Attribute("handle").Value);
                }
            }

            string folder = Path.GetDirectoryName(Path.GetFullPath(filename));
            foreach (XElement subBoard in root.Elements("SubBoard"))
            {
                int id = (int)subBoard.Attribute("id");
                // Created here too when empty; AddToolOnBoard creates the others.
                if (id >= board.SubBoards.Count)
                {
                    board.SwitchSubBoard(id, false);
                }
                foreach (XElement element in subBoard.Elements())
                {
                    // Image's _LoadV1 looks its picture up by name in the session temp folder, so
                    // the picture goes there first, under the name of the copy. A board a partner
                    // sent comes without its pictures: they follow as files of their own.
                    if (element.Name.LocalName == Tool.Image.ToString() && element.Attribute("src") != null)
                    {
                        string picture = Path.Combine(folder, element.Attribute("src").Value);
                        if (File.Exists(picture))
                        {
                            element.Attribute("src").Value = Path.GetFileName(CopyFileToSessionTemp(picture, board.SkypeSession.SessionName));
                        }
                    }
                    board.AddToolOnBoard(CreateTool(element, board), id, true);
                }
            }
            board.SwitchSubBoard((int)root.Attribute("current"), false);

            if (closingEventHandler != null)
            {
                closingEventHandler(board, EventArgs.Empty);
            }
        }

        #endregion Read and write methods

        #region Utility methods

        /// <summary>
        /// Makes the tool an element stands for (its name is the Tool value) and loads it.
        /// </summary>
        public static ITool CreateTool(XElement element, Board parent)
        {
            Tool toolType = (Tool)Enum.Parse(typeof(Tool), element.Name.LocalName);
            ITool tool = (ITool)Activator.CreateInstance(ToolAttribute.GetToolType(toolType));
            tool.ToolType = toolType;
            ((IVersionedLoadSave)tool)._LoadV1(element, parent);
            return tool;
        }

        /// <summary>
        /// The local path of the picture an Image shows; null when it shows none.
        /// </summary>
        public static string GetPicturePath(Image image)
        {
            string path = image.GetImageFinalDestination();
            return path == null ? null : Uri.UnescapeDataString(path);
        }

        #endregion Utility methods
    }
}
