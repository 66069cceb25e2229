using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NorriLia.App;
using NorriLia.App.Protocol;
using NorriLia.Commands;
using NorriLia.Drawing;
using NorriLia.Tools;
using NorriLia.WPF.UI;
using NorriLia.WPF.Windows;
using Rennorel.I18n;

namespace NorriLia
{
    /// <summary>
    /// The program's window: boards as tabs, the tools, the board menu and the sessions with
    /// other Skype users.
    /// </summary>
    public partial class MainWindow : Window
    {
        public static ViewModels.MainWindowVM ViewModel;

        /// <summary>
        /// The course last searched for, named on the board that joins its session.
        /// </summary>
        private Poco.Course searchedCourse;

        public MainWindow()
        {
            ViewModel = new ViewModels.MainWindowVM();
            InitializeComponent();
            DataContext = ViewModel;
            BindCommands();

            // Skype raises these on its own threads.
            SkypeConnector.InvitationReceived += SkypeConnector_InvitationReceived;
            SkypeConnector.InvitationAccepted += SkypeConnector_InvitationAccepted;
            SkypeConnector.SearchingForCourse += SkypeConnector_SearchingForCourse;
            SkypeConnector.CourseFound += SkypeConnector_CourseFound;

            NewBoard(null);
        }

        /// <summary>
        /// Adds the CommandBindings of the board commands (MainWindow.Commands.cs).
        /// </summary>
        partial void BindCommands();

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var dialog = new SkypeConnectingDialog { Owner = this };
            dialog.Show();
            dialog.ShowConnectingToWebMode();
        }

        #region Boards

        /// <summary>
        /// Opens a board on a session of its own; a session already open is shown instead, since
        /// a session name can have one connector only.
        /// </summary>
        /// <param name="sessionName">Session to open, null for a new one</param>
        public Board NewBoard(string sessionName)
        {
            var board = ViewModel.Boards.FirstOrDefault(i => i.SkypeSession.SessionName == sessionName);
            if (board == null)
            {
                board = new Board();
                board.BoardName = T._("Board") + " " + (ViewModel.Boards.Count + 1);
                board.SkypeSession = new SkypeConnector(sessionName ?? "NorriLia" + Guid.NewGuid().ToString("N"));
                ViewModel.Boards.Add(board);
            }
            ViewModel.SelectedBoard = board;
            return board;
        }

        private void miNewBoard_Click(object sender, RoutedEventArgs e)
        {
            NewBoard(null);
        }

        /// <summary>
        /// FontController updates only when its collection is replaced, so each change of the
        /// selection gives it a new one.
        /// </summary>
        private void tabBoards_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source != tabBoards)
            {
                return;
            }
            foreach (Board board in e.RemovedItems)
            {
                board.SelectedTools.CollectionChanged -= SelectedTools_CollectionChanged;
            }
            foreach (Board board in e.AddedItems)
            {
                board.SelectedTools.CollectionChanged += SelectedTools_CollectionChanged;
            }
            SelectedTools_CollectionChanged(null, null);
        }

        private void SelectedTools_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var board = tabBoards.SelectedItem as Board;
            fontController.Element = board == null
                ? new ObservableCollection<ToolBase>()
                : new ObservableCollection<ToolBase>(board.SelectedTools.OfType<ToolBase>());
        }

        #endregion

        #region Sub-boards

        private void btnPreviousSubBoard_Click(object sender, RoutedEventArgs e)
        {
            var board = ViewModel.SelectedBoard;
            if (board != null && board.CurrentSubBoardId > 0)
            {
                board.SwitchSubBoard(board.CurrentSubBoardId - 1, true);
            }
        }

        private void btnNextSubBoard_Click(object sender, RoutedEventArgs e)
        {
            var board = ViewModel.SelectedBoard;
            if (board != null && board.CurrentSubBoardId < board.SubBoards.Count - 1)
            {
                board.SwitchSubBoard(board.CurrentSubBoardId + 1, true);
            }
        }

        private void btnNewSubBoard_Click(object sender, RoutedEventArgs e)
        {
            var board = ViewModel.SelectedBoard;
            if (board != null)
            {
                board.SwitchSubBoard(board.SubBoards.Count, true);
            }
        }

        private void btnRemoveSubBoard_Click(object sender, RoutedEventArgs e)
        {
            var board = ViewModel.SelectedBoard;
            if (board != null)
            {
                board.RemoveSubBoard(board.CurrentSubBoardId, true);
            }
        }

        #endregion

        #region Stroke and fill

        private void miStrokeColor_Click(object sender, RoutedEventArgs e)
        {
            var color = (Color)ColorConverter.ConvertFromString((string)(sender as MenuItem).Tag);
            ChangeStyle(i => i.StrokeColor = color);
        }

        private void miStrokeThickness_Click(object sender, RoutedEventArgs e)
        {
            var thickness = double.Parse((string)(sender as MenuItem).Header, CultureInfo.InvariantCulture);
            ChangeStyle(i => i.StrokeThickness = thickness);
        }

        private void miStrokeType_Click(object sender, RoutedEventArgs e)
        {
            var type = (StrokeType)Enum.Parse(typeof(StrokeType), (string)(sender as MenuItem).Tag);
            ChangeStyle(i => i.StrokeType = type);
        }

        private void miFillColor_Click(object sender, RoutedEventArgs e)
        {
            // The item without a Tag removes the fill.
            var tag = (sender as MenuItem).Tag as string;
            Color? color = tag == null ? (Color?)null : (Color)ColorConverter.ConvertFromString(tag);
            ChangeStyle(i => i.FillColor = color);
        }

        /// <summary>
        /// Gives every selected tool its style with one change, as one undoable command.
        /// </summary>
        private void ChangeStyle(Action<PropsChangedCommand.PropsChanged> change)
        {
            var board = ViewModel.SelectedBoard;
            if (board == null || board.SelectedTools.Count == 0)
            {
                return;
            }
            var items = new Dictionary<ITool, PropsChangedCommand.PropsChanged>();
            foreach (ITool tool in board.SelectedTools)
            {
                var props = new PropsChangedCommand.PropsChanged()
                {
                    OldFillColor = tool.FillColor,
                    OldStrokeColor = tool.StrokeColor,
                    OldStrokeThickness = tool.StrokeThickness,
                    OldStrokeType = tool.StrokeType,
                    FillColor = tool.FillColor,
                    StrokeColor = tool.StrokeColor,
                    StrokeThickness = tool.StrokeThickness,
                    StrokeType = tool.StrokeType
                };
                change(props);
                items.Add(tool, props);
            }
            var command = new PropsChangedCommand(items);
            // Its Execute is empty: Redo sets the new style and sends it.
            command.Redo();
            board.UndoRedoService.Execute(command);
        }

        #endregion

        #region Windows

        private void miSettings_Click(object sender, RoutedEventArgs e)
        {
            new AppSettings { Owner = this }.ShowDialog();
        }

        private void miSignIn_Click(object sender, RoutedEventArgs e)
        {
            new AccountHandling { Owner = this }.ShowDialog();
        }

        private void miAbout_Click(object sender, RoutedEventArgs e)
        {
            new About { Owner = this }.ShowDialog();
        }

        private void miCourses_Click(object sender, RoutedEventArgs e)
        {
            ShowCoursesDialog();
        }

        public void ShowCoursesDialog()
        {
            new CoursesWindow { Owner = this }.Show();
        }

        #endregion

        #region Sessions

        /// <summary>
        /// The teacher opens a board for the course; anyone else asks the teacher for the session
        /// of that course, and CourseFound brings the answer.
        /// </summary>
        public void JoinCourse(Poco.Course course)
        {
            if (course.TeacherUsername == SkypeConnector.MyUserHandle)
            {
                var board = NewBoard(null);
                board.BoardName = course.Name;
                board.CourseId = course.Id;
            }
            else
            {
                searchedCourse = course;
                SkypeConnector.SearchForCourse(course.Id, course.TeacherUsername);
            }
        }

        private void miInvite_Click(object sender, RoutedEventArgs e)
        {
            var board = ViewModel.SelectedBoard;
            var dialog = new InviteWindow { Owner = this };
            if (board == null || dialog.ShowDialog() != true)
            {
                return;
            }
            if (dialog.Contact != null)
            {
                SendInvitation(board, dialog.Contact.Handle);
            }
            else
            {
                SkypeConnector.GetUserContact(dialog.Handle, (contact) =>
                {
                    Dispatcher.BeginInvoke(new Action(() => SendInvitation(board, contact.Handle)));
                });
            }
        }

        /// <summary>
        /// Invites the user to the board's session; the users listed are the ones the invited
        /// user connects to, this user included.
        /// </summary>
        private void SendInvitation(Board board, string handle)
        {
            var users = new List<string>(board.SkypeSession.ConnectedUserHandles);
            users.Add(SkypeConnector.MyUserHandle);
            board.SkypeSession.SendInvitationMessage(handle, new Invitation()
            {
                SessionName = board.SkypeSession.SessionName,
                TargetUser = handle,
                BoardName = board.BoardName,
                CourseId = board.CourseId,
                AllUsers = users
            });
        }

        private void SkypeConnector_InvitationReceived(Invitation inv)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var answer = MessageBox.Show(this,
                    string.Format(T._("{0} invites you to the board \"{1}\". Do you want to join?"), inv.PartnerHandle, inv.BoardName),
                    "NorriLia", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (answer != MessageBoxResult.Yes)
                {
                    return;
                }
                // The session exists before the inviter, told of the answer, connects to it.
                var board = NewBoard(inv.SessionName);
                SkypeConnector.SendInvitationAcceptedMessage(inv.SessionName);
                board.BoardName = inv.BoardName;
                // The message carries no course as an empty field.
                board.CourseId = string.IsNullOrEmpty(inv.CourseId) ? null : inv.CourseId;
                foreach (string user in inv.AllUsers.Where(i => i != SkypeConnector.MyUserHandle))
                {
                    board.SkypeSession.ConnectToUser(user);
                }
            }));
        }

        /// <summary>
        /// The user who accepted is connected to the session from this side too: a user who
        /// joined a course session knows only its name, and the connecting side is the one that
        /// sends its board.
        /// </summary>
        private void SkypeConnector_InvitationAccepted(InvitationAccepted msg)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var board = ViewModel.Boards.FirstOrDefault(i => i.SkypeSession.SessionName == msg.SessionName);
                if (board != null)
                {
                    board.SkypeSession.ConnectToUser(msg.PartnerHandle);
                }
            }));
        }

        private void SkypeConnector_SearchingForCourse(HasAnybodySeenMyCourse msg)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var board = ViewModel.Boards.FirstOrDefault(i => i.CourseId == msg.CourseId);
                if (board != null)
                {
                    SendInvitation(board, msg.PartnerHandle);
                }
            }));
        }

        private void SkypeConnector_CourseFound(string sessionId)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var board = NewBoard(sessionId);
                SkypeConnector.SendInvitationAcceptedMessage(sessionId);
                board.BoardName = searchedCourse.Name;
                board.CourseId = searchedCourse.Id;
            }));
        }

        #endregion
    }
}
