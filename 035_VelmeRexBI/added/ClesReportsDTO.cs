using MyException.FW.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using VelmeRex.BI.Classe.DTO;

// Persistence keys of the Center report DTOs: each property key is the ProprieteAutomatized
// Cle of its property, each class key the Cle under which CenterReportBaseDTO.CreerAndChargerCenterReportDepuisCle
// builds the report.
namespace VelmeRex.BI.Classe.DTO
{
    public sealed partial class CenterReportKPIDTO
    {
        private const string IndicateurPrincipal = "mainValue";
        private const string Debut_Secondaire = "secondValue";
        private const string Debut_Tertiaire = "thirdValue";
        private const string IndicateurMef = "conditionalFormatting";
        private const string Debut_Tendance1 = "tendencyComparator1";
        private const string Debut_Tendance2 = "tendencyComparator2";
        private const string NomPropriete_AlignementH = "horizontalAlignment";
        private const string NomPropriete_AlignementV = "verticalAlignment";
        private const string NomPropriete_ChoixAlerte = "alertChoice";
        private const string NomPropriete_Backgroundcolor = "backgroundColor";
        private const string Debut_CenterKpi = "CenterReportKPI";
    }

    public sealed partial class CenterReportListingDTO
    {
        private const string FieldList = "fields";
        private const string DisplaySearchPanel = "displaySearchPanel";
        private const string LabelRowGrandTotal = "labelRowGrandTotal";
        private const string HasRowGrandTotal = "hasRowGrandTotal";
        private const string DisplayFieldsLabel = "displayFieldsLabel";
        private const string Debut_Listing = "CenterReportListing";
    }

    internal static class CenterReportTableauCroiseProps
    {
        public const string champsLigne = "rows";
        public const string champsColonne = "columns";
        public const string champsIndicateur = "indicators";
        public const string countTotalLigne = "countRowTotal";
        public const string countTotalColonne = "countColumnTotal";
        public const string libelleTotalGeneralLigne = "labelRowGrandTotal";
        public const string libelleTotalGeneralColonne = "labelColumnGrandTotal";
        public const string isAfficherLibelleChampsLigne = "displayRowFieldsLabel";
        public const string isAfficherLibelleChampsColonne = "displayColumnFieldsLabel";
    }

    internal static class CenterReportTexteProps
    {
        public const string html = "html";
        public const string backgroundColor = "backgroundColor";
    }

    public sealed partial class ProprieteGraphiqueCenterDTO
    {
        private const string PROP_TYPE_GRAPH = "type";
        private const string PROP_COMBINED_GRAPH = "isCombined";
        private const string PROP_COMBINED_USES_SEC_AXIS = "isCombinedUsesSecondaryAxis";
        private const string PROP_WITH_TARGET = "withTarget";
        private const string PROP_TARGET_VALUE = "targetValue";
        private const string PROP_TARGET_VALUE_COLOR = "targetValueColor";
        private const string PROP_IS_LABEL_FIXED = "isLabelFixed";
        private const string PROP_SHOW_PERCENTAGE = "showPercentage";
        private const string PROP_SHOW_TOOL_TIP_LABEL_VALUE = "showToolTipLabelValue";
        private const string PROP_SHOW_TOOL_TIP_VALUE = "showToolTipValue";
        private const string PROP_SHOW_TOOL_TIP_PERCENTAGE = "showToolTipPercentage";
        private const string PROP_LEGEND_LOCATION = "legendLocation";
        private const string PROP_SHOW_Y_AXIS_LABEL = "showYAxisLabel";
        private const string PROP_SHOW_POINTS = "showPoints";
        private const string PROP_ECHELLE_AXE_PRINCIPAL = "mainAxisRange";
        private const string PROP_ECHELLE_AXE_SECONDAIRE = "secondaryAxisRange";
        private const string PROP_ARGUMENT_AXIS_LABELS_DISPLAY = "argumentAxisLabelsDisplay";
        private const string PROP_ARGUMENT_AXIS_LABELS_ORIENTATION = "argumentAxisLabelsOrientation";
        private const string PROP_ARGUMENT_AXIS_LONG_LABELS = "argumentAxisLongLabels";
        private const string PROP_THEME_CHART = "ThemeChart";
        private const string PROP_THEME_WATERFALL = "ThemeWaterfall";
    }

    /// <summary>Message of a copy between two report types: CopieType + source type + " dans un " + target type.</summary>
    internal static class LRMessagesErreur
    {
        public const string CopieType = "Impossible de copier un object de type ";
    }

    public sealed partial class BlockDTO
    {
        /// <summary>A new block for a group of a block list; the list's loading then loads it from that group.</summary>
        internal static BlockDTO CreerDepuisGroupePersistant(GroupePersistantDico groupe) => new BlockDTO();
    }

    /// <summary>
    /// A value of any simple type saved with its kind (ResultEngineConditionValeurParDefautDTO's default value): the same
    /// writing and reading as ValeurTypeeHelper, the kind under CHAMP_VALEURPARDEFAUT_TYPE (ValeurTypeeHelper.CLE_TYPE).
    /// </summary>
    internal static class MyToolBox
    {
        public static void ChargerObject(GroupePersistantDico groupe, object valeur, string cleValeur, string cleType)
            => ValeurTypeeHelper.AjouterValeurTypee(groupe, valeur, cleValeur, cleType);

        public static void ChargerObject(ObjetPersistant valeur, GroupePersistantDico groupe, out object res)
            => ValeurTypeeHelper.ChargerValeurTypee(valeur, groupe, out res);
    }

}

namespace VelmeRex.BI.Helper
{
    public static partial class DashboardHelper
    {
        /// <summary>
        /// Loads the conditions that DashboardDTO wrote with AjouterFromList: each group of the list under cle is a report
        /// (its key one of CenterReportBaseDTO.ClesReportDTO); the errors of the reports that fail are returned.
        /// </summary>
        public static RetourAvecListErreur ChargerConditions(List<CenterReportBaseDTO> conditions, GroupePersistantDico groupe, string cle, EnumEnregistrerArgs args)
        {
            var retour = new RetourAvecListErreur();
            foreach (var groupeCondition in groupe.GetGroupeListAndRemove(cle, null)?.OfType<GroupePersistantDico>() ?? Enumerable.Empty<GroupePersistantDico>())
            {
                RetourAvecErreur<CenterReportBaseDTO> condition = CenterReportBaseDTO.TryChargerCenterReportBase(groupeCondition, args);
                if (condition.TryGetRetour(out CenterReportBaseDTO? report))
                {
                    conditions.Add(report);
                }
                else
                {
                    retour.Add(condition);
                }
            }
            return retour;
        }
    }
}

namespace VelmeRex.BI.Mybi
{
    /// <summary>
    /// Keys of the Center report properties (ProprieteListingCenter, ProprieteGraphiqueCenter): each property key is its ProprieteAutomatized Cle, the class key its
    /// ClasseAutomatized Cle; the copy message is the one of the DTOs' copies ({0} the source type, {1} the target type).
    /// </summary>
    internal static class Const
    {
        public const string CleCenterListingProp = "CenterListingProp";
        public const string PropEnregCenterListgPopup_IsAfficherRecherche = "IsDisplaySearchPanel";
        public const string CopieCaPropertyDifferent = "Impossible de copier un object de type {0} dans un object {1}";
        public const string CleCenterGraphicProp = "CenterGraphicProp";
        public const string PropEnregCenterPopup_TypeGraphique = "GraphicType";
        public const string PropEnregCenterPopup_IsCombine = "IsCombined";
        public const string PropEnregCenterPopup_IsCombineCourbeAxeSecondaire = "IsCombinedLineSecondaryAxis";
        public const string PropEnregCenterPopup_IsAfficherCible = "IsDisplayTargetValue";
        public const string PropEnregCenterPopup_ValeurCible = "TargetValue";
        public const string PropEnregCenterPopup_ValeurCibleCouleur = "TargetValueColor";
        public const string PropEnregCenterPopup_IsEtiquetteFixe = "IsLabelFixed";
        public const string PropEnregCenterPopup_IsEtiquetteAfficherPourcentage = "IsDisplayPercentLabel";
        public const string PropEnregCenterPopup_IsInfoBulleAfficherLibelleValeur = "IsDisplayLabelValueToolTip";
        public const string PropEnregCenterPopup_IsInfoBulleAfficherValeur = "IsDisplayValueToolTip";
        public const string PropEnregCenterPopup_IsInfoBulleAfficherPourcentage = "IsDisplayPercentToolTip";
        public const string PropEnregCenterPopup_PositionLegende = "LegendLocation";
        public const string PropEnregCenterPopup_IsAfficherLibelleOrdonnees = "IsDisplayYAxisLabel";
        public const string PropEnregCenterPopup_IsAfficherPoints = "IsDisplayPoints";
        public const string PropEnregCenterPopup_AffichageLabelsAxeGraphique = "ChartArgumentAxisLabelsDisplay";
        public const string PropEnregCenterPopup_OrientationLabelsAxeGraphique = "ChartArgumentAxisLabelsOrientation";
        public const string PropEnregCenterPopup_TexteLongLabelsAxeGraphique = "ChartArgumentAxisLongLabels";
        public const string PropEnregCenterPopup_ThemeGraphique = "ThemeChart";
        public const string PropEnregCenterPopup_ThemeWaterfall = "ThemeWaterfall";
        public const string PropEnregCenterPopup_EchelleAxePrincipal = "MainAxisRange";
        public const string PropEnregCenterPopup_EchelleAxeSecondaire = "SecondaryAxisRange";
    }
}
