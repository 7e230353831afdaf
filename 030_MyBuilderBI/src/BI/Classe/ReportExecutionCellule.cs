namespace MyBuilder.BI.BI.Classe
{
    using Engine.MyEnum;
    using MyBuilder.BI.BI.Helper;
    using Interface;
    using MyCore.FW.Helper;
    using MyException.FW.Classe;
    using MyKernel.BI.BI.Classe;
    using MyKernel.BI.BI.Interface;
    using MyPersistance.FW.Persistance.Classe;
    using MyTableur.FW.FW.Interface;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Wraps a report placed in a spreadsheet cell, either as a loaded ReportBuilder or as its
    /// persisted group read without loading; every accessor branches on IsCharged to pick one of
    /// the two.
    /// </summary>
    public sealed partial class ReportExecutionCellule
    {
        private bool _isCharged;

        private bool? _isChecked;

        private readonly Tuple<GroupePersistantDico, bool> _groupeReport;

        private readonly IMyRange _cellule;

        public ReportExecutionCellule() { }

        /// <summary>
        /// Loaded form: GroupeReport stays null, so the unloaded branches must never run for this
        /// instance.
        /// </summary>
        public ReportExecutionCellule(ReportBuilder report, IMyRange cellule) : this()
        { 
            ReportCharged = report;
            _cellule = cellule;
            SetIsCharged(true);
        }

        /// <summary>
        /// Unloaded form: Item2 is passed unchanged to the helpers that read the group and to
        /// sub-cells built from it.
        /// </summary>
        public ReportExecutionCellule(Tuple<GroupePersistantDico, bool> groupeReport, IMyRange cellule) : this()
        {
            _groupeReport = groupeReport;
            _cellule = cellule;
            SetIsCharged(false);
        }

        public bool IsCharged { get => _isCharged; }

        private void SetIsCharged(bool value) { _isCharged = value; }

        public bool? IsChecked { get => _isChecked; set => _isChecked = value; }

        public ReportBuilder ReportCharged { get; private set; }

        public Tuple<GroupePersistantDico, bool> GroupeReport { get => _groupeReport; }

        public IMyRange Cellule { get => _cellule; }

        /// <summary>
        /// Switches an unloaded cell to the loaded form; the group is kept but no longer read.
        /// </summary>
        public void AffecterReport(ReportBuilder report)
        {
            ReportCharged = report;
            SetIsCharged(true);
        }
        
#if AUTRE_VERSION_REPORT
        internal bool IsVisualReport() { return ReportExecutableBase.IsVisualReport(TypeReport(), TitreReport()); }
#endif
        
        public string TitreReport()
        {
            if (IsCharged)
                return ReportCharged.ProprieteGenerale.TitreReport.TexteOrigine;
            else
                return (GroupeReport.Item1.GetDonnee("TitreReport") as GroupePersistantDico)?.GetPropriete<string>("Texte", string.Empty);
        }

        public EnumTypeReport TypeReport()
        {
            if (IsCharged)
                return ReportCharged.TypeReport;
            else
                return GroupeReport.Item1.GetPropriete("TypeReport", default(EnumTypeReport));
        }

        public bool IsMultiReport()
        {
            if (IsCharged)
                return ReportCharged.IsMultiReport;
            else
                return ReportExecutableBase.IsGroupeMultiReport(GroupeReport.Item1);
        }

        public bool IsDetail()
        {
            if (IsCharged)
                return ReportCharged.ProprieteGenerale.IsDetail;
            else
                return GroupeReport.Item1.GetPropriete<bool>("IsDetail");
        }

        public string NomReport()
        {
            if (IsCharged)
                return ReportCharged.Nom;
            else
                return GroupeReport.Item1.GetPropriete("Id", string.Empty);
        }

        /// <summary>
        /// In the unloaded form the flag is removed before being added again, so the group never
        /// holds two IsAvecGraphique values.
        /// </summary>
        public void SetIsAvecGraphique(bool value)
        {
            if (IsCharged)
                ReportCharged.ProprieteGraphique.IsExecuterAvecGraphe = value;
            else
            {
                if (GroupeReport.Item1.Contains("IsAvecGraphique"))
                    GroupeReport.Item1.Remove("IsAvecGraphique");
                GroupeReport.Item1.AjouterValeur(value, "IsAvecGraphique", false);
            }
        }

        /// <summary>
        /// Loaded reports list their dependencies by name only; unloaded ones describe each
        /// sub-group as "Id : label", one per line.
        /// </summary>
        internal string GetDescriptionDependenceReport(IManagerReport manager)
        {
            if (IsCharged)
                return ReportCharged.GetInfoReports().Select(m => m.NomReport()).Concatener("\r\n");


            var listeDescription = new List<string>();

            foreach (var groupe in ReportHelper.GetListGroupeReportDepuisTableurBIV6(GroupeReport.Item1, GroupeReport.Item2 /* cas si GroupeReport.Item1 = StucturesExcel */))
            {
                var id = groupe.GetPropriete("Id", "Id");
                // Computed against this cell's own group, not the sub-group, so every line shares
                // the same model, folder and source.
                var modeleDossierSource = GetModeleDossierSource(manager, false);
                // The sub-group becomes a temporary unloaded cell so the label helper can read it
                // like any other report.
                ReportExecutionCellule r = new ReportExecutionCellule(new Tuple<GroupePersistantDico, bool>(groupe, GroupeReport.Item2), Cellule);
                listeDescription.Add($"{id} : {LibelleReportHelper.GetSousLibelleReport(manager, r, modeleDossierSource.Retour.Item1, modeleDossierSource.Retour.Item2, modeleDossierSource.Retour.Item3)}");
            }
                
            return listeDescription.Concatener("\r\n");
        }

        /// <summary>
        /// Falls back to the type label when the title is null or empty; the name suffix is added
        /// only when non-empty.
        /// </summary>
        public string GetNomReport()
        {
            var titre = TitreReport();
            var nom = NomReport();
            var nomReport = !string.IsNullOrEmpty(titre) ? titre : TypeReportHelper.GetLibelle(TypeReport());
            nomReport += $" (Nom de la feuille : {Cellule.NomFeuille} : {Cellule.Adresse})";
            nomReport += !string.IsNullOrEmpty(nom) ? $" : {nom}" : string.Empty;

            return nomReport;
        }

        public bool HasRupture()
        {
            if (IsCharged)
                return ReportCharged.HasRupture;
            else
                return GroupeReport.Item1.GetPropriete<bool>("IsRupture");
        }

        /// <summary>
        /// Récupère le modèle et le dossier source correspondant à un reporting à partir du tableur BI. Prend en compte la notion de dossier publié.
        /// </summary>
        public RetourAvecErreur<Tuple<IModeleSource, IDossierPublied, SourceReportBase>> GetModeleDossierSource(IManagerReport manager, bool isChargerModele)
        {
            // A loaded report already holds its model, folder and source, so nothing is read from
            // the spreadsheet.
            if (IsCharged)
                return Tuple.Create<IModeleSource, IDossierPublied, SourceReportBase>(ReportCharged.Modele, ReportCharged.DossierPublied, ReportCharged.Source);

            return ReportHelper.RecupererSourceDuReport(GroupeReport.Item1, manager, GroupeReport.Item2, null, isChargerModele);
        }
    }
}
