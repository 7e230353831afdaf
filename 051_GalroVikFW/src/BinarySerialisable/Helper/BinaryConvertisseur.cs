/*
 * Turns an IBinarySerialisable into a compressed string and back. The object writes itself through
 * MyBinaryWriter into a memory stream, and that stream is compressed. The reverse decompresses the
 * string to a stream and passes a MyBinaryReader to a constructor supplied by the caller.
 */
using GalroVik.FW.BinarySerialisable.Interface;
using MyPersistance.FW.Persistance.Helper;
using System;
using System.IO;

namespace GalroVik.FW.BinarySerialisable.Helper
{
    public static class BinaryConvertisseur
    {
        /// <summary>
        /// Fonction pour convertir proprement un object binarisable en chaîne compressée.
        /// </summary>
        /// <param name="tableau">Object a convertir. Si nullable mettre .Value après la valeur.</param>
        public static string Convertir<T>(T tableau) where T : IBinarySerialisable
        {
            using (MemoryStream memoire = new MemoryStream())
            {
                using (MyBinaryWriter writer = new MyBinaryWriter(memoire))
                {
                    tableau.ToBinaire(writer);
                    return CompressionHelper.Compresser(memoire);
                }
            }
        }

        public static T ConvertirBack<T>(string valeur, Func<MyBinaryReader, T> constructeur) where T : IBinarySerialisable
        {
            using (Stream memoire = CompressionHelper.DecompresserToStream(valeur))
            {
                using (MyBinaryReader reader = new MyBinaryReader(memoire))
                {
                    // The constructor must read fields in the same order the object's ToBinaire
                    // wrote them, because the stream holds only values and type tags, not field
                    // names.
                    return constructeur(reader);
                }
            }
        }
    }
}
