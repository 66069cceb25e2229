/*
 * Base class for board tools hosted as UserControls on a Canvas. ShowSelector adds a
 * SelectorAdorner to the parent Canvas's adorner layer and HideSelector removes it, with
 * isSelectorShown tracking which one is in force. A double-click on a text tool starts editing
 * only while that local selector is shown and no remote selection is active. Stroke and fill are
 * abstract, so each tool decides how they apply to its content. Text formatting is sent to other
 * participants through the board's session.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NorriLia.Adorners;
using System.Xml.Linq;
using System.Windows.Input;
using NorriLia.App.Protocol;

namespace NorriLia.Tools
{
    public abstract class ToolBase : UserControl, ITool
    {
    	NorriLia.Drawing.Board boardParent;
    	public NorriLia.Drawing.Board BoardParent { 
    		get { return boardParent; } 
    		set { boardParent = value; }
    	}
    	
    	Tool toolType;
        public Tool ToolType { get => toolType; set => toolType = value; }
    	
		/// <summary>
		/// Every derived tool must supply these; a tool without stroke or fill can return fixed
		/// values and ignore sets.
		/// </summary>
		public abstract double StrokeThickness { get; set; }
		public abstract System.Windows.Media.Color StrokeColor { get; set; }
		public abstract NorriLia.Drawing.StrokeType StrokeType { get; set; }
		public abstract Nullable<System.Windows.Media.Color> FillColor { get; set; }
		
		// Selection code
		
		bool isSelectorShown = false;
        /// <summary>
        /// Holds only the adorner from the latest ShowSelector, so Show and Hide calls must
        /// alternate for HideSelector to remove what is on screen.
        /// </summary>
        NorriLia.Adorners.SelectorAdorner selectorAdorner = null;
        /// <summary>
        /// Null unless the tool sits directly on a Canvas; both selector methods need it for the
        /// adorner layer.
        /// </summary>
        public System.Windows.Controls.Canvas BoardDesignerParent { get { return Parent as System.Windows.Controls.Canvas; } }
        public void ShowSelector()
        {
            var layer = System.Windows.Documents.AdornerLayer.GetAdornerLayer(BoardDesignerParent);
            
            selectorAdorner = new NorriLia.Adorners.SelectorAdorner(this, BoardDesignerParent, BoardParent);
            layer.Add(selectorAdorner);
            // Read by the double-click handler to decide whether text editing may start.
            isSelectorShown = true;
        }
        public void HideSelector()
        {
            var layer = System.Windows.Documents.AdornerLayer.GetAdornerLayer(BoardDesignerParent);
            layer.Remove(selectorAdorner);
            isSelectorShown = false;
        }
        
        bool isRemote;
        public bool IsRemote { get => isRemote; set => isRemote = value; }
        
        // Remote selection code
        
        NorriLia.Adorners.RemoteSelectorAdorner remoteSelectorAdorner = null;
        bool isRemoteSelected = false;
        /// <summary>
        /// Setting true shows a remote selector adorner, in place of any shown before, showing that
        /// another participant selected this tool. Setting false removes it, if any.
        /// </summary>
        public bool IsRemoteSelected
        {
            get { return isRemoteSelected; }
            set {
                // The flag is stored before the adorner work, so it reads true even if creating
                // the frame throws.
                isRemoteSelected = value;
                if(value)
                {
                    var layer = System.Windows.Documents.AdornerLayer.GetAdornerLayer(BoardDesignerParent);
                    // A repeated selection replaces the frame instead of leaving the old one behind.
                    if (remoteSelectorAdorner != null)
                        layer.Remove(remoteSelectorAdorner);
                    remoteSelectorAdorner = new NorriLia.Adorners.RemoteSelectorAdorner(this, BoardDesignerParent, BoardParent);
		            layer.Add(remoteSelectorAdorner);
                }
                else
                {
                    // Clearing only detaches the frame from the layer; the reference stays until
                    // the next true replaces it.
                    if(remoteSelectorAdorner != null)
                    {
		                var layer = System.Windows.Documents.AdornerLayer.GetAdornerLayer(BoardDesignerParent);
                    	layer.Remove(remoteSelectorAdorner);
                    }
                }
            }
        }
        
        string lastSelectionOwner;
        public string LastSelectionOwner { get => lastSelectionOwner; set => lastSelectionOwner = value; }

		string toolName;
        public string ToolName { get => toolName; set => toolName = value; }
        
        // used in selecting and creating - differencial value
        Point clickedPoint = new Point();
        public Point ClickedPoint { get => clickedPoint; set => clickedPoint = value; }
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
        	base.OnPreviewMouseLeftButtonDown(e);
        	// Stores the press position in the tool's own coordinates after the base handling.
        	ClickedPoint = e.GetPosition(this);
        }
        
		/// <summary>
		/// Holds one ObjectResizing message per tool, so repeated resize messages can reuse that
		/// instance instead of allocating each time.
		/// </summary>
		public class MessageInstanceCacheClass
		{
			NorriLia.App.Protocol.ObjectResizing objectResizing = new NorriLia.App.Protocol.ObjectResizing();
			public NorriLia.App.Protocol.ObjectResizing ObjectResizing { get { return objectResizing; } }
		}
		MessageInstanceCacheClass messageInstanceCache = new MessageInstanceCacheClass();
		public MessageInstanceCacheClass MessageInstanceCache { get { return messageInstanceCache; } }
		
        int subBoardId;
        public int SubBoardId { get => subBoardId; set => subBoardId = value; }
		
		// Text tool code
		
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            // Editing starts only for text tools this user has selected: the local selector must
            // be shown and no remote participant may hold the tool. The board first narrows its
            // selection to this tool, and the event is marked handled so nothing else reacts to
            // the double-click.
            if (this is ITextTool && !IsRemoteSelected && isSelectorShown)
            {
                if(BoardParent != null)
                {
                    BoardParent.SetSingleSelection(this);
                }
                (this as ITextTool).BeginTextEditing();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Registered as a dependency property so decorations can be bound and styled like the
        /// other font settings; the default is null.
        /// </summary>
        public static readonly DependencyProperty TextDecorationsProperty = DependencyProperty.Register("TextDecorations", typeof(System.Windows.TextDecorationCollection), typeof(ToolBase), new PropertyMetadata(null)); 
        public System.Windows.TextDecorationCollection TextDecorations 
        {
            get { return (System.Windows.TextDecorationCollection)GetValue(TextDecorationsProperty); }
            set { SetValue(TextDecorationsProperty, value); }
        }
        public void SendTextParamsMessage()
        {
            // Foreground must be a SolidColorBrush, since the as-cast yields null otherwise and
            // ToString then throws. Bold and italic are reported only for exactly Bold and Italic,
            // so a SemiBold weight goes out as not bold.
            BoardParent.SkypeSession.SendMessage(new NorriLia.App.Protocol.ObjectTextParamsChanging() { Color = (this.Foreground as SolidColorBrush).ToString(),
                                                                                           FontFamily = this.FontFamily.Source,
                                                                                           IsBold = this.FontWeight == System.Windows.FontWeights.Bold,
                                                                                           IsItalic = this.FontStyle == System.Windows.FontStyles.Italic ,
                                                                                           IsUnderline = this.TextDecorations == System.Windows.TextDecorations.Underline,
                                                                                           Name = this.ToolName,
                                                                                           Size = this.FontSize });
        }
        
        
        protected NorriLia.Drawing.StrokeType strokeType = NorriLia.Drawing.StrokeType.Solid;

        double initWidth;
        double initHeight;
        /// <summary>
        /// Virtual so derived tools can compute or override the size recorded at creation.
        /// </summary>
        public virtual double InitialWidth { get => initWidth; set => initWidth = value; }
        public virtual double InitialHeight { get => initHeight; set => initHeight = value; }
        
        /// <summary>
        /// Called once the tool has been placed on the board; it is empty here, and derived tools
        /// override it to react.
        /// </summary>
        internal virtual void OnInsertedAction(NorriLia.Drawing.OnInsertedActionParams prms)
        {}

        /// <summary>
        /// Does nothing here; derived tools may override it.
        /// </summary>
        public virtual void CloneFrom(ITool tool)
        {
        	
        }

    }
}
