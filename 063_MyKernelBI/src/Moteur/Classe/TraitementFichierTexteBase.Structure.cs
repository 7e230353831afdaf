using System;
using System.Collections.Generic;
using System.Linq;
using GalroVik.FW.Classe;
using GalroVik.FW.Struct;
using MyKernel.BI.BI.Classe;

namespace MyKernel.BI.Moteur.Classe
{
    public abstract partial class TraitementFichierTexteBase
    {
        /// <summary>
        /// La structure du fichier lu.
        /// </summary>
        protected StructureFichierBase Structure => _Structure;
    }

    /// <summary>
    /// Parcours des tables lues et des flux des fichiers (appelés par les lecteurs de fichiers).
    /// </summary>
    internal static class LectureFichierHelper
    {
        /// <summary>
        /// Les valeurs de chaque ligne de la table ; une ligne en erreur donne null, qui termine la lecture.
        /// </summary>
        internal static IEnumerable<IReadOnlyList<string>?> GetLigneValeurDonnee(this IDonneesTable donnee) => donnee.Select(ligne => ligne.IsOperationReussie ? ligne.Retour : null);

        /// <summary>
        /// L'élément courant de l'énumérateur puis les suivants, chacun libéré quand l'appelant passe au suivant (ou
        /// s'arrête), et l'énumérateur libéré à la fin.
        /// </summary>
        internal static IEnumerable<T> ToEnumerableEnGerantDisposePrudemment<T>(this IEnumerator<T> enumerateur) where T : IDisposable
        {
            try
            {
                do
                {
                    T courant = enumerateur.Current;
                    try
                    {
                        yield return courant;
                    }
                    finally
                    {
                        courant?.Dispose();
                    }
                }
                while (enumerateur.MoveNext());
            }
            finally
            {
                enumerateur.Dispose();
            }
        }
    }
}
