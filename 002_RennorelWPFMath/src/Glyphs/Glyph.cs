/*
 * Defines the base of the equation glyphs: a visual element the containing row shows, a list of
 * nested child equation editors, and a selection flag with hooks. Serialization recurses through
 * the child editors. Loading pairs stored eqed elements with the existing children by position. A
 * subclass must therefore create all its children in its constructor, before Deserialize runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml.Linq;

namespace Rennorel.WPF.Math.Glyphs
{
    internal abstract class Glyph
    {
        internal const double MiniFontSize = 10;
        internal const double MediumFontSize = 15;

        internal Glyph(EquationEditor parent)
        {
            // A one-space TextBlock placeholder. Structural subclasses replace it with their own
            // layout, and TextGlyph replaces it with an empty TextBlock.
            this.UIHolder = new TextBlock();
            (this.UIHolder as TextBlock).Text = ' '.ToString();
            this.Children = new List<EquationEditor>();
            this.Parent = parent;
        }

        protected internal EquationEditor Parent
        {
            get;
            protected set;
        }

        protected internal UIElement UIHolder
        {
            get;
            protected set;
        }

        public List<EquationEditor> Children
        {
            get;
            private set;
        }

        public bool HasSubGlyphs
        {
            get
            {
                // False for the text glyphs, which add no children, and true for the structural
                // ones.
                return Children.Count() > 0;
            }
        }

        private bool isSelected;
        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            // The hooks run on every assignment, even when the value does not change.
            set
            {
                this.isSelected = value;
                if (this.isSelected)
                {
                    OnSelected();
                }
                else
                {
                    OnDeselected();
                }
            }
        }

        protected virtual void OnSelected()
        {
        }

        protected virtual void OnDeselected()
        {
        }

        public abstract bool IsOperator
        {
            get;
        }

        public abstract void TextInputing(string args);

        internal virtual void Serialize(XElement parent)
        {
            SerializeChildren(parent);
        }

        internal virtual void Deserialize(XElement data)
        {
            DeserializeChildren(data);
        }

        internal void SerializeChildren(XElement parent)
        {
            // Children are written in list order, which DeserializeChildren depends on.
            foreach (var child in Children)
            {
                parent.Add(new XElement(child.Serialize()));
            }
        }

        internal void DeserializeChildren(XElement parent)
        {
            // Stored element i goes to Children[i]. Extra elements are skipped, and children
            // without a stored element keep their current content. For example, three eqed
            // elements loaded into a two-child glyph fill only the first two.
            int index = 0;
            foreach (var child in parent.Elements("eqed"))
            {
                if (Children.Count() > index)
                {
                    Children[index].Deserialize(child);
                }
                index++;
            }
        }
    }
}
