using System;
using GalroVik.FW.BinarySerialisable.Helper;
using GalroVik.FW.BinarySerialisable.Interface;

namespace GalroVik.FW.BinarySerialisable
{
    /// <summary>
    /// Forme d'appel en extension de <see cref="BinaryConvertisseur"/> (tableau.Serialiser(), chaine.Deserialiser(...)),
    /// called from 031 (RetourTableauTableur).
    /// </summary>
    public static class BinaryConvertisseurExtension
    {
        public static string Serialiser<T>(this T objet) where T : IBinarySerialisable => BinaryConvertisseur.Convertir(objet);

        public static T Deserialiser<T>(this string valeur, Func<MyBinaryReader, T> constructeur) where T : IBinarySerialisable
            => BinaryConvertisseur.ConvertirBack(valeur, constructeur);
    }
}
