using System.IO.Compression;
using System.Text;

namespace MyPersistance.FW.Persistance.Helper
{
    /// <summary> Compression GZip d'un flux en texte base 64, et retour </summary>
    public static partial class CompressionHelper
    {
        /// <summary> Compresse tout le contenu du flux (depuis son début) </summary>
        public static string Compresser(Stream stream)
        {
            stream.Flush();
            stream.Position = 0;
            using (var compresse = new MemoryStream())
            {
                using (var gzip = new GZipStream(compresse, CompressionLevel.Optimal, true))
                {
                    stream.CopyTo(gzip);
                }
                return Convert.ToBase64String(compresse.ToArray());
            }
        }

        /// <summary> Flux décompressé, placé au début ; FormatException si le texte n'est pas en base 64 </summary>
        public static Stream DecompresserToStream(string texte)
        {
            var resultat = new MemoryStream();
            using (var gzip = new GZipStream(new MemoryStream(Convert.FromBase64String(texte)), CompressionMode.Decompress))
            {
                gzip.CopyTo(resultat);
            }
            resultat.Position = 0;
            return resultat;
        }

        public static string DecompresserToString(string texte)
        {
            using (var reader = new StreamReader(DecompresserToStream(texte), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
