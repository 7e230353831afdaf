/*
 * Formats fields for formulas by wrapping the identifier, or the identifier and name, in brackets
 * through StringHelper.AjouterCrochet. A null field gives an empty string instead of throwing.
 */
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;

namespace MyKernel.BI.Helper
{
    public static class InterpreteurChampHelper
    {
        /// <summary>
        /// Obtenir le champ formulé : [identifiant]
        /// </summary>
        public static string InterpreterChamp(this IChampBase champ)
        {
            if (champ == null)
                return string.Empty;
            return StringHelper.AjouterCrochet(champ.Identifiant);
        }

        /// <summary>
        /// Obtenir le champ formulé : [identifiant Nom]
        /// </summary>
        internal static string GetIdentifiantNomme(this Champ champ)
        {
            if (champ == null)
                return string.Empty;
            // The identifier and the name share one pair of brackets and are separated by a space.
            return StringHelper.AjouterCrochet(champ.Identifiant + " " + champ.Nom);
        }


    }
}
