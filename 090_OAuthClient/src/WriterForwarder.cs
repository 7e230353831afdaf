namespace OAuthClient
{
    /// <summary>
    /// This class can be used to wrap a Writer and ensure that close is never called on it.
    /// This is needed because some of the classes have been refactored to use a Writer and
    /// write content, but we don't want these classes to close the Writer, because it's shared
    /// resource
    /// </summary>
    internal class WriterForwarder : ITextWriter
    {
        /// <summary>
        /// The wrapped writer; every call except close goes straight to it.
        /// </summary>
        private ITextWriter writer;
        internal static int[] cache;

        public WriterForwarder(ITextWriter writer)
        {
            this.writer = writer;
        }
        public void WriteCharBuffer(char[] chrArray)
        {
            writer.WriteCharBuffer(chrArray);
        }

        public void WriteCharRange(char[] cbuf, int off, int len)
        {
            writer.WriteCharRange(cbuf, off, len);
        }
        public void FlushText()
        {
            writer.FlushText();
        }
        /// <summary>
        /// Close is ignored, so code that closes this wrapper leaves the shared writer open.
        /// Flushing still reaches the shared writer.
        /// </summary>
        public void CloseText()
        {
            // Do nothing, this will make sure the underlying writer doesn't get closed
        }
    }
}
