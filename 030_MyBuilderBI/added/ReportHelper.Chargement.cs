using System.Globalization;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.BI.MyEnum;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.MyManager.Classe;
using MyPersistance.FW.Persistance.Classe;

namespace MyBuilder.BI.BI.Helper
{
    /// <summary>
    /// Pieces of the report loading that ReportExecutableBase.PreCharger and RecupererSourceDuReport call.
    /// </summary>
    public static partial class ReportHelper
    {
        /// <summary>
        /// Le modèle, le dossier publié et la source du report à charger, avec la connexion du modèle.
        /// </summary>
        internal static RetourAvecErreur<Tuple<IModeleSource, IDossierPublied, SourceReportBase>> GererChargementSource(GroupePersistantDico groupeDico, IManagerReport manager, bool isChargerDepuisGray, ReportExecutableBase report)
        {
            return RecupererSourceDuReport(groupeDico, manager, isChargerDepuisGray, report, true);
        }

        /// <summary>
        /// Les groupes des sous-reports, sous les clés que PostEnregistrer leur donne (CLE_SUB_REPORT suivi de l'index 0, 1, ...),
        /// jusqu'au premier index absent ; chacun est retiré du groupe.
        /// </summary>
        internal static IEnumerable<GroupePersistantDico> EnumererGroupChargerSousReport(GroupePersistantDico groupeDico, bool isChargerDepuisGray)
        {
            for (var i = 0; ; i++)
            {
                var groupe = groupeDico.GetGroupeDicoAndRemove(ConstantePersistance.CLE_SUB_REPORT + i.ToString(CultureInfo.InvariantCulture));
                if (groupe == null)
                {
                    yield break;
                }

                yield return groupe;
            }
        }

        /// <summary>
        /// Les groupes des sous-reports d'un report enregistré (ReportExecutionCellule les décrit sans charger le
        /// report) : ceux que EnumererGroupChargerSousReport lit, laissés dans le groupe.
        /// </summary>
        internal static IEnumerable<GroupePersistantDico> GetListGroupeReportDepuisTableurBIV6(GroupePersistantDico groupeDico, bool isChargerDepuisGray)
        {
            for (var i = 0; groupeDico.GetDonnee(ConstantePersistance.CLE_SUB_REPORT + i.ToString(CultureInfo.InvariantCulture)) is GroupePersistantDico groupe; i++)
            {
                yield return groupe;
            }
        }

        /// <summary>
        /// La source enregistrée dans le groupe d'un report (une seule).
        /// </summary>
        private static IEnumerable<RetourAvecErreur<SourceBase>> RecupererSourceDuReport(GroupePersistantDico groupePersitant, IManagerSource manager, bool isChargerDepuisGray)
        {
            yield return RecupererSource(manager, groupePersitant);
        }

        /// <summary>
        /// Clé persistée d'une catégorie de report : son nom.
        /// </summary>
        public static string Key(this EnumCategorieReport categorie) => categorie.ToString();
    }
}
