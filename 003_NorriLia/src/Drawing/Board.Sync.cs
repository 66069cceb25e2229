using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using NorriLia.App;
using NorriLia.App.Protocol;
using NorriLia.Drawing.IO;
using NorriLia.Tools;

namespace NorriLia.Drawing
{
    /// <summary>
    /// What the partners do, applied to this board. Skype delivers on its own threads, so each
    /// message is applied on the UI thread. Remote changes go through the calls that send
    /// nothing (isRemote, notifyOthers false) or set the tools directly, so nothing echoes back.
    /// </summary>
    public partial class Board
    {
        /// <summary>
        /// The file the board was saved to or opened from last; null when it has none.
        /// </summary>
        public string FileName { get; set; }

        partial void OnSkypeSessionChanged()
        {
            #region Tools

            ApplyRemote<ObjectCreated>(msg =>
            {
                ITool tool = XmlLoadSaveWorker.CreateTool(XElement.Parse(msg.Xml), this);
                tool.IsRemote = true;
                AddToolOnBoard(tool, msg.SubBoardId, true);
                SetReceivedPicture(tool);
            });
            ApplyRemote<ObjectRemoved>(msg => ApplyToTool<ITool>(msg.Name, tool => RemoveToolFromBoard(tool, false)));
            ApplyRemote<ObjectSelected>(msg => ApplyToTool<ITool>(msg.Name, tool =>
            {
                tool.LastSelectionOwner = msg.PartnerHandle;
                // Each true adds a frame and each false takes the last one away, so only changes
                // are applied.
                if (tool.IsRemoteSelected != msg.IsSelected)
                {
                    tool.IsRemoteSelected = msg.IsSelected;
                }
            }));
            ApplyRemote<ObjectMoving>(msg => ApplyToTool<ITool>(msg.Name, tool =>
            {
                tool.SetLeft(msg.X);
                tool.SetTop(msg.Y);
            }));
            ApplyRemote<ObjectResizing>(msg => ApplyToTool<ITool>(msg.Name, tool =>
            {
                tool.SetLeft(msg.X);
                tool.SetTop(msg.Y);
                tool.SetWidth(msg.Width);
                tool.SetHeight(msg.Height);
            }));
            ApplyRemote<ObjectPropsChanged>(msg => ApplyToTool<ITool>(msg.Name, tool =>
            {
                // An empty fill is no fill.
                tool.FillColor = string.IsNullOrEmpty(msg.FillColor) ? (Color?)null : (Color)ColorConverter.ConvertFromString(msg.FillColor);
                tool.StrokeColor = (Color)ColorConverter.ConvertFromString(msg.StrokeColor);
                tool.StrokeThickness = msg.StrokeThickness;
                tool.StrokeType = (StrokeType)Enum.Parse(typeof(StrokeType), msg.StrokeType);
            }));
            ApplyRemote<ObjectTextChanging>(msg => ApplyToTool<ITextTool>(msg.Name, tool => tool.Text = msg.Text));
            ApplyRemote<ObjectTextParamsChanging>(msg => ApplyToTool<ToolBase>(msg.Name, tool =>
            {
                tool.Foreground = (Brush)new BrushConverter().ConvertFromString(msg.Color);
                tool.FontFamily = new FontFamily(msg.FontFamily);
                tool.FontWeight = msg.IsBold ? FontWeights.Bold : FontWeights.Normal;
                tool.FontStyle = msg.IsItalic ? FontStyles.Italic : FontStyles.Normal;
                tool.TextDecorations = msg.IsUnderline ? System.Windows.TextDecorations.Underline : null;
                tool.FontSize = msg.Size;
            }));
            ApplyRemote<MultiLinePointOperation>(msg => ApplyToTool<MultiLine>(msg.ToolName, tool =>
            {
                if (msg.PointOperation == MultiLinePointOperation.Operation.VertexAdded)
                {
                    tool.AddLastPoint(new Point(msg.X, msg.Y));
                }
                else
                {
                    tool.RemoveLastPoint();
                }
            }));
            ApplyRemote<SyncGeometry>(msg => ApplyToTool<PointShape>(msg.ToolName, tool =>
            {
                tool.ContainedGeometry = PathGeometryExts.ParseGeometry(msg.GeometryString);
            }));
            ApplyRemote<ObjectZOrderChanging>(msg => ApplyToTool<ITool>(msg.ToolName, tool => ChangeZOrder(tool, msg.ChangeType, false)));

            #endregion

            #region Sub-boards

            ApplyRemote<SubBoardSwitched>(msg => SwitchSubBoard(msg.SubBoardId, false));
            ApplyRemote<App.Protocol.RemoveSubBoard>(msg => RemoveSubBoard(msg.SubBoardId, false));

            #endregion

            #region Files

            ApplyRemote<FileStartReceiving>(msg => ApplyToPicture(msg.AdditionalMessage, image => image.SetRemoteSettingProgress(0, 1)));
            ApplyRemote<FileReceivingProgress>(msg => ApplyToPicture(msg.AdditionalMessage, image => image.SetRemoteSettingProgress(msg.ActualLength, msg.FullLength)));
            ApplyRemote<FileReceived>(msg =>
            {
                if (msg.AdditionalMessage is ImageSending)
                {
                    receivedPictures[((ImageSending)msg.AdditionalMessage).ToolName] = msg.LocalPath;
                }
                ApplyToPicture(msg.AdditionalMessage, image =>
                {
                    image.RemoteSettingDone();
                    image.SetImage(msg.LocalPath, true);
                });
                if (msg.AdditionalMessage is SendingFileAsBoard)
                {
                    new XmlLoadSaveWorker(this).LoadBoard(msg.LocalPath, new SaveLoadSettings()
                    {
                        ReplaceCurrentBoard = true,
                        SaveUsersInSession = false
                    }, null);
                    foreach (ITool tool in Tools)
                    {
                        SetReceivedPicture(tool);
                    }
                }
            });

            // A board without tools has nothing to give, and would wipe the partners' boards.
            SkypeSession.RemoteUserConnecting += handles => Dispatcher.BeginInvoke(new Action(() =>
            {
                if (Tools.Any())
                {
                    SendBoardToPartners();
                }
            }));

            #endregion
        }

        void ApplyRemote<T>(Action<T> apply) where T : Message
        {
            SkypeSession.ListenTo<T>(msg => Dispatcher.BeginInvoke(new Action(() => apply((T)msg))));
        }

        /// <summary>
        /// Messages about a tool already removed here find none and are dropped.
        /// </summary>
        void ApplyToTool<T>(string name, Action<T> apply) where T : class
        {
            T tool = FindTool(name) as T;
            if (tool != null)
            {
                apply(tool);
            }
        }

        /// <summary>
        /// For files that carry a picture: ImageSending names the Image tool it is for.
        /// </summary>
        void ApplyToPicture(Message additionalMessage, Action<Image> apply)
        {
            if (additionalMessage is ImageSending)
            {
                ApplyToTool(((ImageSending)additionalMessage).ToolName, apply);
            }
        }

        /// <summary>
        /// The last picture received for each Image tool, by tool name. Pictures travel apart from
        /// the tools, so one may come before its tool, or before the board file that replaces it.
        /// </summary>
        Dictionary<string, string> receivedPictures = new Dictionary<string, string>();

        void SetReceivedPicture(ITool tool)
        {
            string path;
            if (tool is Image && receivedPictures.TryGetValue(tool.ToolName, out path))
            {
                ((Image)tool).SetImage(path, true);
            }
        }

        /// <summary>
        /// Moves the tool among its sub-board's children, the order the canvas draws them in.
        /// </summary>
        public void ChangeZOrder(ITool tool, ObjectZOrderChanging.Type changeType, bool notifyOthers)
        {
            var children = tool.BoardDesignerParent.Children;
            var element = (UIElement)tool;
            int index = children.IndexOf(element);
            int newIndex;
            switch (changeType)
            {
                case ObjectZOrderChanging.Type.BringToFront:
                    newIndex = children.Count - 1;
                    break;
                case ObjectZOrderChanging.Type.BringForward:
                    newIndex = Math.Min(index + 1, children.Count - 1);
                    break;
                case ObjectZOrderChanging.Type.SendToBack:
                    newIndex = 0;
                    break;
                default:
                    newIndex = Math.Max(index - 1, 0);
                    break;
            }
            children.RemoveAt(index);
            children.Insert(newIndex, element);

            if (notifyOthers)
            {
                SkypeSession.SendMessage(new ObjectZOrderChanging() { ToolName = tool.ToolName, ChangeType = changeType });
            }
        }

        /// <summary>
        /// Saves the board into the session temp folder and sends it to the partners, who load it
        /// in place of theirs. The pictures follow as files of their own, since the board file
        /// names them only.
        /// </summary>
        public void SendBoardToPartners()
        {
            string filename = Path.Combine(SkypeConnector.GetSessionTempDirectory(SkypeSession.SessionName), Guid.NewGuid().ToString("N") + ".xml");
            new XmlLoadSaveWorker(this).SaveBoard(filename, this, new SaveLoadSettings() { SaveUsersInSession = false });
            SkypeSession.SendFile(filename, new SendingFileAsBoard());
            foreach (Image image in Tools.OfType<Image>().Where(i => i.GetImageFinalDestination() != null))
            {
                SendPicture(image);
            }
        }
    }
}
