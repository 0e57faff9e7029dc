namespace C1.C1Zip
{
    using System;

    /// <summary>
    /// Represents the method that will handle the <see cref="C1ZipFile.Progress"/> event of a <see cref="C1ZipFile"/>.
    /// </summary>
    public delegate void ZipProgressEventHandler(object sender, ZipProgressEventArgs e);

    /// <summary>
    /// Provides data for the <see cref="C1ZipFile.Progress"/> event.
    /// </summary>
    public class ZipProgressEventArgs : EventArgs
    {
        /// <summary>
        /// C1ZipFile updates this while copying, and Position exposes it.
        /// </summary>
        internal int BytesProcessed;
        /// <summary>
        /// Name of the file being compressed or extracted.
        /// </summary>
        public readonly string FileName;
        /// <summary>
        /// Total bytes to be processed.
        /// </summary>
        public readonly int FileLength;
        /// <summary>
        /// Set this property to true to cancel the current operation.
        /// </summary>
        public bool Cancel;

        /// <summary>
        /// Initializes an instance of <see cref="ZipProgressEventArgs"/>.
        /// </summary>
        /// <param name="fileName">
        /// Name of the file being compressed or extracted.
        /// </param>
        /// <param name="fileLength">
        /// Total bytes to be processed.
        /// </param>
        internal ZipProgressEventArgs(string fileName, int fileLength)
        {
            FileName = fileName;
            // Comes from a uint byte count cast to int.
            FileLength = fileLength;
            // Cancel is read after each handler call. Setting it stops the copy, and C1ZipFile
            // then deletes a partly extracted file or discards the entry being added.
            Cancel = false;
            BytesProcessed = 0;
        }

        /// <summary>
        /// Gets the current progress state.
        /// </summary>
        public int Position { get { return BytesProcessed; } }
    }
}
