using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Microsoft.Win32;
using NorriLia.App.Protocol;
using NorriLia.Commands;
using NorriLia.Drawing;
using NorriLia.Drawing.IO;
using NorriLia.Tools;

namespace NorriLia
{
    /// <summary>
    /// The board commands of the menu and their shortcuts; they act on the board shown.
    /// </summary>
    public partial class MainWindow
    {
        const string BoardFilesFilter = "XML|*.xml";
        const string HelpAddress = "http://www.vendor-site.example/help";
        const string CustomersForumAddress = "http://www.vendor-site.example/forum";

        /// <summary>
        /// The tools cut last, as their saved elements, so each paste makes new tools of them.
        /// Pictures keep their full path here, so a paste on another board copies them into its
        /// session.
        /// </summary>
        static List<XElement> clipboard = new List<XElement>();

        partial void BindCommands()
        {
            Bind(UICommands.SaveBoard, i => SaveBoard(i, false), null);
            Bind(UICommands.SaveBoardAs, i => SaveBoard(i, true), null);
            Bind(UICommands.ImportBoard, ImportBoard, null);
            Bind(UICommands.ExportToImage, ExportToImage, null);
            Bind(UICommands.Print, Print, null);
            Bind(UICommands.DeleteBoardObject, DeleteSelection, HasSelection);
            Bind(ApplicationCommands.Cut, CutSelection, HasSelection);
            Bind(ApplicationCommands.Paste, Paste, i => clipboard.Count > 0);
            Bind(ApplicationCommands.Undo, i => i.UndoRedoService.Undo(), i => i.UndoRedoService.CanUndo);
            Bind(ApplicationCommands.Redo, i => i.UndoRedoService.Redo(), i => i.UndoRedoService.CanRedo);
            Bind(UICommands.BringForward, i => ChangeZOrder(i, ObjectZOrderChanging.Type.BringForward), HasSelection);
            Bind(UICommands.BringToFront, i => ChangeZOrder(i, ObjectZOrderChanging.Type.BringToFront), HasSelection);
            Bind(UICommands.SendBackward, i => ChangeZOrder(i, ObjectZOrderChanging.Type.SendBackward), HasSelection);
            Bind(UICommands.SendToBack, i => ChangeZOrder(i, ObjectZOrderChanging.Type.SendToBack), HasSelection);

            // These need no board.
            CommandBindings.Add(new CommandBinding(UICommands.OpenBoard, (s, e) => OpenBoard()));
            CommandBindings.Add(new CommandBinding(UICommands.GoToHelp, (s, e) => Process.Start(HelpAddress)));
            CommandBindings.Add(new CommandBinding(UICommands.GoToCustomersForum, (s, e) => Process.Start(CustomersForumAddress)));
        }

        /// <summary>
        /// The command runs on the board shown, when there is one and canExecute (if given) allows.
        /// </summary>
        void Bind(ICommand command, Action<Board> execute, Func<Board, bool> canExecute)
        {
            CommandBindings.Add(new CommandBinding(command,
                (s, e) => execute(ViewModel.SelectedBoard),
                (s, e) => e.CanExecute = ViewModel.SelectedBoard != null
                    && (canExecute == null || canExecute(ViewModel.SelectedBoard))));
        }

        static bool HasSelection(Board board)
        {
            return board.SelectedTools.Count > 0;
        }

        #region Board files

        /// <summary>
        /// Null when the dialog is closed without OK.
        /// </summary>
        SaveLoadSettings AskSaveLoadSettings(bool isSave)
        {
            var dialog = new WPF.UI.SaveLoadSettings(isSave) { Owner = this };
            return dialog.ShowModal() == true ? dialog.Settings : null;
        }

        /// <summary>
        /// Without askFile the board goes to the file it was saved to or opened from last, when
        /// it has one.
        /// </summary>
        void SaveBoard(Board board, bool askFile)
        {
            var settings = AskSaveLoadSettings(true);
            if (settings == null)
            {
                return;
            }
            string filename = board.FileName;
            if (askFile || filename == null)
            {
                var dialog = new SaveFileDialog() { Filter = BoardFilesFilter };
                if (dialog.ShowDialog(this) != true)
                {
                    return;
                }
                filename = dialog.FileName;
            }
            new XmlLoadSaveWorker(board).SaveBoard(filename, board, settings);
            board.FileName = filename;
        }

        /// <summary>
        /// The file opens as a new board, on a new session.
        /// </summary>
        void OpenBoard()
        {
            var settings = AskSaveLoadSettings(false);
            string filename = settings == null ? null : AskBoardFileToOpen();
            if (filename == null)
            {
                return;
            }
            Board board = NewBoard(null);
            new XmlLoadSaveWorker(board).LoadBoard(filename, settings, null);
            board.FileName = filename;
        }

        /// <summary>
        /// The file's tools replace the board's, and the board then goes to the partners, who
        /// load it in place of theirs.
        /// </summary>
        void ImportBoard(Board board)
        {
            var settings = AskSaveLoadSettings(false);
            string filename = settings == null ? null : AskBoardFileToOpen();
            if (filename == null)
            {
                return;
            }
            settings.ReplaceCurrentBoard = true;
            new XmlLoadSaveWorker(board).LoadBoard(filename, settings, (s, e) => board.SendBoardToPartners());
        }

        string AskBoardFileToOpen()
        {
            var dialog = new OpenFileDialog() { Filter = BoardFilesFilter };
            return dialog.ShowDialog(this) == true ? dialog.FileName : null;
        }

        /// <summary>
        /// A PNG of the sub-board shown, at its size on the screen.
        /// </summary>
        void ExportToImage(Board board)
        {
            var dialog = new SaveFileDialog() { Filter = "PNG|*.png" };
            if (dialog.ShowDialog(this) != true)
            {
                return;
            }
            ExpandableCanvas canvas = board.CurrentSubBoard;
            var bounds = new Rect(0, 0, canvas.ActualWidth, canvas.ActualHeight);
            // Drawn through a brush with its own view box: rendering the canvas itself would
            // shift it by its place in the window and stretch it to the tools outside it.
            var visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
            {
                context.DrawRectangle(Brushes.White, null, bounds);
                context.DrawRectangle(new VisualBrush(canvas) { Viewbox = bounds, ViewboxUnits = BrushMappingMode.Absolute }, null, bounds);
            }
            var bitmap = new RenderTargetBitmap((int)Math.Ceiling(bounds.Width), (int)Math.Ceiling(bounds.Height), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);

            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (FileStream stream = File.Create(dialog.FileName))
            {
                encoder.Save(stream);
            }
        }

        void Print(Board board)
        {
            var dialog = new System.Windows.Controls.PrintDialog();
            if (dialog.ShowDialog() == true)
            {
                dialog.PrintVisual(board.CurrentSubBoard, board.BoardName);
            }
        }

        #endregion

        #region Editing

        void DeleteSelection(Board board)
        {
            // A copy: removing a tool takes it out of the selection.
            board.UndoRedoService.Execute(new RemoveObjectCommand(board, board.SelectedTools.ToList()));
        }

        void CutSelection(Board board)
        {
            var tools = board.SelectedTools.ToList();
            clipboard = tools.Select(i =>
            {
                XElement element = ((IVersionedLoadSave)i)._SaveV1();
                if (i is Image && element.Attribute("src") != null)
                {
                    element.Attribute("src").Value = XmlLoadSaveWorker.GetPicturePath((Image)i);
                }
                return element;
            }).ToList();
            // The cut is the command's Redo; its Execute is empty.
            var command = new CutCommand(tools);
            command.Redo();
            board.UndoRedoService.Execute(command);
        }

        /// <summary>
        /// Pastes new tools, with new names, on the sub-board shown; AddToolOnBoard sends their
        /// pictures to the partners.
        /// </summary>
        void Paste(Board board)
        {
            var tools = new List<ITool>();
            foreach (XElement element in clipboard)
            {
                ITool tool = XmlLoadSaveWorker.CreateTool(element, board);
                tool.ToolName = board.NewToolName();
                board.AddToolOnBoard(tool, board.CurrentSubBoardId, false);
                tools.Add(tool);
            }
            board.UndoRedoService.Execute(new PasteCommand(tools));
        }

        /// <summary>
        /// The tools move one by one; so that they keep their order among themselves, the
        /// topmost goes first for BringForward and SendToBack, the lowest for the other two.
        /// </summary>
        void ChangeZOrder(Board board, ObjectZOrderChanging.Type changeType)
        {
            var tools = board.SelectedTools.OrderBy(i => i.BoardDesignerParent.Children.IndexOf((UIElement)i)).ToList();
            if (changeType == ObjectZOrderChanging.Type.BringForward || changeType == ObjectZOrderChanging.Type.SendToBack)
            {
                tools.Reverse();
            }
            foreach (ITool tool in tools)
            {
                board.ChangeZOrder(tool, changeType, true);
            }
        }

        #endregion
    }
}
