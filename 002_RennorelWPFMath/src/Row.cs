/*
 * Pairs a horizontal StackPanel with a list of glyphs for one line of the equation. Row itself
 * never keeps the two in step, so code that adds glyphs must also place each glyph's UIHolder in
 * the panel.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Rennorel.WPF.Math.Glyphs;

namespace Rennorel.WPF.Math
{
    internal class Row
    {
        public Row()
        {
            this.UIHolder = new StackPanel();
            this.UIHolder.Orientation = Orientation.Horizontal;
            // MinHeight 21 keeps an empty row from collapsing to zero height.
            this.UIHolder.MinHeight = 21;
            this.UIHolder.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            
            this.Glyphs = new List<Glyph>();
        }

        internal StackPanel UIHolder
        {
            get;
            private set;
        }

        public List<Glyph> Glyphs
        {
            get;
            private set;
        }
    }
}
