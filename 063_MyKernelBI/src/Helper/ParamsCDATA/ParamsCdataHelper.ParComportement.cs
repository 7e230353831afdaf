#region Using(s)
using System;
using System.Collections.Generic;
using System.Linq;
using GalroVik.FW.Authentification;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Interface;
#endregion

namespace MyKernel.BI.Helper.ParamsCDATA
{
    /// <summary>
    ///     <para>Classe statique permettant de gérer les paramètres CDATA</para>
    /// </summary>
    public static partial class ParamsCdataHelper
    {
        #region Méthode(s)
        #region Fonction(s)
        /// <summary>
        ///     Itérateur récupérant les paramètres CDATA
        /// </summary>
        /// <param name="comportement">Le comportement de la requête</param>
        /// <param name="passPhrasePartielle">Le texte que doit contenir la valeur du paramètre</param>
        /// <returns>
        ///     <para>Paramètres CDATA</para>
        /// </returns>
        public static IEnumerable<ParamCDATA> IterationParamsCdata(EnumAuthentification? comportement = null, string? passPhrasePartielle = null)
        {
            // Without a behaviour every parameter is kept; with one, only parameters listing that
            // behaviour among their behaviours are kept.
            IEnumerable<ParamCDATA> ParameterCdata = comportement.HasValue ? ParamsCdataHelper.ParamsCdata.Values.Where(p => p.Comportements.Contains(comportement.Value)) : ParamsCdataHelper.ParamsCdata.Values;
            // A null filter text disables the text filter; a non-null one is matched as a
            // substring of the value, ignoring case.
            if (passPhrasePartielle == null)
            {
                foreach (ParamCDATA paramCdata in ParameterCdata)
                {
                    yield return paramCdata;
                }
            }
            else
            {
                foreach (ParamCDATA paramCdata in ParameterCdata)
                {
                    // Because the match is a substring test, an empty filter text matches every
                    // parameter.
                    if (paramCdata.Valeur.Contains(passPhrasePartielle, System.StringComparison.OrdinalIgnoreCase))
                    {
                        yield return paramCdata;
                    }
                }
            }
        }
        #endregion
        #endregion
    }
}
