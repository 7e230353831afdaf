using MyBuilder.Engine.MyEnum;
using MyKernel.BI.BI.Interface;

namespace MyBuilder.RUI.VueModele
{
    /// <summary>
    /// What the report's screens, rules and undo steps read of a field: its place in the report, its kind,
    /// and whether the chart, gauge or KPI output draws it.
    /// </summary>
    public sealed partial class ChampReportVM
    {
        /// <summary>
        /// The field's title in the report: its name.
        /// </summary>
        public string Titre => Nom;

        /// <summary>
        /// The field's sort.
        /// </summary>
        public ITriBase Tri => ObjetBinded.Tri;

        /// <summary>
        /// The field's rank among the fields of the report's type, in display order.
        /// </summary>
        public int NumeroOrdre => Report.GetChampsSelonTypeReport().ToList().IndexOf(this);

        /// <inheritdoc cref="NumeroOrdre" />
        public int Ordre => NumeroOrdre;

        public bool IsIndicateur => Fonction == EnumFonction.Indicateur;

        public bool IsConditionnel => Fonction == EnumFonction.Condition;

        public bool IsChampAgregat => ObjetBinded.IsAgrege;

        /// <summary>
        /// A field of the spreadsheet complement rather than of the model.
        /// </summary>
        public bool IsChampComplement => IsChampTableur;

        /// <summary>
        /// A field that uses an obsolete field of the model.
        /// </summary>
        public bool IsObsolete => !RegleUtiliseChampObsolete.IsRespected;

        /// <summary>
        /// Offered in the filter lists: an active field.
        /// </summary>
        public bool CanBeDisplayed => IsActif;

        /// <summary>
        /// Shown in the listing's operations bar: an active field.
        /// </summary>
        public bool ChampsPourBarreDOperation => IsActif;

        #region Output of the chart, gauge and KPI
        public bool IsChampOutputDrawingValeur => IsActif && ObjetBinded.IsActifPourGraphique;

        public bool IsChampOutputDrawingCategorie => IsActif;

        public bool IsChampOutputCondition => IsActif;

        public bool IsChampOutputWaterfallDescription => IsActif;

        public bool IsChampOutputWaterfallValeur => IsActif;

        /// <summary>
        /// A row field whose sub-total the waterfall draws as its parent total.
        /// </summary>
        public bool IsChampOutputWaterfallTotalParent => IsActif && ShowSousTotal == true;

        /// <summary>
        /// A visible KPI cell, which the KPI draws as an HTML widget.
        /// </summary>
        public bool IsWidgetHtml => IsActif && IsChampVisible;

        /// <summary>
        /// A visible gauge cell, which the gauge draws on the chart.
        /// </summary>
        public bool IsWidgetNotHtiml => IsActif && IsChampVisible;

        /// <summary>
        /// An indicator drawn on the chart that a series override names.
        /// </summary>
        public bool IsSurchargeIndicateurValideSelonGraphe => IsChampOutputDrawingValeur && Report.ProprieteGraphique.ObjetBinded.SurchargeSerie.Any(IsSurchargeNomChamp);

        /// <summary>
        /// An active break field, which splits the chart.
        /// </summary>
        public bool IsRuptureValideSelonGraphe => IsActif && Fonction == EnumFonction.Rupture;

        /// <summary>
        /// A break laid out as rows or columns around the chart rather than as sheets or titles.
        /// </summary>
        public bool IsRuptureAutourGraphe => ObjetBinded.Rupture is EnumRupture.Ligne or EnumRupture.Colonne;
        #endregion

        /// <summary>
        /// Gives the field its new displayed name.
        /// </summary>
        private void ChangerNom(string nom)
        {
            ObjetBinded.Nom = nom;
            OnPropertyChanged(NomName);
        }

        internal void SetModePlan(bool isModePlan) => SetIsModePlan(isModePlan);

        /// <summary>
        /// Raises a property change that a step set behind the property's back.
        /// </summary>
        internal void NotifyPropertyChanged(string nomPropriete) => OnPropertyChanged(nomPropriete);

        /// <summary>
        /// The source's fields changed: the field's rules are checked again and every binding reads it anew.
        /// </summary>
        internal void ChangedVariable()
        {
            foreach (var regle in Regles)
                regle.Verifier();
            OnPropertyChanged(string.Empty);
        }
    }
}
