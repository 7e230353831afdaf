namespace DataAccess {
    /// <summary>
    /// Define the memory based zip entry.
    /// </summary>
    internal sealed class ByteContent : ContentPart {
        protected internal byte[] data;

        public ByteContent() : this("", "", "") {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="ByteContent"/> class. 
        /// </summary>
        /// <param name="name">the entry name</param>
        /// <param name="directory">the file directory</param>
        /// <param name="contentType">the file content type</param>
        public ByteContent(string name, string directory, string contentType) : base(name, directory, contentType) {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="ByteContent"/> class. 
        /// </summary>
        /// <param name="value">the content data</param>
        /// <param name="directory">the file directory</param>
        /// <param name="contentType">the file content type</param>
        public ByteContent(byte[] value, string directory, string contentType) : base(directory, directory, contentType) {
            data = value;
        }

        /// <summary>
        /// Get the data content string.
        /// </summary>
        public string GetTextContent() {
            return GetName();
        }

        /// <summary>
        /// Get the data content bytes.
        /// </summary>
        public byte[] GetData() {
            return data;
        }

        /// <summary>
        /// Clone itself.
        /// </summary>
        public override object Clone() {
            return MemberwiseClone();
        }
    }
}
