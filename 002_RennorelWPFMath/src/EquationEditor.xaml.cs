/*
 * Implements a WPF equation editor control as a stack of rows, each holding a list of glyphs whose
 * visuals sit in a matching panel together with a blinking cursor border. Glyphs with sub-parts
 * own child editors of the same class, so editors nest: each child knows the glyph that holds it,
 * and every editor can walk up to the top one, which tracks the focused part and raises
 * EquationChanged. Typing, InsertGlyph and Deserialize all add a glyph the same way: advance the
 * cursor, insert into the row's glyph list and its panel, then re-place the cursor. Arrow keys
 * move the cursor within rows and across nesting by passing keyboard focus between editors, while
 * Serialize and Deserialize map rows and glyphs to and from XML through GlyphFactory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rennorel.WPF.Math.Glyphs;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;

namespace Rennorel.WPF.Math
{
    public partial class EquationEditor : UserControl
    {
        #region Private Properties        
        /// <summary>
        /// Row i here always has its visual panel at index i of panRows.Children; AddRow and
        /// RemoveCurrentRow change both together, and the typing code relies on that by indexing
        /// panRows directly.
        /// </summary>
        private List<Row> rows = new List<Row>();
        /// <summary>
        /// Row is an index into rows; Glyph counts the glyphs before the cursor, from 0 to the
        /// row's glyph count, and is also the cursor border's index in that row's panel.
        /// </summary>
        private CursorPosition cursorPosition = new CursorPosition();
        /// <summary>
        /// Cached result of GetTopEditor; stays null until that method first runs.
        /// </summary>
        private EquationEditor topEditor = null;
        private List<Glyph> selectedGlyphs = new List<Glyph>();
        /// <summary>
        /// Only read on the top editor: it is whichever editor in the tree last got keyboard focus,
        /// and it is where InsertGlyph puts new glyphs.
        /// </summary>
        private EquationEditor CurrentFocusedPart { get; set; }
        private DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Background saved on gaining focus so that losing focus can undo the highlight.
        /// </summary>
        private Brush oldBkg = Brushes.White;

        /// <summary>
        /// Climbs from this editor through the glyph holding it to that glyph's editor, and so on,
        /// until it reaches an editor held by no glyph; an editor with no GlyphParent is its own
        /// top. The answer is cached, so GlyphParent must be set before the first call.
        /// </summary>
        EquationEditor GetTopEditor()
        {
            if (topEditor != null)
                return topEditor;
            else
                for (Glyph g = GlyphParent; g != null; g = g.Parent.GlyphParent)
                {
                    if (g.Parent.GlyphParent == null)
                    {
                        topEditor = g.Parent;
                        return g.Parent;
                    }
                }
            topEditor = this;
            return this;
        }
        #endregion

        #region Events
        EventHandler equationChanged;
        /// <summary>
        /// вызывается при любом изменении формулы
        /// </summary>
        public event EventHandler EquationChanged
        {
            add { equationChanged += value; }
            remove { equationChanged -= value; }
        }

        /// <summary>
        /// Invokes the top editor's delegate, not this editor's own, passing as sender the editor
        /// where the change happened.
        /// </summary>
        void OnEquationChanged()
        {
            if (GetTopEditor().equationChanged != null)
                GetTopEditor().equationChanged(this, EventArgs.Empty);
        }

        #endregion

        #region Public Properties
        public CursorPosition CursorPosition
        {
            get
            {
                return cursorPosition;
            }
        }

        internal Glyph PreviousGlyph
        {
            get
            {
                // Returns the glyph just left of the cursor: with Glyph 2 it is the glyph at index
                // 1. At the start of a row, where Glyph is 0, it returns null.
                if (rows[CursorPosition.Row].Glyphs.Count() > CursorPosition.Glyph - 1 && CursorPosition.Glyph > 0)
                    return rows[CursorPosition.Row].Glyphs[CursorPosition.Glyph - 1];
                else
                    return null;
            }
        }

        internal Glyph NextGlyph
        {
            get
            {
                // Returns the glyph just right of the cursor, or null when the cursor is at the
                // row's end, where Glyph equals the glyph count.
                if (rows[CursorPosition.Row].Glyphs.Count() > CursorPosition.Glyph)
                    return rows[CursorPosition.Row].Glyphs[CursorPosition.Glyph];
                else
                    return null;
            }
        }

        internal Row CurrentRow
        {
            get
            {
                return rows[CursorPosition.Row];
            }
        }

        Border CursorControl
        {
            get;
            set;
        }

        /// <summary>
        /// The glyph that owns this editor as one of its parts; it is null for the top editor and
        /// is set only by the private constructor.
        /// </summary>
        internal Glyph GlyphParent
        {
            get;
            private set;
        }
        #endregion

        #region IsInEditMode Dependency Property Defenitions
        /// <summary>
        /// Defaults to false, so a new editor ignores typing and keys until edit mode is switched
        /// on.
        /// </summary>
        public static readonly DependencyProperty IsInEditModeProperty = DependencyProperty.Register("IsInEditMode", typeof(Boolean), typeof(EquationEditor), new PropertyMetadata(false, OnIsInEditModeChanged));

        public Boolean IsInEditMode
        {
            get { return (Boolean)GetValue(IsInEditModeProperty); }
            set { SetValue(IsInEditModeProperty, value); }
        }
        private static void OnIsInEditModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var eqedSelf = d as EquationEditor;
            var val = (bool)e.NewValue;
            // The slots' editors sit in the glyphs of the rows; each passes the mode on to its own.
            eqedSelf.rows.SelectMany(i => i.Glyphs).SelectMany(i => i.Children).ToList().ForEach(i => i.IsInEditMode = val);
        }
        #endregion
        #region Constructors
        public EquationEditor()
        {
            InitializeComponent();
            // GlyphParent is still null here, so this call caches this editor as its own top and
            // makes it the focused part.
            GetTopEditor().CurrentFocusedPart = this;
            Init();
        }

        private EquationEditor(Glyph glyphParent)
        {
            InitializeComponent();
            // Set before anything calls GetTopEditor, because that method caches its first answer.
            GlyphParent = glyphParent;
            Init();
        }

        /// <summary>
        /// Child editors copy the current edit mode when they are made; later changes reach them
        /// through OnIsInEditModeChanged.
        /// </summary>
        internal EquationEditor CreateChildEditor(Glyph parent)
            {
            return new EquationEditor(parent) { IsInEditMode = IsInEditMode }; 
            }

        private void Init()
        {
            this.Focusable = true;
            // The cursor is a Border taken from the control's resources under the key cursor, kept
            // collapsed until the editor gets focus.
            CursorControl = (Border)this.FindResource("cursor");
            CursorControl.Visibility = Visibility.Collapsed;
           
            // Starting at -1 lets AddRow's increment create row 0 with the cursor at its start.
            CursorPosition.Glyph = -1;
            CursorPosition.Row = -1;
            AddRow();
            // Caret blink, started once the editor is loaded.
            timer.Interval = TimeSpan.FromMilliseconds(500);
            timer.Tick += timer_Tick;
        }
        #endregion        

        #region Methods
       
        void timer_Tick(object sender, EventArgs e)
        {
            // Collapsed means the editor lacks focus, so the cursor stays hidden. Otherwise each
            // tick switches between Visible and Hidden; Hidden keeps the border's layout space, so
            // the glyphs don't shift while it blinks.
            if (CursorControl.Visibility != Visibility.Collapsed)
            {
                if (CursorControl.Visibility == Visibility.Visible)
                    CursorControl.Visibility = Visibility.Hidden;
                else
                    CursorControl.Visibility = Visibility.Visible;
            }
        }

        void RefreshCursorControlPosition()
        {
            // A WPF element can sit in only one panel, so the cursor border is detached from its
            // current row, which may be another row of this editor, before it is reinserted.
            if (CursorControl.Parent is Panel)
                (CursorControl.Parent as Panel).Children.Remove(CursorControl);
            // Inserting at index Glyph puts the border after the visuals of the glyphs before the
            // cursor; with Glyph 2 the panel reads glyph, glyph, cursor, then the rest.
            rows[CursorPosition.Row].UIHolder.Children.Insert(CursorPosition.Glyph, CursorControl);
        }

        public void MoveCursorToEnd()
        {
            CursorPosition.Row = rows.Count() - 1;
            CursorPosition.Glyph = rows.Last().Glyphs.Count();
            RefreshCursorControlPosition();
        }

        public void MoveCursorToEndOfCurrentRow()
        {
            CursorPosition.Glyph = CurrentRow.Glyphs.Count();
            RefreshCursorControlPosition();
        }
        public void MoveCursorToBeginOfCurrentRow()
        {
            CursorPosition.Glyph = 0;
            RefreshCursorControlPosition();
        }
        public void MoveCursorToBegin()
        {
            CursorPosition.Row = 0;
            CursorPosition.Glyph = 0;
            RefreshCursorControlPosition();
        }

        /// <summary>
        /// Inserts an empty row just below the cursor's row and moves the cursor to its start;
        /// glyphs after the cursor stay in the old row.
        /// </summary>
        void AddRow()
        {
            var row = new Row();
            CursorPosition.Row += 1;
            CursorPosition.Glyph = 0;
            rows.Insert(CursorPosition.Row, row);
            panRows.Children.Insert(CursorPosition.Row, row.UIHolder);
            RefreshCursorControlPosition();
        }

        void RemoveCurrentRow()
        {
            panRows.Children.Remove(CurrentRow.UIHolder);
            rows.Remove(CurrentRow);
            // Removing row 0 leaves the index at 0, so the next row, if any, becomes the current
            // one.
            if (CursorPosition.Row != 0)
                CursorPosition.Row -= 1;
            // Removing the last row would leave no row for the cursor, so an empty row 0 is
            // created at once; the editor keeps at least one row.
            if (rows.Count() == 0)
            {
                CursorPosition.Row = -1;
                AddRow();
                CursorPosition.Row = 0;
                CursorPosition.Glyph = 0;
            }
            else
            {
                MoveCursorToEndOfCurrentRow();
            }
            RefreshCursorControlPosition();
        }

        /// <summary>
        /// Appends the glyphs of a removed row to the cursor's row, the cursor being at its end, so
        /// Backspace and Delete join two rows instead of losing one.
        /// </summary>
        void JoinRow(Row row)
        {
            // Each glyph visual is appended at the panel's end, after the cursor border. This
            // matches Glyph staying at the old row length, so the cursor ends where the two rows
            // meet.
            foreach (var glyph in row.Glyphs)
            {
                row.UIHolder.Children.Remove(glyph.UIHolder);
                CurrentRow.Glyphs.Add(glyph);
                CurrentRow.UIHolder.Children.Add(glyph.UIHolder);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            timer.Start();
        }

        /// <summary>
        /// Adds one glyph for the typed text at the cursor. With Glyph 1, Glyph becomes 2 and the
        /// glyph goes to list index 1 and panel index 2, just after the cursor border.
        /// RefreshCursorControlPosition then moves the border to index 2, after the new glyph.
        /// </summary>
        private void UserControl_TextInput(object sender, TextCompositionEventArgs e)
        {
            if (!IsInEditMode)
                return;
            // Empty text is turned into a space for choosing the glyph, while TextInputing still
            // gets the full text.
            var c = e.Text.Length > 0 ? e.Text[0] : ' ';
            var newGlyph = GlyphFactory.CreateGlyph(c, this);
            newGlyph.TextInputing(e.Text);
            CursorPosition.Glyph += 1;
            rows[CursorPosition.Row].Glyphs.Insert(CursorPosition.Glyph - 1, newGlyph);
            (newGlyph.UIHolder as FrameworkElement).VerticalAlignment = VerticalAlignment.Center;
            (panRows.Children[CursorPosition.Row] as StackPanel).Children.Insert(CursorPosition.Glyph, newGlyph.UIHolder);
            RefreshCursorControlPosition();

            // A glyph with sub-parts sends focus into its first part so typing continues there;
            // this editor's cursor stays just after the new glyph.
            if (newGlyph.HasSubGlyphs)
            {
                Keyboard.Focus(newGlyph.Children.First());
            }
            e.Handled = true;
            OnEquationChanged();
        }


        /// <summary>
        /// insert the glyph in current position
        /// </summary>
        /// <param name="marker"></param>
        public void InsertGlyph(char marker)
        {
            // Works on the editor that last got focus anywhere in the tree, which need not be the
            // one it is called on. Glyph is advanced before the insert, and the list and panel
            // indexes below rely on that, as in typing.
            GetTopEditor().CurrentFocusedPart.CursorPosition.Glyph += 1;
            var newGlyph = GlyphFactory.CreateGlyph(marker, GetTopEditor().CurrentFocusedPart);
            newGlyph.TextInputing(marker.ToString());
            GetTopEditor().CurrentFocusedPart.rows[GetTopEditor().CurrentFocusedPart.CursorPosition.Row].Glyphs.Insert(GetTopEditor().CurrentFocusedPart.CursorPosition.Glyph - 1, newGlyph);
            (newGlyph.UIHolder as FrameworkElement).VerticalAlignment = VerticalAlignment.Center;

            (GetTopEditor().CurrentFocusedPart.panRows.Children[GetTopEditor().CurrentFocusedPart.CursorPosition.Row] as StackPanel).Children.Insert(GetTopEditor().CurrentFocusedPart.CursorPosition.Glyph, newGlyph.UIHolder);
            GetTopEditor().CurrentFocusedPart.RefreshCursorControlPosition();
            if (newGlyph.HasSubGlyphs)
            {

                Keyboard.Focus(newGlyph.Children.First());
            }
            else
            {
                // Focus goes back to the editor the glyph went into, so its cursor shows and
                // typing continues there.
                Keyboard.Focus(GetTopEditor().CurrentFocusedPart);
            }
            OnEquationChanged();
        }
        #endregion

        #region Event handling
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            if (IsInEditMode)
            {
                // Taking focus here triggers OnGotKeyboardFocus, which shows the cursor and
                // records this editor as the focused part.
                this.Focus();
                Keyboard.Focus(this);
                e.Handled = true;
            }
            base.OnMouseDown(e);
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            oldBkg = this.Background;
            if (IsInEditMode)
            {
                CursorControl.Visibility = Visibility.Visible;
                e.Handled = true;
                this.Background = Brushes.LavenderBlush;
            }
            // Recorded even outside edit mode, so InsertGlyph targets the last focused editor
            // either way.
            GetTopEditor().CurrentFocusedPart = this;
            base.OnGotKeyboardFocus(e);
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // Collapsing the cursor also stops the blink, because timer_Tick leaves a collapsed
            // cursor alone.
            CursorControl.Visibility = Visibility.Collapsed;
            e.Handled = true;
            this.Background = oldBkg;
            base.OnLostKeyboardFocus(e);
        }

        /// <summary>
        /// Moves the cursor one step left. At the very start of a child editor it first leaves that
        /// editor: into the previous sibling part at its end, or, from the first part, out to the
        /// holding editor with its cursor stepped back one place. That puts the holding editor's
        /// cursor before the owning glyph when the part was entered with the arrows or by typing,
        /// because both leave it just after the glyph.
        /// </summary>
        private void HandleCursorMovingWithLeftKey()
        {
            int lastRowPosition = CursorPosition.Row;
            int lastGlyphPosition = 0;

            if (CursorPosition.Row == 0 && CursorPosition.Glyph == 0 && GlyphParent != null)
            {
                var myindex = GlyphParent.Children.IndexOf(this) - 1;
                if (myindex >= 0)
                {
                    Keyboard.Focus(GlyphParent.Children[myindex]);
                    GlyphParent.Children[myindex].MoveCursorToEnd();
                }
                else
                {
                    if (GlyphParent.Parent.CursorPosition.Glyph > 0)
                        GlyphParent.Parent.CursorPosition.Glyph -= 1;
                    else if (GlyphParent.Parent.CursorPosition.Row > 0)
                    {
                        GlyphParent.Parent.CursorPosition.Row -= 1;
                        GlyphParent.Parent.CursorPosition.Glyph = GlyphParent.Parent.rows[GlyphParent.Parent.CursorPosition.Row].Glyphs.Count() - 1;
                    }
                    else
                    {
                        GlyphParent.Parent.CursorPosition.Row = 0;
                        GlyphParent.Parent.CursorPosition.Glyph = 0;
                    }
                    GlyphParent.Parent.RefreshCursorControlPosition();
                    Keyboard.Focus(GlyphParent.Parent);
                }
            }

            // Within a row the cursor moves back one glyph; at a row start it goes to the end of
            // the row above. At 0,0 nothing moves here.
            if (this.CursorPosition.Glyph > 0)
            {
                lastGlyphPosition = CursorPosition.Glyph;
                CursorPosition.Glyph -= 1;
            }
            else if (CursorPosition.Glyph == 0 && CursorPosition.Row - 1 >= 0)
            {
                lastRowPosition = CursorPosition.Row;
                lastGlyphPosition = CursorPosition.Glyph;
                CursorPosition.Glyph = rows[CursorPosition.Row - 1].Glyphs.Count();
                CursorPosition.Row -= 1;
            }
            // When a step within the row lands before a glyph with sub-parts, the cursor enters
            // that glyph's last part at its end. This editor's cursor is then set back to the saved
            // position.
            if (CursorPosition.Glyph < lastGlyphPosition && NextGlyph != null && NextGlyph.HasSubGlyphs)
            {
                Keyboard.Focus(NextGlyph.Children.Last());
                NextGlyph.Children.Last().MoveCursorToEnd();
                CursorPosition.Glyph = lastGlyphPosition;
                CursorPosition.Row = lastRowPosition;
            }

            RefreshCursorControlPosition();
        }

        /// <summary>
        /// Moves the cursor one step right. Over a glyph with sub-parts, focus goes to the start of
        /// its first part while this editor's cursor still steps past the glyph. At the end of a
        /// child editor's last row, focus goes to the next sibling part, or back to the holding
        /// editor from the last part.
        /// </summary>
        private void HandleCursorMovingWithRightKey()
        {
            if (NextGlyph != null && NextGlyph.HasSubGlyphs)
            {
                Keyboard.Focus(NextGlyph.Children.First());
                NextGlyph.Children.First().MoveCursorToBegin();
            }
            if (CursorPosition.Row + 1 >= rows.Count() && rows[CursorPosition.Row].Glyphs.Count() == CursorPosition.Glyph && GlyphParent != null)
            {
                var myindex = GlyphParent.Children.IndexOf(this) + 1;
                if (myindex < GlyphParent.Children.Count())
                {
                    Keyboard.Focus(GlyphParent.Children[myindex]);
                }
                else
                {
                    Keyboard.Focus(GlyphParent.Parent);
                }
            }

            // At a row end with a row below, the cursor wraps to the start of that row; at the end
            // of the last row it stays.
            if (rows[CursorPosition.Row].Glyphs.Count() > CursorPosition.Glyph)
            {
                CursorPosition.Glyph += 1;
            }
            else if (rows[CursorPosition.Row].Glyphs.Count() == CursorPosition.Glyph && rows.Count() > CursorPosition.Row + 1)
            {
                CursorPosition.Glyph = 0;
                CursorPosition.Row += 1;
            }
            RefreshCursorControlPosition();
        }

        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (!IsInEditMode)
                return;
            if (e.Key == Key.Return)
            {
                AddRow();
                OnEquationChanged();
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                // Up and Down are marked handled without moving the cursor.
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                HandleCursorMovingWithLeftKey();
                e.Handled = true;
            }
            else if (e.Key == Key.Right)
            {
                HandleCursorMovingWithRightKey();
                e.Handled = true;
            }
            else if (e.Key == Key.Back)
            {
                // Backspace removes the glyph left of the cursor, and a glyph with sub-parts goes
                // whole. At a row start it joins the row into the one above: rows ab and cd with
                // the cursor at 1,0 become abcd with the cursor at 0,2, between b and c.
                if (PreviousGlyph != null)
                {
                    CurrentRow.UIHolder.Children.Remove(PreviousGlyph.UIHolder);
                    CurrentRow.Glyphs.Remove(PreviousGlyph);
                    CursorPosition.Glyph -= 1;
                }
                else if (CursorPosition.Row > 0)
                {
                    var joinedRow = CurrentRow;
                    RemoveCurrentRow();
                    MoveCursorToEndOfCurrentRow();
                    JoinRow(joinedRow);
                }
                OnEquationChanged();
                e.Handled = true;
            }
            else if (e.Key == Key.Delete)
            {
                // Delete removes the glyph right of the cursor, and the cursor stays put. At a row
                // end the next row is taken and joined on, leaving the cursor at the join.
                if (NextGlyph != null)
                {
                    CurrentRow.UIHolder.Children.Remove(NextGlyph.UIHolder);
                    CurrentRow.Glyphs.Remove(NextGlyph);
                }
                else if (CursorPosition.Row + 1 < rows.Count)
                {
                    // Stepping down first lets RemoveCurrentRow drop the next row and bring the
                    // cursor back to the end of this one.
                    CursorPosition.Row += 1;
                    var joinedRow = CurrentRow;
                    RemoveCurrentRow();
                    JoinRow(joinedRow);
                }
                OnEquationChanged();
                e.Handled = true;
            }
            else if (e.Key == Key.End)
            {
                MoveCursorToEndOfCurrentRow();
                e.Handled = true;
            }
            else if (e.Key == Key.Home)
            {
                MoveCursorToBeginOfCurrentRow();
                e.Handled = true;
            }
        }
        #endregion

        #region Serializing Methods

        /// <summary>
        /// Calls RemoveCurrentRow once per row, whatever row the cursor is on. The last call finds
        /// no rows and adds a fresh empty one, so the editor ends with a single empty row and the
        /// cursor at 0,0.
        /// </summary>
        public void Clear()
        {
            var n = rows.Count();
            for (int i = 0; i < n; i++)
                RemoveCurrentRow();
        }

        /// <summary>
        /// Writes an eqed element holding one row element per row, each with its glyphs' XML from
        /// GlyphFactory in order; an empty editor gives one empty row.
        /// </summary>
        public XElement Serialize()
        {
            XElement eqEdElement = new XElement("eqed");

            foreach (var row in rows)
            {
                var rowElement = new XElement("row");
                foreach (var gl in row.Glyphs)
                {
                    rowElement.Add(GlyphFactory.SerializeGlyph(gl));
                }
                eqEdElement.Add(rowElement);
            }
            return eqEdElement;
        }

        /// <summary>
        /// Rebuilds the rows from an eqed element in the shape Serialize writes. Clear leaves one
        /// empty row for the first row element, and each later one gets AddRow. Glyphs are appended
        /// at the cursor as typing does, so the cursor ends at the end of the last row. Root
        /// children other than row are skipped, and EquationChanged is not raised.
        /// </summary>
        public void Deserialize(XElement eqEdElement)
        {
            Clear();
            var nrow = 0;
            foreach (var rowElement in eqEdElement.Elements("row"))
            {
                if (nrow != 0)
                    AddRow();
                foreach (var glyphElement in rowElement.Elements())
                {
                    // Each child element of a row is passed to GlyphFactory, with this editor as
                    // the glyph's holder.
                    Glyph newGlyph = GlyphFactory.DeserializeGlyph(glyphElement, this);
                    CursorPosition.Glyph += 1;
                    rows[CursorPosition.Row].Glyphs.Insert(CursorPosition.Glyph - 1, newGlyph);
                    (newGlyph.UIHolder as FrameworkElement).VerticalAlignment = VerticalAlignment.Center;
                    (panRows.Children[CursorPosition.Row] as StackPanel).Children.Insert(CursorPosition.Glyph, newGlyph.UIHolder);
                    RefreshCursorControlPosition();

                }
                nrow++;
            }
        }
        #endregion

    }
}
