using VelmeRex.BI.Interface.BI;
using VelmeRex.BI.MyEnum.Theme;
using System.Collections.Generic;

namespace VelmeRex.BI.Classe.Theme.Nuancier
{
    /// <summary>
    /// Permet de représenter un nuancier de couleurs
    /// </summary>
    public abstract class NuancierBase
    {
        /// <summary>
        /// Permet d'énumérer les couleurs du thème organisées par leur type
        /// </summary>
        public IEnumerable<CouleurNuancier> GetCouleursNuanciers()
        {
            // Output follows TypesCouleursOrdonned rather than dictionary order, and a colour type
            // missing from the dictionary yields nothing instead of throwing.
            IReadOnlyDictionary<EnumTypeCouleur, IEnumerable<CouleurNuancier>> dico = GetCouleursNuanciersParTypeCouleur();
            foreach (EnumTypeCouleur type in TypesCouleursOrdonned)
                if(dico.ContainsKey(type))
                    foreach (CouleurNuancier couleur in dico[type])
                        yield return couleur;
        }
    }
}
