#region Framework

using System.Data;
using System.IO.Compression;
using System.Text;

#endregion

namespace GalroVik.FW.Helper
{
    /// <summary>
    /// Helper qui s'occupe de convertir les blob
    /// </summary>
    public static class BlobHelper
	{
        /// <summary>
        /// Permet de convertir un BLOB de données en string
        /// </summary>
        /// <param name="blob"></param>
        /// <returns></returns>
        public static string ConvertToString(byte[] blob)
        {
            // Encoding.Default depends on the runtime. It is UTF-8 on .NET Core and the system
            // ANSI code page on .NET Framework, so the same bytes can decode differently.
            return Encoding.Default.GetString(blob);
        }
    }
}
