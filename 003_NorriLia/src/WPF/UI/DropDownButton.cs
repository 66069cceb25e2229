/*
 * Toggle button that opens an attached Popup below itself when clicked. Its checked state is bound
 * to the popup's IsOpen, so the button shows as pressed exactly while the popup is open.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace NorriLia.WPF.UI
{
	public class DropDownButton : ToggleButton
	{
		public DropDownButton()
		{
            var binding = new System.Windows.Data.Binding("DropDown.IsOpen");
            binding.Source = this;
            SetBinding(IsCheckedProperty, binding);
		}

		/// <summary>
		/// DropDownProperty dependency property
		/// </summary>
		public static readonly DependencyProperty DropDownProperty =
			DependencyProperty.Register("DropDown", typeof(Popup), typeof(DropDownButton),
				new UIPropertyMetadata(null));

		/// <summary>
		/// Gets or sets DropDown property.
		/// </summary>
		public Popup DropDown
		{
			get { return (Popup)GetValue(DropDownProperty); }
			set { SetValue(DropDownProperty, value); }
		}

		/// <summary>
		/// Base OnClick is not called, so a click never flips IsChecked directly. The checked state
		/// changes only through the popup binding.
		/// </summary>
		protected override void OnClick()
		{
			if (DropDown != null)
			{
				DropDown.PlacementTarget = this;
				DropDown.Placement = PlacementMode.Bottom;
				DropDown.IsOpen = true;
			}
		}
	}
}
