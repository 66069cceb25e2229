using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using NorriLia.App;
using NorriLia.App.Protocol;
using NorriLia.Commands;
using NorriLia.Drawing.IO;
using NorriLia.Tools;

namespace NorriLia.Drawing
{
    /// <summary>
    /// One whiteboard: its sub-boards (pages, one shown at a time), the tools on them, the local
    /// selection and the undo history. The mouse works as MainWindow.ViewModel.SelectedTool says,
    /// and every change goes to the partners through SkypeSession. Board.Sync.cs applies what the
    /// partners send.
    /// </summary>
    public partial class Board : UserControl
    {
        #region Session, history, names

        SkypeConnector skypeSession;
        public SkypeConnector SkypeSession
        {
            get { return skypeSession; }
            set
            {
                skypeSession = value;
                OnSkypeSessionChanged();
            }
        }

        /// <summary>
        /// Implemented in Board.Sync.cs, where the board listens to the new session's messages.
        /// </summary>
        partial void OnSkypeSessionChanged();

        UndoRedoService undoRedoService = new UndoRedoService();
        public UndoRedoService UndoRedoService { get { return undoRedoService; } }

        /// <summary>
        /// A dependency property, so the tab header showing it follows a later rename.
        /// </summary>
        public static readonly DependencyProperty BoardNameProperty =
            DependencyProperty.Register("BoardName", typeof(string), typeof(Board), new PropertyMetadata(null));
        public string BoardName
        {
            get { return (string)GetValue(BoardNameProperty); }
            set { SetValue(BoardNameProperty, value); }
        }

        string courseId;
        /// <summary>
        /// Null when the board belongs to no course.
        /// </summary>
        public string CourseId { get => courseId; set => courseId = value; }

        /// <summary>
        /// Names are matched across all partners' boards, so they are GUIDs rather than counters.
        /// </summary>
        public string NewToolName()
        {
            return Guid.NewGuid().ToString("N");
        }

        #endregion

        public Board()
        {
            SwitchSubBoard(0, false);
        }

        #region Sub-boards

        List<ExpandableCanvas> subBoards = new List<ExpandableCanvas>();
        public List<ExpandableCanvas> SubBoards { get { return subBoards; } }

        int currentSubBoardId;
        public int CurrentSubBoardId { get { return currentSubBoardId; } }
        public ExpandableCanvas CurrentSubBoard { get { return subBoards[currentSubBoardId]; } }

        /// <summary>
        /// Each sub-board sits in an AdornerDecorator of its own, so its tools find an adorner layer
        /// for their selectors even while another sub-board is shown.
        /// </summary>
        private void CreateSubBoard()
        {
            var subBoard = new ExpandableCanvas() { Background = Brushes.White };
            // Handled presses are seen too: a text tool handles the double click that begins its editing.
            subBoard.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(SubBoard_MouseLeftButtonDown), true);
            subBoard.MouseMove += SubBoard_MouseMove;
            subBoard.MouseLeftButtonUp += SubBoard_MouseLeftButtonUp;
            subBoard.MouseRightButtonDown += SubBoard_MouseRightButtonDown;
            subBoard.LostMouseCapture += SubBoard_LostMouseCapture;

            var decorator = new AdornerDecorator();
            decorator.ClipToBounds = true;
            decorator.Child = subBoard;
            subBoards.Add(subBoard);
        }

        /// <summary>
        /// Shows the sub-board id, creating the missing ones up to it.
        /// </summary>
        public void SwitchSubBoard(int id, bool notifyOthers)
        {
            FinishPress();
            EndMultiLine();
            SetSingleSelection(null);

            while (subBoards.Count <= id)
                CreateSubBoard();
            currentSubBoardId = id;
            Content = CurrentSubBoard.Parent;

            if (notifyOthers)
                SkypeSession.SendMessage(new SubBoardSwitched() { SubBoardId = id });
        }

        /// <summary>
        /// The tools on it go with it, and the sub-boards after it move down one id. The last
        /// sub-board is replaced by an empty one.
        /// </summary>
        public void RemoveSubBoard(int id, bool notifyOthers)
        {
            if (id == currentSubBoardId)
            {
                FinishPress();
                EndMultiLine();
                SetSingleSelection(null);
            }
            foreach (ITool tool in subBoards[id].Children.OfType<ITool>().ToList())
                RemoveToolFromBoard(tool, false);

            subBoards.RemoveAt(id);
            foreach (ITool tool in subBoards.Skip(id).SelectMany(i => i.Children.OfType<ITool>()))
                tool.SubBoardId--;
            if (subBoards.Count == 0)
                CreateSubBoard();

            // The shown sub-board stays shown; if it was the removed one, the next (else the
            // previous) is shown.
            if (currentSubBoardId > id || currentSubBoardId == subBoards.Count)
                currentSubBoardId--;
            Content = CurrentSubBoard.Parent;

            if (notifyOthers)
                SkypeSession.SendMessage(new NorriLia.App.Protocol.RemoveSubBoard() { SubBoardId = id });
        }

        /// <summary>
        /// Leaves sub-board 0, empty, and sends nothing.
        /// </summary>
        public void ClearBoard()
        {
            // Work in progress refers to tools that go now.
            pressedSubBoard = null;
            movingTools = null;
            freehandLine = null;
            insertingTool = null;
            multiLine = null;

            foreach (ITool tool in Tools.ToList())
                RemoveToolFromBoard(tool, false);
            subBoards.RemoveRange(1, subBoards.Count - 1);
            currentSubBoardId = 0;
            Content = CurrentSubBoard.Parent;
        }

        #endregion

        #region Tools

        /// <summary>
        /// Sub-board by sub-board, each in z-order (ZIndex, then the order of adding).
        /// </summary>
        public IEnumerable<ITool> Tools
        {
            get { return subBoards.SelectMany(i => i.Children.OfType<ITool>().OrderBy(j => Panel.GetZIndex((UIElement)j))); }
        }

        public ITool FindTool(string name)
        {
            return Tools.FirstOrDefault(i => i.ToolName == name);
        }

        /// <summary>
        /// A remote add (a partner's tool, a loaded file) sends nothing; a local one sends the tool
        /// as its saved XML, and a picture's file after it: the XML names the picture only by this
        /// side's file name, so an Image re-added (undo, redo, paste) would reach the partners empty.
        /// </summary>
        public void AddToolOnBoard(ITool tool, int subBoardId, bool isRemote)
        {
            while (subBoards.Count <= subBoardId)
                CreateSubBoard();

            tool.BoardParent = this;
            tool.SubBoardId = subBoardId;
            subBoards[subBoardId].Children.Add((UIElement)tool);

            if (!isRemote)
            {
                SkypeSession.SendMessage(new ObjectCreated()
                {
                    Name = tool.ToolName,
                    SubBoardId = subBoardId,
                    Xml = (tool as IVersionedLoadSave)._SaveV1().ToString()
                });
                if (tool is NorriLia.Tools.Image && (tool as NorriLia.Tools.Image).GetImageFinalDestination() != null)
                {
                    // The tool is created on the other side before its picture arrives.
                    SkypeSession.ForceSendMessagesPool();
                    SendPicture(tool as NorriLia.Tools.Image);
                }
            }
        }

        private void SendPicture(NorriLia.Tools.Image image)
        {
            SkypeSession.SendFile(XmlLoadSaveWorker.GetPicturePath(image), new ImageSending() { ToolName = image.ToolName });
        }

        /// <summary>
        /// Unselects the tool (silently when a partner removed it) and drops its remote selector
        /// before it leaves its sub-board, while its adorner layer can still be found.
        /// </summary>
        public void RemoveToolFromBoard(ITool tool, bool notifyOthers)
        {
            if (selectedTools.Contains(tool))
                Deselect(tool, notifyOthers);
            if (tool.IsRemoteSelected)
                tool.IsRemoteSelected = false;
            if (tool == multiLine)
                multiLine = null;

            if (tool.BoardDesignerParent != null)
                tool.BoardDesignerParent.Children.Remove((UIElement)tool);

            if (notifyOthers)
                SkypeSession.SendMessage(new ObjectRemoved() { Name = tool.ToolName });
        }

        /// <summary>
        /// Makes a tool of the given kind at the position, unselects the rest and puts the tool on
        /// the shown sub-board.
        /// </summary>
        private ITool NewTool(Tool toolType, Point position)
        {
            ITool tool = (ITool)Activator.CreateInstance(ToolAttribute.GetToolType(toolType));
            tool.ToolType = toolType;
            tool.ToolName = NewToolName();
            tool.SetLeft(position.X);
            tool.SetTop(position.Y);
            // Dragged-out tools grow from nothing; shapes of points take the size of their geometry.
            if (tool is ToolBase)
            {
                tool.SetWidth(0);
                tool.SetHeight(0);
            }

            SetSingleSelection(null);
            AddToolOnBoard(tool, currentSubBoardId, false);
            return tool;
        }

        /// <summary>
        /// Partners replace their copy of the shape's geometry with this one.
        /// </summary>
        public void SendGeometry(PointShape shape)
        {
            SkypeSession.SendMessage(new SyncGeometry()
            {
                ToolName = shape.ToolName,
                GeometryString = ((PathGeometry)shape.ContainedGeometry).ToStringEx()
            });
        }

        private static Point RelativeTo(ITool tool, Point position)
        {
            return new Point(position.X - tool.GetLeft(), position.Y - tool.GetTop());
        }

        #endregion

        #region Selection

        ObservableCollection<ITool> selectedTools = new ObservableCollection<ITool>();
        public ObservableCollection<ITool> SelectedTools { get { return selectedTools; } }

        /// <summary>
        /// The text tool being edited. Its editing ends (and is recorded) when it is unselected.
        /// </summary>
        ITextTool editingTool;

        /// <summary>
        /// Null clears the selection.
        /// </summary>
        public void SetSingleSelection(ITool tool)
        {
            foreach (ITool selected in selectedTools.Where(i => i != tool).ToList())
                Deselect(selected, true);

            if (tool != null && !selectedTools.Contains(tool))
                Select(tool);
        }

        private void Select(ITool tool)
        {
            selectedTools.Add(tool);
            tool.ShowSelector();
            SkypeSession.SendMessage(new ObjectSelected() { Name = tool.ToolName, IsSelected = true });
        }

        private void Deselect(ITool tool, bool notifyOthers)
        {
            if (tool == editingTool)
            {
                editingTool = null;
                (tool as ITextTool).EndTextEditing();
            }
            tool.HideSelector();
            selectedTools.Remove(tool);

            if (notifyOthers)
                SkypeSession.SendMessage(new ObjectSelected() { Name = tool.ToolName, IsSelected = false });
        }

        #endregion

        #region Mouse

        // A press lasts from button down to button up (or to a lost capture): moving the selection,
        // drawing a freehand line or dragging out a new tool.
        ExpandableCanvas pressedSubBoard;
        Point pressPoint;
        bool dragged;
        Dictionary<ITool, MovedObjectCommand.MovingInfo> movingTools;
        FreehandLine freehandLine;
        ToolBase insertingTool;

        // A multiline lasts over several clicks, until a double or right click.
        MultiLine multiLine;
        bool multiLineRecorded;

        /// <summary>
        /// The tool the element belongs to, or null for the sub-board itself.
        /// </summary>
        private static ITool ToolAt(object originalSource)
        {
            var element = originalSource as DependencyObject;
            while (element != null && !(element is ITool))
            {
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            return element as ITool;
        }

        private void SubBoard_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var subBoard = (ExpandableCanvas)sender;
            ITool clickedTool = ToolAt(e.OriginalSource);

            if (e.Handled)
            {
                // ToolBase handles the double click on a selected text tool and begins editing it.
                if (e.ClickCount == 2 && clickedTool is ITextTool && selectedTools.Contains(clickedTool))
                    editingTool = clickedTool as ITextTool;
                return;
            }

            Tool selectedTool = MainWindow.ViewModel.SelectedTool;
            if (selectedTool != Tool.MultiLine)
                EndMultiLine();

            // A double click ends a multiline; every other tool acts on the first click only.
            if (e.ClickCount > 1)
            {
                EndMultiLine();
                return;
            }

            Point position = e.GetPosition(subBoard);
            switch (selectedTool)
            {
                case Tool.Selector:
                    if (clickedTool == null)
                    {
                        if ((Keyboard.Modifiers & ModifierKeys.Control) == 0)
                            SetSingleSelection(null);
                        return;
                    }
                    if (!selectedTools.Contains(clickedTool))
                    {
                        if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
                            Select(clickedTool);
                        else
                            SetSingleSelection(clickedTool);
                    }
                    movingTools = selectedTools.ToDictionary(i => i, i => new MovedObjectCommand.MovingInfo() { OldX = i.GetLeft(), OldY = i.GetTop() });
                    Press(subBoard, position);
                    break;

                case Tool.Eraser:
                    if (clickedTool != null)
                        UndoRedoService.Execute(new RemoveObjectCommand(this, new List<ITool>() { clickedTool }));
                    break;

                case Tool.FreehandDrawing:
                    freehandLine = (FreehandLine)NewTool(Tool.FreehandDrawing, position);
                    Press(subBoard, position);
                    break;

                case Tool.MultiLine:
                    if (multiLine == null)
                    {
                        multiLine = (MultiLine)NewTool(Tool.MultiLine, position);
                        multiLineRecorded = false;
                    }
                    else
                    {
                        multiLine.MoveLastEndPoint(RelativeTo(multiLine, position));
                        Point vertex = multiLine.FixLastPointAndAddNew();
                        // The line goes into the history with its first vertex; a line ended
                        // without one is dropped.
                        if (!multiLineRecorded)
                        {
                            UndoRedoService.Execute(new PasteCommand(new List<ITool>() { multiLine }));
                            multiLineRecorded = true;
                        }
                        UndoRedoService.Execute(new MultilinePointAddedCommand(multiLine, vertex));
                        SkypeSession.SendMessage(new MultiLinePointOperation()
                        {
                            ToolName = multiLine.ToolName,
                            PointOperation = MultiLinePointOperation.Operation.VertexAdded,
                            X = vertex.X,
                            Y = vertex.Y
                        });
                    }
                    break;

                case Tool.Ellipse:
                case Tool.Triangle:
                case Tool.TextArea:
                case Tool.Bubble:
                case Tool.Image:
                case Tool.Equation:
                    insertingTool = (ToolBase)NewTool(selectedTool, position);
                    Press(subBoard, position);
                    break;
            }
        }

        private void Press(ExpandableCanvas subBoard, Point position)
        {
            pressedSubBoard = subBoard;
            pressPoint = position;
            dragged = false;
            subBoard.CaptureMouse();
        }

        private void SubBoard_MouseMove(object sender, MouseEventArgs e)
        {
            Point position = e.GetPosition((IInputElement)sender);

            if (multiLine != null)
            {
                multiLine.MoveLastEndPoint(RelativeTo(multiLine, position));
                return;
            }
            if (pressedSubBoard == null)
                return;

            if (freehandLine != null)
            {
                freehandLine.AddPoint(RelativeTo(freehandLine, position));
                return;
            }

            Vector delta = position - pressPoint;
            if (!dragged && Math.Abs(delta.X) < SystemParameters.MinimumHorizontalDragDistance
                && Math.Abs(delta.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;
            dragged = true;

            if (movingTools != null)
            {
                foreach (var item in movingTools)
                {
                    item.Key.SetLeft(item.Value.OldX + delta.X);
                    item.Key.SetTop(item.Value.OldY + delta.Y);
                    SkypeSession.SendMessage(new ObjectMoving() { Name = item.Key.ToolName, X = item.Key.GetLeft(), Y = item.Key.GetTop() });
                }
            }
            else if (insertingTool != null)
            {
                ResizeTool(insertingTool, Math.Min(position.X, pressPoint.X), Math.Min(position.Y, pressPoint.Y), Math.Abs(delta.X), Math.Abs(delta.Y));
            }
        }

        /// <summary>
        /// Places and sizes the tool, and sends that live with its cached ObjectResizing.
        /// </summary>
        public void ResizeTool(ToolBase tool, double x, double y, double width, double height)
        {
            tool.SetLeft(x);
            tool.SetTop(y);
            tool.SetWidth(width);
            tool.SetHeight(height);

            ObjectResizing message = tool.MessageInstanceCache.ObjectResizing;
            message.Name = tool.ToolName;
            message.X = x;
            message.Y = y;
            message.Width = width;
            message.Height = height;
            SkypeSession.SendMessage(message);
        }

        private void SubBoard_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FinishPress();
            ((UIElement)sender).ReleaseMouseCapture();
        }

        /// <summary>
        /// A press whose capture is lost (another window, a dialog) ends as if the button came up.
        /// </summary>
        private void SubBoard_LostMouseCapture(object sender, MouseEventArgs e)
        {
            FinishPress();
        }

        /// <summary>
        /// Records what the press did. The state is cleared and the capture released first, so the
        /// LostMouseCapture this raises finds nothing to do, and the file dialog an inserted
        /// picture opens from here runs outside it.
        /// </summary>
        private void FinishPress()
        {
            if (pressedSubBoard == null)
                return;
            ExpandableCanvas subBoard = pressedSubBoard;
            pressedSubBoard = null;
            subBoard.ReleaseMouseCapture();

            if (movingTools != null)
            {
                var moved = movingTools;
                movingTools = null;
                if (dragged)
                {
                    foreach (var item in moved)
                    {
                        item.Value.X = item.Key.GetLeft();
                        item.Value.Y = item.Key.GetTop();
                    }
                    UndoRedoService.Execute(new MovedObjectCommand(moved));
                }
            }
            else if (freehandLine != null)
            {
                FreehandLine line = freehandLine;
                freehandLine = null;
                if (line.Segments.Count == 0)
                {
                    RemoveToolFromBoard(line, true);
                    return;
                }
                SendGeometry(line);
                // Undo of a drawn tool removes it, as for a pasted one.
                UndoRedoService.Execute(new PasteCommand(new List<ITool>() { line }));
            }
            else if (insertingTool != null)
            {
                if (!dragged)
                {
                    // A plain click. A tool without an initial size of its own (0) takes the size
                    // of its content.
                    ResizeTool(insertingTool, insertingTool.GetLeft(), insertingTool.GetTop(),
                        insertingTool.InitialWidth > 0 ? insertingTool.InitialWidth : double.NaN,
                        insertingTool.InitialHeight > 0 ? insertingTool.InitialHeight : double.NaN);
                }
                ToolBase tool = insertingTool;
                insertingTool = null;
                UndoRedoService.Execute(new PasteCommand(new List<ITool>() { tool }));

                var prms = new OnInsertedActionParams();
                tool.OnInsertedAction(prms);
                if (prms.SelectControl)
                {
                    SetSingleSelection(tool);
                    // A text tool asking to be selected (Equation) has begun editing.
                    if (tool is ITextTool)
                        editingTool = tool as ITextTool;
                }
            }
        }

        private void SubBoard_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (multiLine != null)
            {
                EndMultiLine();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Drops the loose end that followed the mouse and sends the finished geometry.
        /// </summary>
        private void EndMultiLine()
        {
            if (multiLine == null)
                return;
            MultiLine line = multiLine;
            multiLine = null;

            line.RemoveLastPoint();
            if (!multiLineRecorded)
                RemoveToolFromBoard(line, true);
            else
                SendGeometry(line);
        }

        #endregion
    }
}
