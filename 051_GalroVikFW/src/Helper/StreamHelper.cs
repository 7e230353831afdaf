using System;
using System.IO;

namespace GalroVik.FW.Helper
{
    /// <summary>
    /// Classe statique de gestion des streams
    /// </summary>
    public static class StreamHelper
    {
        /// <summary>Copy a stream in another</summary>
        /// <param name="input">Input stream</param>
        /// <param name="output">Output stream</param>
        public static void CopyStream(Stream input, Stream output)
        {
            try
            {
                if (input.CanSeek)
                {
                    // Rewinding makes the copy start at the beginning even if the input was
                    // already read to its end; a non-seekable input is copied from its current
                    // position.
                    input.Seek(0, SeekOrigin.Begin); // Reset issue : https://stackoverflow.com/questions/43243575/emptystreamexception-reading-inputstream-after-decoding
                }
                input.CopyTo(output);
            }
            catch (Exception ex)
            {
                // The exception is written to the console, then rethrown with its original stack
                // trace kept by the bare throw.
                Console.WriteLine(ex);
                throw;
            }  
        }
    }
}
