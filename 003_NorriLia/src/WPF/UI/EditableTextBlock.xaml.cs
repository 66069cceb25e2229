/*
 * User control that switches between a display element, tb, and the editing box txt as
 * IsInEditMode changes, and leaves edit mode when txt loses focus. While the user edits, typing,
 * paste and four specific keys each raise TextChanging with a text string, so subscribers can
 * follow edits as they happen. Text and TextDecorations are only stored here, and the
 * TextDecorations change callback does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NorriLia.WPF.UI
{
	public partial class EditableTextBlock : UserControl
	{
		/// <summary>
		/// IsInEditModeProperty dependency property
		/// </summary>
		public static readonly DependencyProperty
			IsInEditModeProperty = DependencyProperty.Register("IsInEditMode",
			typeof(bool),
			typeof(EditableTextBlock),
			new PropertyMetadata(false,
				new PropertyChangedCallback(OnIsInEditModeChanged)));

		/// <summary>
		/// TextProperty dependency property
		/// </summary>
		public static readonly DependencyProperty TextProperty =
			DependencyProperty.Register("Text", typeof(string),
			typeof(EditableTextBlock), new PropertyMetadata(string.Empty));


		/// <summary>
		/// TextDecorationsProperty dependency property
		/// </summary>
		public static readonly DependencyProperty TextDecorationsProperty =
			DependencyProperty.Register("TextDecorations",
			typeof(TextDecorationCollection),
			typeof(EditableTextBlock),
			new PropertyMetadata(null,
				new PropertyChangedCallback(OnTextDecorationsChanged)));

		public EditableTextBlock()
		{
			InitializeComponent();
			// Passing true registers these handlers for events already marked handled, so they
			// still run after txt has processed the input itself.
			txt.AddHandler(TextInputEvent,
				new TextCompositionEventHandler(txt_TextInput), true);
			txt.AddHandler(KeyDownEvent, new KeyEventHandler(txt_KeyDown), true);
			DataObject.AddPastingHandler(txt, OnPaste);
		}

		/// <summary>
		/// Reports the current text with the pasted text added at the end, whatever the caret
		/// position or selection. A paste with no text data raises nothing.
		/// </summary>
		private void OnPaste(object sender, DataObjectPastingEventArgs e)
		{
			var isText = e.SourceDataObject.GetDataPresent(DataFormats.Text, true);
			if (!isText) return;
			var text = e.SourceDataObject.GetData(DataFormats.Text) as string;
			OnTextChanging(txt.Text+text);
		}

		/// <summary>
		/// Gets or sets IsInEditMode property.
		/// </summary>
		public bool IsInEditMode
		{
			get { return (bool)GetValue(IsInEditModeProperty); }
			set { SetValue(IsInEditModeProperty, value); }
		}

		/// <summary>
		/// Handles changes to the IsInEditMode property.
		/// </summary>
		private static void OnIsInEditModeChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			var target = d as EditableTextBlock;
			var isInEditMode = (bool)e.NewValue;
			// Entering edit mode selects all the text and gives txt keyboard focus, so the first
			// keystroke replaces the old value.
			if (isInEditMode)
			{
				target.tb.Visibility = Visibility.Collapsed;
				target.txt.Visibility = Visibility.Visible;
				target.txt.Focus();
				target.txt.SelectAll();
				System.Windows.Input.Keyboard.Focus(target.txt);
			}
			else
			{
				target.tb.Visibility = Visibility.Visible;
				target.txt.Visibility = Visibility.Collapsed;
			}
		}

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}


		/// <summary>
		/// Gets or sets TextDecorations property.
		/// </summary>
		public TextDecorationCollection TextDecorations
		{
			get { return (TextDecorationCollection)GetValue(TextDecorationsProperty); }
			set { SetValue(TextDecorationsProperty, value); }
		}

		/// <summary>
		/// Handles changes to the TextDecorations property.
		/// </summary>
		private static void OnTextDecorationsChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
		}

		private void txt_LostFocus(object sender, RoutedEventArgs e)
		{
			IsInEditMode = false;
		}

		public event TextChanging TextChanging;

		/// <summary>
		/// Raises nothing when no handler is attached.
		/// </summary>
		private void OnTextChanging(string text)
		{
			if (TextChanging != null)
			{
				TextChanging(text);
			}
		}

		private void txt_TextInput(object sender, TextCompositionEventArgs e)
		{
			OnTextChanging(txt.Text);
		}

		private void txt_KeyDown(object sender, KeyEventArgs e)
		{
			// These four keys also raise the event, carrying txt.Text as it stands when this
			// handler runs.
			if (e.Key == Key.Back || e.Key == Key.Delete || e.Key == Key.Return ||
				e.Key == Key.Space)
			{
				OnTextChanging(txt.Text);
			}
		}
	}
}
