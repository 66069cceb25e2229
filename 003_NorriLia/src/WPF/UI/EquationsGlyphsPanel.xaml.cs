/*
 * Button handlers that insert one character into every Equation among the selected board's
 * selected tools. The character comes from the clicked button's Content or Tag string.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorriLia.Tools;

namespace NorriLia.WPF.UI
{
	public partial class EquationsGlyphsPanel : UserControl
	{
		public EquationsGlyphsPanel()
		{
			InitializeComponent();
		}

		private void btnSymbolInsertFromContent_Click(object sender, RoutedEventArgs e)
		{
            // Only the first character is used. An empty string throws, and non-string Content
            // gives null and throws.
            char symbol = ((sender as Button).Content as string)[0];
            MainWindow.ViewModel.SelectedBoard.SelectedTools.OfType<Equation>().ToList().ForEach(i => i.InsertGlyph(symbol));
		}

		private void btnSymbolInsertFromTag_Click(object sender, RoutedEventArgs e)
		{
            char symbol = ((sender as Button).Tag as string)[0];
            MainWindow.ViewModel.SelectedBoard.SelectedTools.OfType<Equation>().ToList().ForEach(i => i.InsertGlyph(symbol));
		}
	}
}
