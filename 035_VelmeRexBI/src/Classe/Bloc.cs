using System.Linq;

using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.MyEnum;

using VelmeRex.BI.Classe;
using VelmeRex.BI.MyEnum;

using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

using static MyBuilder.BI.BI.MyEnum.EnumCategorieReport;

using CopyArgsBBL = MyKernel.BI.BI.Interface.CopyArgs;
using GroupePersistantDicoBBL = MyPersistance.FW.Persistance.Classe.GroupePersistantDico;

namespace VelmeRex.BI.Classe
{
    [ClasseAutomatized(Cle = CLE_BLOCK,
          HasPostCharger = true,
          HasPostCopy = true,
          HasPostEnregistrer = true)]
    public sealed partial class Bloc : ICopyable, IEnregistrable
    {
        #region Constante

        /// <summary>
        /// Cle du XML sur l'index
        /// </summary>
        public const string CLE_BLOCK = "Block";
        /// <summary>
        /// Cle du XML sur l'index
        /// </summary>
        public const string CLE_LIGNE = "Row";
        /// <summary>
        /// Cle du XML sur l'index
        /// </summary>
        public const string CLE_COLONNE = "Column";


        #endregion

        private readonly IManagerReport manager;

        /// <summary>
        /// Constructeur du bloc
        /// </summary>
        /// <param name="manager">Manager des reports du bloc</param>
        public Bloc(IManagerReport manager)
        {
            this.manager = manager;

            ChargerProprieteParDefaut();
        }

        /// <summary>
        /// Permet de créer une instance d'un élément copiable
        /// </summary>
        /// <returns>Une instance créé d'un élément copiable</returns>
        public ICopyable CreerInstance()
        {
            return new Bloc(manager);
        }

        public string Cle => CLE_BLOCK;

        #region Propriete
        [ProprieteAutomatized(Cle = CLE_LIGNE, ValeurParDefaut = 0)]
        public int Ligne { get; set; }

        [ProprieteAutomatized(Cle = CLE_COLONNE, ValeurParDefaut = 0)]
        public int Colonne { get; set; }

        [ProprieteAutomatized(Cle = "RowSpan", ValeurParDefaut = 1)]
        public int LigneSpan { get; set; }

        [ProprieteAutomatized(Cle = "ColumnSpan", ValeurParDefaut = 1)]
        public int ColonneSpan { get; set; }

        [ProprieteAutomatized(Cle = "ExportAuthorization", ValeurParDefaut = EnumAutorisationExport.Defaut)]
        public EnumAutorisationExport AutorisationExport { get; set; }

        [ProprieteAutomatized(Cle = "IndexMobile", ValeurParDefaut = -1)]
        public int IndexMobile { get; set; }

        /// <summary>
        /// Without an explicit mobile order, blocks are ordered row by row, then by column; row 2,
        /// column 3 gives 203. Once a row holds 100 or more columns, the orders of adjacent rows
        /// can collide.
        /// </summary>
        public int IndexMobileCalculed => IndexMobile == -1 ? (100 * Ligne) + Colonne : IndexMobile;

        #endregion

        #region Report

        /// <summary>
        /// Report lui-même
        /// </summary>
        public ReportBase Report { get; set; }

        /// <summary>
        /// Template reports are treated as having no report for display purposes.
        /// </summary>
#if AUTRE_VERSION_REPORT
        public bool HasReport => Report != null && Report.TypeReport != EnumTypeReport.Modele;
#else
        public bool HasReport => Report != null;
#endif

        /// <summary>
        /// The cast assumes that any report with HasReport true is a ReportCenter; any other report
        /// type throws here.
        /// </summary>
#if AUTRE_VERSION_REPORT
        public bool IsEnErreurModele => HasReport && ((ReportCenter)Report).GetReportEtSousReports().OfType<ReportCenter>().Any(x => x.Modele != null && !x.Modele.IsUtilisable);
#endif

        #endregion

        #region Fonction privée

        /// <summary>
        /// Copier le report, bloc et autre propriété
        /// </summary>
        /// <param name="blocACopier">Le bloc copié</param>
        /// <param name="copyArgs">L'argument de copie</param>
        private void CopierProprieteDefautBloc(Bloc blocACopier, CopyArgsBBL copyArgs)
        {
            if (blocACopier.Report != null)
            {
                // A fresh report is built through the factory from the source's key and then
                // filled in, so the copy never shares the source's report. When the source has no
                // report, the current Report is left unchanged.
                Report = FabriqueReportAndCo.Fabriquer<ReportBase>(manager, string.Empty, blocACopier.Report.Cle);
                Report?.Copy((ICopyable)blocACopier.Report, copyArgs);
            }
        }

        /// <summary>
        /// Charger depuis un groupe persistant les propriétés du bloc princiapl
        /// </summary>
        /// <param name="groupe">Le groupe a utilisé pour charger les propriétés</param>
        /// <param name="isChargerDepuisGray">Permet de savoir si on doit charger depuis gray</param>
        /// <returns>Le résultat du chargement</returns>
        private RetourAvecListErreur ChargerProprieteDefautBloc(GroupePersistantDicoBBL groupe, EnumEnregistrerArgs args,
          bool isChargerDepuisGray)
        {
            RetourAvecListErreur retour = new();
#if AUTRE_VERSION_REPORT

            bool containReport = groupe.Contains(Cle_ReportSimple);
            bool containReportModele = groupe.Contains(Cle_ReportModele);
            bool containReportGroupe = groupe.Contains(Cle_ReportGroupe);

            bool EstModeleNonInitialise = false;

            if (containReport)
            {
                // voir si c'est un modèle qui ne doit pas être instancié
                if (groupe.GetDonnee(Cle_ReportSimple) is GroupePersistantDico groupeReport && groupeReport.Contains("GraphMode", EnumCleRacine.InconnuClient))
                {
                    EstModeleNonInitialise = groupeReport.GetPropriete<EnumTypeReport>("GraphMode") == EnumTypeReport.ModeleNonInstancie;

                    if (EstModeleNonInitialise)
                    {
                        groupeReport.Remove("ReportModele");
                    }
                }
            }

            // Precedence when several keys are present: simple report, then template, then group.
            // A non-instantiated template counts as a template even though it is stored under the
            // simple-report key.
            EnumCategorieReport categorieReport = CategorieReportDefaut;

            if (containReport && !EstModeleNonInitialise)
            {

                categorieReport = CategorieReportDefaut;
            }
            else if ((containReportModele || EstModeleNonInitialise))
            {
                categorieReport = EnumCategorieReport.Modele;
            }
            else if (containReportGroupe)
            {
                categorieReport = EnumCategorieReport.Groupe;
            }

            if (containReport || containReportModele || containReportGroupe)
            {
                Report = FabriqueReportAndCo.Fabriquer<ReportBase>(categorieReport, manager, string.Empty);
                // The report is always read from the simple-report key, whichever key selected its
                // category.
                groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Report, Report.Cle, Cle_ReportSimple);
            }

            // Runs after the report is built, so that colour options kept at block level reach the
            // report's title or KPI format; calling it before would find Report null and do
            // nothing.
            ChargerProprieteParDefaut(groupe);
#endif

            return retour;
        }

        /// <summary>
        /// Enregistre les propriétés par défault
        /// </summary>
        /// <param name="g"></param>
        private void EnregistrerProprieteDefautBloc(GroupePersistantDicoBBL g, EnumEnregistrerArgs enumEnregistrerArgs)
        {
            if (Report != null)
            {
                g.AjouterIEnregistrable(enumEnregistrerArgs, (IEnregistrable)Report, false, Report.Cle);
            }
        }

#if AUTRE_VERSION_REPORT
        private void ChargerProprieteParDefaut(GroupePersistantDicoBBL g)
        {
            // récupérer les options de couleurs quand le rapport gère les options individuelles à un composant
            if (Report is ReportCenter report)
            {
                report.FormatTitre.ChargerOptionCouleurParDefaut(g);
            }

            if (Report is ReportTexte reportTexte)
            {
                reportTexte.FormatTitre.ChargerOptionCouleurParDefaut(g);
            }

            if (Report is ReportKPI reportKPI)
            {
                reportKPI.ChargerOptionCouleurParDefautKpi(g);
            }
        }
#endif

        #endregion

        #region Méthode surchargées et virtuelle

        /// <summary>
        /// Permet de charger
        /// </summary>
        /// <param name="groupe">Le groupe à utilisé pour charger</param>
        /// <param name="args">Les argument pour charger</param>
        /// <param name="isChargerDepuisGray">Permet de savoir si on charge depuis gray</param>
        /// <returns>Retourne l'état d ela tentative de chargement</returns>
        public RetourAvecListErreur Charger(GroupePersistantDicoBBL groupe, EnumEnregistrerArgs args,
          bool isChargerDepuisGray)
        {
            // Resets all grid values first, so nothing from a previous state survives a reload of
            // this instance.
            ChargerProprieteParDefaut();
            RetourAvecListErreur retourAvecListErreur = new();

            // Values are removed from the group as they are read, so later loaders do not see them
            // again; missing keys use the same defaults that Enregistrer omits.
            Ligne = groupe.GetProprieteAndRemove<int>(CLE_LIGNE, null, 0, null);
            Colonne = groupe.GetProprieteAndRemove<int>(CLE_COLONNE, null, 0, null);
            LigneSpan = groupe.GetProprieteAndRemove<int>("RowSpan", null, 1, null);
            ColonneSpan = groupe.GetProprieteAndRemove<int>("ColumnSpan", null, 1, null);

            AutorisationExport = groupe.GetProprieteAndRemove<EnumAutorisationExport>("ExportAuthorization", null,
              EnumAutorisationExport.Defaut, null);
            IndexMobile = groupe.GetProprieteAndRemove<int>("IndexMobile", null, -1, null);

            RetourAvecListErreur retourParser =
              ChargerProprieteDefautBloc(groupe, args, isChargerDepuisGray);
            if (!retourParser.IsOperationReussie)
            {
                retourAvecListErreur.AddRange(retourParser);
            }

            return retourAvecListErreur;
        }

        /// <summary>
        /// Permet de sérialiser
        /// </summary>
        /// <param name="groupe">Le groupe à utilisé pour sérialiser</param>
        /// <param name="args">Les argument pour sérialiser</param>
        public void Enregistrer(MyPersistance.FW.Persistance.Classe.GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // The third argument is the default value, which appears to keep matching values out
            // of the file; it must stay in sync with the defaults used in Charger and
            // ChargerProprieteParDefaut.
            groupe.AjouterValeur(Ligne, CLE_LIGNE, 0);
            groupe.AjouterValeur(Colonne, CLE_COLONNE, 0);
            groupe.AjouterValeur(LigneSpan, "RowSpan", 1);
            groupe.AjouterValeur(ColonneSpan, "ColumnSpan", 1);
            groupe.AjouterValeur(AutorisationExport, "ExportAuthorization", EnumAutorisationExport.Defaut);
            groupe.AjouterValeur(IndexMobile, "IndexMobile", -1);

            EnregistrerProprieteDefautBloc(groupe, args);
        }

        /// <summary>
        /// Méthode de copie de l'object
        /// </summary>
        /// <param name="elementACopier">Element copier</param>
        public void Copy(ICopyable elementACopier, CopyArgsBBL copyArgs)
        {
            if (elementACopier is not Bloc blockACopier)
            {
                throw new InterneException("Le type : " + elementACopier.GetType() + " ne peut pas être copier en : " +
                  GetType());
            }

            Ligne = blockACopier.Ligne;

            Colonne = blockACopier.Colonne;

            LigneSpan = blockACopier.LigneSpan;

            ColonneSpan = blockACopier.ColonneSpan;

            AutorisationExport = blockACopier.AutorisationExport;

            IndexMobile = blockACopier.IndexMobile;

            CopierProprieteDefautBloc(blockACopier, copyArgs);
        }

        #endregion

        #region Initialize

        /// <summary>
        /// Initialize le ligne et la colonne
        /// </summary>
        private void ChargerProprieteParDefaut()
        {
            Ligne = 0;
            Colonne = 0;
            LigneSpan = 1;
            ColonneSpan = 1;
            AutorisationExport = EnumAutorisationExport.Defaut;
            IndexMobile = -1;
        }

        #endregion
    }
}
