/*
 * A Freezable that picks up the surrounding DataContext through an empty binding. While
 * IsSynchronizedWithCurrentItem is true, coercion replaces a collection by its default view's
 * current item, so bindings can reach an item outside the visual tree.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace NorriLia.WPF.Helpers
{
    public class DataContextSpy
        : Freezable
    {
        public static readonly DependencyProperty DataContextProperty =
             FrameworkElement.DataContextProperty.AddOwner(
             typeof(DataContextSpy), new PropertyMetadata(null,
             null, OnCoerceDataContext));

        private bool isSynchronizedWithCurrentItem;
        public DataContextSpy()
        {
            // A Binding with no path binds to the data context itself.
            BindingOperations.SetBinding(this, DataContextProperty, new Binding());
            this.IsSynchronizedWithCurrentItem = true;
        }

        /// <summary>
        /// A plain field rather than a dependency property, so changing it does not coerce the
        /// current value again; it affects only later coercions.
        /// </summary>
        public bool IsSynchronizedWithCurrentItem
        {
            get { return this.isSynchronizedWithCurrentItem; }
            set { this.isSynchronizedWithCurrentItem = value; }
        }

        public Object DataContext
        {
            get
            {
                return GetValue(DataContextProperty);
            }
            set
            {
                SetValue(DataContextProperty, value);
            }
        }

        private static object OnCoerceDataContext(DependencyObject depObj, object value)
        {
            DataContextSpy spy = depObj as DataContextSpy;
            if (spy == null)
                return value;

            if (spy.IsSynchronizedWithCurrentItem)
            {
                // GetDefaultView gives null for values that are not collections, so those pass
                // through unchanged.
                var collView = System.Windows.Data.CollectionViewSource.GetDefaultView(value);
                if (collView != null)
                    return collView.CurrentItem;
            }

            return value;
        }

        /// <summary>
        /// Freezable needs this to create copies; each new instance sets up its own binding and
        /// starts with the flag on.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new DataContextSpy();
        }
    }
}
