using System;
using System.Collections.Generic;
using System.Linq;
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.Execution.Formule
{
    /// <summary>
    /// Conversion des dates en nombre de jours OLE Automation et inversement.
    /// </summary>
    internal static class OADateConverter
    {
        internal static double GetDouble(DateTime date) => date.ToOADate();

        internal static DateTime GetDateFromDouble(double valeur) => DateTime.FromOADate(valeur);
    }

    /// <summary>
    /// Outils de parcours des formules.
    /// </summary>
    internal static class FormuleEnumerableHelper
    {
        /// <summary>
        /// Ajoute la formule en fin de parcours si elle est renseignée et n'y figure pas déjà.
        /// </summary>
        internal static IEnumerable<FormuleBase> AppendUnique(this IEnumerable<FormuleBase> formules, FormuleBase formule)
        {
            var liste = formules.ToList();
            if (formule != null && !liste.Contains(formule))
            {
                liste.Add(formule);
            }

            return liste;
        }

        /// <summary>
        /// Vrai si la formule n'est pas du type exclu (aucune exclusion quand il est nul).
        /// </summary>
        internal static bool IsFlag(this EnumFormule formule, EnumFormule? formuleExclue) => formule != formuleExclue;
    }
}

