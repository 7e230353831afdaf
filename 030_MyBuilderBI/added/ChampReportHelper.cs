using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Helper;
using MyBuilder.Engine.MyEnum;
using MyKernel.BI.BI.MyEnum;

namespace MyBuilder.BI.BI.Helper
{
    /// <summary>
    /// The aggregation a new report field takes from its role (used by ReportExecutableBase.CreerChampReport).
    /// </summary>
    public static class ChampReportHelper
    {
        /// <summary>
        /// Les rôles qui n'acceptent que l'agrégation Aucune (lignes, colonnes, listing, ...) prennent la valeur par défaut
        /// donnée ; un indicateur prend la règle d'EnumAgregation.Defaut : Somme pour un décimal, NombreDe sinon.
        /// </summary>
        public static EnumAgregation GetAgregation(EnumFonction fonction, EnumQualification qualification, EnumChamp type, EnumAgregation defaut)
        {
            if (fonction.IsAccepteAgregationAucune())
            {
                return defaut;
            }

            return type == EnumChamp.Decimal ? EnumAgregation.Somme : EnumAgregation.NombreDe;
        }

        /// <summary>
        /// The elements that the field's formula names, and those that the calculated fields it names use in turn, as
        /// the field manager resolves their identifiers.
        /// </summary>
        public static IEnumerable<T> GetChampsUtilised<T>(ChampReport champ, IGestionnaireChamp gestionnaireChamp, IEnumerable<T> elements, Func<T, string> getIdentifiant)
        {
            var identifiants = new HashSet<string>();
            var aLire = new Stack<Champ>();
            aLire.Push(champ);
            while (aLire.Count > 0)
            {
                Champ courant = aLire.Pop();
                foreach (string identifiant in TexteFormuleHelper.RechercherChampsDansFormule(courant.TexteFormule?.TexteOrigine ?? string.Empty, false).Select(t => t.Item1))
                {
                    if (identifiants.Add(identifiant) && gestionnaireChamp?.GetChampByIdentifiant<Champ>(identifiant) is Champ utilise)
                    {
                        aLire.Push(utilise);
                    }
                }
            }
            return elements.Where(e => identifiants.Contains(getIdentifiant(e)));
        }
    }
}
