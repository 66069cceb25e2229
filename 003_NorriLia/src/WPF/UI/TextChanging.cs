/*
 * Callback signature that receives the text when it is changing.
 */
namespace NorriLia.WPF.UI
{
	public delegate void TextChanging (string text);
}
