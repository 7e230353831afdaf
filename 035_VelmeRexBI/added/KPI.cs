using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.FW.MyEnum;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.MyEnum.Theme;

// The dashboard's KPI and title types that no part holds; their callers are ReportCenter, ReportKPI, ReportTexte, Bloc,
// ReportCenterHelper, and the Page's view models, which read and set the same members.
namespace VelmeRex.BI.Interface
{
    /// <summary>A sub-report of a KPI tile (ReportCenter); the callers name no member.</summary>
    public interface ISousReportKPI
    {
    }

    /// <summary>A KPI tile (ReportKPI); the callers name no member.</summary>
    public interface IReportKPI
    {
    }

    /// <summary>The trend settings of a KPI sub-report (ReportCenter.Tendance); the callers name no member.</summary>
    public interface ITendanceKPI
    {
    }
}

namespace VelmeRex.BI.MyEnum
{
    /// <summary>Type alias target of ReportCenter.ReportsEtSesConditions/ReportKPI.EnumerationReports (BIConstante), which use no member of it.</summary>
    internal static class BIConstante
    {
    }
}

namespace VelmeRex.BI.Classe
{
    using VelmeRex.BI.Interface;

    /// <summary>Texts of the copy errors (MiseEnFormeTendance, Onglet, ItemGlossaire), those of the other copies of 035.</summary>
    internal static class Langue
    {
        public const string NameSpace_InterneException = "Impossible de copier un objet de type ";
        public const string NameSpace_InterneExceptionPasse = " en objet de type ";

        /// <summary>Read by name from the translation resources (ManagerProjetBuilderPourPage), which do not hold it.</summary>
        public static string ManagerProjetBuilderPourAjaxText_ChargerServeurMethodNotAvailable => MyTranslation.FW.Traduction.GetRessource(nameof(ManagerProjetBuilderPourAjaxText_ChargerServeurMethodNotAvailable), System.Globalization.CultureInfo.CurrentUICulture);
    }

    /// <summary>
    /// The trend settings of a KPI sub-report (ReportCenter.TendanceKPI, saved under "Trend"): whether the indicator's
    /// label, variation, gap, completion rate and symbol are shown, and the formatting of a negative, zero and positive
    /// value, each coloured by default with the palette's trend colour of that sign (Palette: positive 0, neutral 1,
    /// negative 2). Its keys and defaults (nothing shown) are those of its DTO (TendanceDTO, MiseEnFormeDTO).
    /// </summary>
    public sealed class TendanceKPI : ITendanceKPI, ICopyable, IEnregistrable
    {
        private const string CleLibelleIndicateur = "isDisplayIndicatorLabel";
        private const string CleVariation = "isVariation";
        private const string CleEcart = "isDifference";
        private const string CleCompletion = "isCompletion";
        private const string CleSymbole = "isSymbol";
        private const string CleNegative = "negativeFormat";
        private const string CleNulle = "neutralFormat";
        private const string ClePositive = "positiveFormat";

        public TendanceKPI()
        {
            Initialiser();
        }

        public bool IsAfficherLibelleIndicateur { get; set; }
        public bool IsVariation { get; set; }
        public bool IsEcart { get; set; }
        public bool IsTauxCompletion { get; set; }
        public bool IsSymbole { get; set; }
        public MiseEnFormeTendance MiseEnFormeValeurNegative { get; private set; }
        public MiseEnFormeTendance MiseEnFormeValeurNulle { get; private set; }
        public MiseEnFormeTendance MiseEnFormeValeurPositive { get; private set; }

        public string Cle => "Trend";

        public ICopyable CreerInstance() => new TendanceKPI();

        private void Initialiser()
        {
            IsAfficherLibelleIndicateur = false;
            IsVariation = false;
            IsEcart = false;
            IsTauxCompletion = false;
            IsSymbole = false;
            MiseEnFormeValeurPositive = new MiseEnFormeTendance(new CouleurNuancier(EnumTypeCouleur.Tendance, 0));
            MiseEnFormeValeurNulle = new MiseEnFormeTendance(new CouleurNuancier(EnumTypeCouleur.Tendance, 1));
            MiseEnFormeValeurNegative = new MiseEnFormeTendance(new CouleurNuancier(EnumTypeCouleur.Tendance, 2));
        }

        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            Initialiser();
            var retour = new RetourAvecListErreur();
            IsAfficherLibelleIndicateur = groupe.GetProprieteAndRemove(CleLibelleIndicateur, null, false);
            IsVariation = groupe.GetProprieteAndRemove(CleVariation, null, false);
            IsEcart = groupe.GetProprieteAndRemove(CleEcart, null, false);
            IsTauxCompletion = groupe.GetProprieteAndRemove(CleCompletion, null, false);
            IsSymbole = groupe.GetProprieteAndRemove(CleSymbole, null, false);
            retour.AddRange(groupe.ChargerIEnregistrable(isChargerDepuisGray, args, MiseEnFormeValeurNegative, CleNegative));
            retour.AddRange(groupe.ChargerIEnregistrable(isChargerDepuisGray, args, MiseEnFormeValeurNulle, CleNulle));
            retour.AddRange(groupe.ChargerIEnregistrable(isChargerDepuisGray, args, MiseEnFormeValeurPositive, ClePositive));
            return retour;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(IsAfficherLibelleIndicateur, CleLibelleIndicateur, false);
            groupe.AjouterValeur(IsVariation, CleVariation, false);
            groupe.AjouterValeur(IsEcart, CleEcart, false);
            groupe.AjouterValeur(IsTauxCompletion, CleCompletion, false);
            groupe.AjouterValeur(IsSymbole, CleSymbole, false);
            groupe.AjouterIEnregistrable(args, MiseEnFormeValeurNegative, true, CleNegative);
            groupe.AjouterIEnregistrable(args, MiseEnFormeValeurNulle, true, CleNulle);
            groupe.AjouterIEnregistrable(args, MiseEnFormeValeurPositive, true, ClePositive);
        }

        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            if (elementACopier is not TendanceKPI tendance)
            {
                throw new InterneException(Langue.NameSpace_InterneException + elementACopier.GetType() + Langue.NameSpace_InterneExceptionPasse + GetType());
            }
            IsAfficherLibelleIndicateur = tendance.IsAfficherLibelleIndicateur;
            IsVariation = tendance.IsVariation;
            IsEcart = tendance.IsEcart;
            IsTauxCompletion = tendance.IsTauxCompletion;
            IsSymbole = tendance.IsSymbole;
            MiseEnFormeValeurNegative.Copy(tendance.MiseEnFormeValeurNegative, copyArgs);
            MiseEnFormeValeurNulle.Copy(tendance.MiseEnFormeValeurNulle, copyArgs);
            MiseEnFormeValeurPositive.Copy(tendance.MiseEnFormeValeurPositive, copyArgs);
        }
    }

    /// <summary>
    /// The format of a report's title (ReportCenter and ReportTexte save it under "TitleFormat"): its horizontal
    /// alignment, its colour in the title swatch (NuancierTitre) and whether the title is shown; its keys and defaults
    /// are those of its DTO (FormatTitreDTO: left, shown), the colour by default the title swatch's first colour (NuancierTitre: complementary 0).
    /// </summary>
    public sealed class FormatTitre : ICopyable, IEnregistrable
    {
        private const string CleAlignement = "horizontalAlignment";
        private const string CleCouleur = "color";
        private const string CleIsTitreActived = "isTitleEnabled";

        public FormatTitre()
        {
            Initialiser();
        }

        public EnumAlignementHorizontal AlignementHorizontal { get; set; }
        public CouleurNuancier Couleur { get; set; }
        public bool IsTitreActived { get; set; }

        public string Cle => "titleFormat";

        public ICopyable CreerInstance() => new FormatTitre();

        private void Initialiser()
        {
            AlignementHorizontal = EnumAlignementHorizontal.Gauche;
            Couleur = new CouleurNuancier(EnumTypeCouleur.Complementaire, 0);
            IsTitreActived = true;
        }

        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            Initialiser();
            var retour = new RetourAvecListErreur();
            AlignementHorizontal = groupe.GetProprieteAndRemove(CleAlignement, null, EnumAlignementHorizontal.Gauche);
            IsTitreActived = groupe.GetProprieteAndRemove(CleIsTitreActived, null, true);
            retour.AddRange(groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Couleur, CleCouleur));
            return retour;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(AlignementHorizontal, CleAlignement, EnumAlignementHorizontal.Gauche);
            groupe.AjouterValeur(IsTitreActived, CleIsTitreActived, true);
            groupe.AjouterIEnregistrable(args, Couleur, true, CleCouleur);
        }

        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            if (elementACopier is not FormatTitre format)
            {
                throw new InterneException(Langue.NameSpace_InterneException + elementACopier.GetType() + Langue.NameSpace_InterneExceptionPasse + GetType());
            }
            AlignementHorizontal = format.AlignementHorizontal;
            IsTitreActived = format.IsTitreActived;
            Couleur.Copy(format.Couleur, copyArgs);
        }
    }
}

namespace VelmeRex.BI.Classe
{
    /// <summary>The keys of the Center reports that ReportTexte.Cle reads (its own key, that of its ClasseAutomatized).</summary>
    internal static class UtilCenter
    {
        public const string CLE_REPORT_TEXT = ReportTexte.CLE_REPORT_TEXT;
    }
}

namespace VelmeRex.BI.MyEnum.Theme
{
    /// <summary>The colour type of a number (ReportTexte.SetCouleurFond): the member of that value.</summary>
    public static partial class EnumTypeCouleurHelper
    {
        public static EnumTypeCouleur GetEnumTypeCouleur(int valeur) => (EnumTypeCouleur)valeur;
    }
}
