using System;

namespace NorriLia.WPF.ColorPicker
{
	/// <summary>
	/// Represents the possible window return values for a dialog box.
	/// </summary>
	/// <remarks>Duplicates WinForms functionality.</remarks>
	[Flags]
	public enum DialogResult
	{
		/// <summary>
		/// The values are distinct bits, so Ok and Cancel can be tested with flag checks.
		/// </summary>
		Ok = 0x01, // bitflag
		Cancel = 0x02 // bitflag
	}
}
