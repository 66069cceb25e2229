/*
 * Callback signatures for inserting and removing a BlockedHour, each receiving that hour.
 */
using NorriLia.Poco;

namespace NorriLia.WPF.UI
{
	public delegate void InsertingBlockedHour (BlockedHour blockedHour);
	public delegate void RemovingBlockedHour (BlockedHour blockedHour);
}
