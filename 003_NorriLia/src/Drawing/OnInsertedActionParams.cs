namespace NorriLia.Drawing
{
    /// <summary>
    /// Filled in by a tool's OnInsertedAction and read by the board right after inserting it.
    /// </summary>
    public class OnInsertedActionParams
    {
        /// <summary>
        /// The tool asks to be selected once inserted.
        /// </summary>
        public bool SelectControl { get; set; }
    }
}
