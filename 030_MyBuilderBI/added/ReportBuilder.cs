using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.BI.Classe;
using MyException.FW.Classe;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;

namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// The report of the builder (category ReportBuilder), used by FabriqueReport,
    /// ReportExecutionCellule, PreferenceBuilder, 031's engine and FormatHelper, and 037's dashboard engine. It is the report
    /// base with its own pivot-table and listing formats (IReportFormat), made by the report factory for its category, as
    /// 035's ReportCenter is for the Center.
    /// </summary>
    public partial class ReportBuilder : ReportExecutableBase, IReportFormat
    {
        internal ReportBuilder(IManagerReport managerReport, string identifiantLangueProjetEnCours) : base(managerReport, identifiantLangueProjetEnCours)
        {
        }

        /// <summary>
        /// Enregistre la fabrique des reports du builder et celle de leurs champs.
        /// </summary>
        public static void InitialiserFabrique()
        {
            FabriqueReportAndCo.Initialiser(EnumCategorieReport.ReportBuilder, (managerReport, identifiantLangue) => new ReportBuilder(managerReport, identifiantLangue));
            ChampReport.InitialiserFabrique();
        }

        public override ICopyable CreerInstance()
        {
            return new ReportBuilder(ManagerReport, IdentifiantLangueProjetEnCours);
        }

        /// <summary>Format propre du report en tableau croisé (son nom est celui du format prédéfini qu'il surcharge).</summary>
        public FormatTableauCroise FormatTableauCroise { get; } = new FormatTableauCroise();

        /// <summary>Format propre du report en listing.</summary>
        public FormatListing FormatListing { get; } = new FormatListing();

        /// <summary>Le report, puis ses deux formats propres, chacun sous sa clé (ceux d'un report qui n'en a pas restent les formats par défaut).</summary>
        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            var retour = base.Charger(groupe, args, isChargerDepuisGray);
            retour.AddRange(groupe.ChargerIEnregistrable(isChargerDepuisGray, args, FormatTableauCroise));
            retour.AddRange(groupe.ChargerIEnregistrable(isChargerDepuisGray, args, FormatListing));
            return retour;
        }

        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            base.Enregistrer(groupe, args);
            groupe.AjouterIEnregistrable(args, FormatTableauCroise);
            groupe.AjouterIEnregistrable(args, FormatListing);
        }

        /// <summary>Le report, puis les deux formats propres d'un report du builder.</summary>
        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);
            if (elementACopier is not ReportBuilder report)
                return;
            FormatTableauCroise.Copy(report.FormatTableauCroise, copyArgs);
            FormatListing.Copy(report.FormatListing, copyArgs);
        }

        /// <summary>Un listing zébré l'est par son format propre.</summary>
        public override bool IsFormatZebre => FormatListing.IsFormatZebre;

        /// <summary>
        /// Reprend les styles du format donné ; le report garde le nom de son format (its callers set that name first, then
        /// the styles, from a preference or from the predefined format of that name).
        /// </summary>
        public void SetFormatTableauCroise(FormatTableauCroise format)
        {
            var nomModeleFormat = FormatTableauCroise.NomModeleFormat;
            FormatTableauCroise.Copy(format, CopyArgs.Defaut);
            FormatTableauCroise.NomModeleFormat = nomModeleFormat;
        }

        public void SetFormatListing(FormatListing format)
        {
            var nomModeleFormat = FormatListing.NomModeleFormat;
            FormatListing.Copy(format, CopyArgs.Defaut);
            FormatListing.NomModeleFormat = nomModeleFormat;
        }

        public IReadOnlyFormat GetFormatTableauCroise(EnumDisposition disposition) => FormatTableauCroise.GetFormat(disposition);

        public IReadOnlyFormat GetFormatListing(EnumDisposition disposition) => FormatListing.GetFormat(disposition);

        public string GetNomModeleFormatTableauCroise() => FormatTableauCroise.NomModeleFormat;

        public string GetNomModeleFormatListing() => FormatListing.NomModeleFormat;

        /// <summary>Un report d'un projet distant (ManagerProjetRemote) n'a pas les formats prédéfinis du poste.</summary>
        public bool IsRemote() => ManagerReport is ManagerProjetRemote;

        /// <summary>
        /// Les reports dont le report dépend (ceux d'un multi-report, lus par ReportExecutionCellule), chacun comme un
        /// report chargé, sans cellule.
        /// </summary>
        public IEnumerable<ReportExecutionCellule> GetInfoReports() => IsMultiReport
            ? SousReportList.OfType<ReportBuilder>().Select(sousReport => new ReportExecutionCellule(sousReport, null))
            : Enumerable.Empty<ReportExecutionCellule>();
    }
}
