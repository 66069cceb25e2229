/*
 * Holds a row index and a glyph index as two plain settable integers, with no range checks.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Rennorel.WPF.Math
{
    public class CursorPosition
    {
        public int Row
        {
            get;
            set;
        }

        public int Glyph
        {
            get;
            set;
        }
    }
}
