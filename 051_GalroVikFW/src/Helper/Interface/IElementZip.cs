using System.IO;

namespace GalroVik.FW.Helper.Interface
{
    /// <summary>
    /// One entry of a zip archive opened by ZipHelper.
    /// </summary>
    public interface IElementZip
    {
        string FileName { get; }

        void Extract(Stream stream);

        /// <summary>
        /// The entry's content, uncompressed, in a stream positioned at its start.
        /// </summary>
        Stream ToStream();
    }
}
