/*
 * A user control that holds a grid position as plain Column and Row integers and exposes them
 * through ICalendarBlockControl.
 */
using System.Windows;
using System.Windows.Controls;

namespace NorriLia.WPF.UI
{
	/// <summary>
	/// Interaction logic for FreeHourBlock.xaml
	/// </summary>
	public partial class FreeHourBlock : UserControl, ICalendarBlockControl
	{
		/// <summary>
		/// Setting these only stores the value; nothing here places the control in a grid or raises
		/// change notifications.
		/// </summary>
		private int column;
		private int row;

		public FreeHourBlock()
		{
			this.InitializeComponent();
		}

		public int Column
		{
			get
			{
				return this.column;
			}
			
			set
			{
				this.column = value;
			}
		}

		public int Row
		{
			get
			{
				return this.row;
			}

			set
			{
				this.row = value;
			}
		}
	}
}
