using System;
using System.IO;
using System.Windows;

namespace NorriLia.Drawing.IO
{
    /// <summary>
    /// Base for board file formats; each subclass saves and loads boards in its own way.
    /// </summary>
    abstract class LoadSaveWorker
    {
        #region Read and write methods

        /// <summary>
        /// Saves a board.
        /// </summary>
        ///
        /// <param name="filename">The path and filename to the file.</param>
        /// <param name="board">The board to save.</param>
        /// <param name="settings">Settings that influence the
        /// saving process.</param>
        public abstract void SaveBoard(string filename, Board board,
            SaveLoadSettings settings);

        /// <summary>
        /// Loads a board.
        /// </summary>
        ///
        /// <param name="filename">The path and filename to the file.</param>
        /// <param name="settings">Settings that influence the
        /// loading process.</param>
        public abstract void LoadBoard(string filename,
            SaveLoadSettings settings, EventHandler closingEventHandler);

        #endregion Read and write methods

        #region Utility methods

        /// <summary>
        /// Copies a file from the source directory into the temporary directory
        /// for the specified session.
        /// </summary>
        ///
        /// <param name="sourceFilename">The filename and path to the source
        /// file.</param>
        /// <param name="sessionName">The name of teh session that will load
        /// the file.</param>
        /// <returns>The path of the file in the temporary directory.</returns>
        public static string CopyFileToSessionTemp(string sourceFilename,
            string sessionName)
        {
            // Twelve hex characters of a new GUID prefix the copy, so loading the same filename
            // twice in one session gives two distinct files.
            string guid = Guid.NewGuid().ToString().Replace("-", "").Substring(0, 12);
            string destFilename = guid + "_" + Path.GetFileName(sourceFilename);
            // The copy goes into the temporary folder for the named session, so each session keeps
            // its own loaded files.
            string dest = Path.Combine(NorriLia.App.SkypeConnector
                .GetSessionTempDirectory(sessionName), destFilename);
            // File.Copy without overwrite throws if the destination exists or the source is
            // missing; the exception reaches the caller.
            File.Copy(sourceFilename, dest);
            return dest;
        }

        #endregion Utility methods
    }
}
