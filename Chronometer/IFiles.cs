namespace Chronometer
{
    /// <summary>
    /// Files are addressed by bare name; the platform implementation chooses the storage location.
    /// </summary>
    public interface IFiles
    {
        /// <summary>
        /// Write text into a file with the given name.
        /// </summary>
        /// <param name="text">Text to write.</param>
        /// <param name="filename">File name to write.</param>
        void SaveText (string filename, string text);

        /// <summary>
        /// Load a file based on the given filename.
        /// </summary>
        /// <param name="filename">File name to load</param>
        /// <returns>The text of the loaded file.</returns> 
        string LoadText (string filename);

        /// <summary>
        /// Delete a file based on the given filename.
        /// </summary>
        /// <param name="filename">File name to delete</param>
        void DeleteFile(string filename);
    }
}
