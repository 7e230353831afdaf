/*
 * Dialog that lets the user pick a new source field for a destination field, chosen from the
 * tables of a model under construction. The constructor wraps each model table in a TableViewModel
 * that shares two single-item selectors: one for tables and one for fields. Choosing a table
 * refills Champs with that table's fields, filtered by TexteRecherche. Choosing a field updates
 * ChampIntoView and tells every table whether it holds the selected field. Ok records the change
 * as an undoable action before closing with true, while Annuler closes with false.
 */
using MyCore.FW.Helper;
using MyData.RUI.VueModele;
using GalroVik.FW.Expression;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.Vue;
using GalroVik.RUI.Vue.Fenetres;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using Table = MyKernel.BI.BI.Classe.Table;

namespace App.Views
{
    /// <summary>
    /// Logique d'interaction pour ChampSourceSelectWindow.xaml
    /// </summary>
    internal sealed partial class ChampSourceWindow : FormVM
    {
        /// <summary>
        /// Destination whose source is being changed; it supplies the title, is read by
        /// IsTableInDest and is handed to the undo action.
        /// </summary>
        private readonly ChampDestinationVM _champDestinationVM;

        private readonly ConstructionModeleVM _constructionModeleVM;

        public override string NomUniquePourSizeForm => "ChampSourceSelectWindow";

        /// <summary>
        /// Full table list built once in the constructor; Tables is rebuilt from it by Filtrer, so
        /// filtering never loses tables.
        /// </summary>
        private readonly List<TableViewModel> _tablesNonFiltrees;

        private readonly ObservableCollection<TableViewModel> _tables;

        public ObservableCollection<TableViewModel> Tables => this._tables;

        /// <summary>
        /// The same instance is handed to every TableViewModel, and its SelectionChanged drives the
        /// field list.
        /// </summary>
        private readonly SelecteurUnique<TableViewModel> _selecteurTable = new SelecteurUnique<TableViewModel>(string.Empty);

        private readonly ObservableCollection<ChampBaseTableBaseVM> _champs;

        public ObservableCollection<ChampBaseTableBaseVM> Champs => this._champs;

        private readonly SelecteurUnique<ChampBaseTableBaseVM> _selecteurChamp = new SelecteurUnique<ChampBaseTableBaseVM>(string.Empty);

        private IElementBringIntoView? _champIntoView;

        /// <summary>
        /// Property name resolved once and reused for change notification.
        /// </summary>
        private static readonly string ChampIntoViewNomPropriete = ReflexionHelper<ChampSourceWindow>.GetNomMembreAvecAjout(x => x.ChampIntoView);

        /// <summary>
        /// Permet de récupérer ChampIntoView.
        /// </summary>
        public IElementBringIntoView? ChampIntoView
        {
            get => this._champIntoView;
            private set
            {
                this._champIntoView = value;
                this.OnPropertyChanged(ChampIntoViewNomPropriete);
            }
        }

        private string? _texteRecherche;

        private static readonly string TexteRechercheNomPropriete = ReflexionHelper<ChampSourceWindow>.GetNomMembreAvecAjout(x => x.TexteRecherche);

        /// <summary>
        /// Permet de récupérer ou de définir le texte recherché.
        /// </summary>
        public string? TexteRecherche
        {
            get => this._texteRecherche;
            set
            {
                this._texteRecherche = value;
                this.OnPropertyChanged(TexteRechercheNomPropriete);
                // Setting the text refilters the tables at once; fields are filtered by the same
                // text when a table is next selected.
                this.Filtrer();
            }
        }

        private void Filtrer()
        {
            // Captured before deselecting so the previous table can be looked up again once the
            // list is rebuilt.
            TableViewModel? selection = this._selecteurTable.SelectedItem;

            //obtenir la table sélectionnée actuellement
            this._selecteurTable.Deselectionner(true);
            this.Tables.Clear();

            // Null or empty text shows all tables; otherwise the match is a case-insensitive
            // substring of Nom, e.g. "cli" keeps "Clients".
            if (string.IsNullOrEmpty(this.TexteRecherche))
            {
                this.Tables.AddRange(this._tablesNonFiltrees);
            }
            else
            {
                foreach (TableViewModel table in this._tablesNonFiltrees.Where(x => x.Nom.Contains(this.TexteRecherche!, StringComparison.OrdinalIgnoreCase)))
                {
                    this.Tables.Add(table);
                }
            }

            if (selection is not null)
            {
                // Reselects the table with the same ObjetBinded, or else the first remaining one;
                // if the filter leaves no tables, nothing is selected.
                var item = this.Tables.FirstOrDefault(x => x.ObjetBinded == selection.ObjetBinded) ?? this.Tables.FirstOrDefault();
                if (item is not null)
                {
                    item.IsSelected = true;
                }
            }
        }

        private ICommand? _okCommand;

        /// <summary>
        /// Permet de récupérer la commande Ok.
        /// </summary>
        public ICommand OkCommand => this._okCommand ??= new DelegateCommand(this.Ok, this.CanOk);

        /// <summary>
        /// Only a ChampTableVM enables Ok, which keeps the cast in Ok valid for other
        /// ChampBaseTableBaseVM kinds.
        /// </summary>
        private bool CanOk() => this._selecteurChamp.SelectedItem is ChampTableVM;

        private void Ok()
        {
            // The change goes through the undo stack via AjouterEtDo, so it is applied and can be
            // undone.
            ChangerSourceChampAction undo = new ChangerSourceChampAction(this._constructionModeleVM, this._champDestinationVM, ((ChampTableVM)this._selecteurChamp.SelectedItem!).ObjetBinded);
            this._constructionModeleVM.UndoStack.AjouterEtDo(undo);

            WindowManager.CloseWindow(this, true);
        }

        private ICommand? _annulerCommand;

        /// <summary>
        /// Permet de récupérer la commande Annuler.
        /// </summary>
        public ICommand AnnulerCommand => this._annulerCommand ??= new DelegateCommand(this.Annuler);

        private void Annuler() => WindowManager.CloseWindow(this, false);

        public ChampSourceWindow(ChampDestinationVM champDestinationVM, Champ champDestination, ConstructionModeleVM constructionModele)
        {
            _champDestinationVM = champDestinationVM;
            _constructionModeleVM = constructionModele;

            this.InitializeComponent();
            // The title is formatted with the destination field's name.
            this.Title = string.Format(Traduction.rs_ChangerLaSourcePourChamp0, this._champDestinationVM.Nom);

            ((SelecteurBase<TableViewModel>)this._selecteurTable).SelectionChanged += this._selecteurTable_SelectionChanged;
            ((SelecteurBase<ChampBaseTableBaseVM>)this._selecteurChamp).SelectionChanged += this._selecteurChamp_SelectionChanged;

            // Each table view model gets both shared selectors and CanDrop.
            this._tablesNonFiltrees = this._constructionModeleVM.Tables.Select(x => new TableViewModel(this._constructionModeleVM.ObjetBinded, x.ObjetBinded, this._selecteurChamp, this._selecteurTable, this.CanDrop)).ToList();
            this._tables = new ObservableCollection<TableViewModel>(this._tablesNonFiltrees);

            // Every group entry built from the tables' fields is opened so grouped fields start
            // expanded.
            foreach (ChampGroupeTableVM champGroupeTableVM in this.Tables.SelectMany(x => ChampTableFilters.CreateChampVM(x.Champs, false)).OfType<ChampGroupeTableVM>())
            {
                champGroupeTableVM.IsOuvert = true;
            }

            this._champs = new ObservableCollection<ChampBaseTableBaseVM>();

            // Finds the field view model whose identifier matches the destination field; when
            // found, its table is selected first by alias, then the field.
            ChampTableVM champTableVM = this.Tables.SelectMany(x => ChampTableFilters.CreateChampVM(x.Champs, true)).OfType<ChampTableVM>().GetByIdentifiant(champDestination.Identifiant);
            if (champTableVM is not null)
            {
                this.Tables.GetByNomOrDefault(champTableVM.Table.ObjetBinded.Alias, x => x.ObjetBinded.Alias)!.IsSelected = true;
                champTableVM.IsSelected = true;
            }
        }

        /// <summary>
        /// A table qualifies only if it has a visible field, the model allows adding it, the
        /// destination's expression reads none of its fields, and no join refers to it as Table1 or
        /// Table2.
        /// </summary>
        private Boolean CanDrop(Table table) => table.Champs.Any(x => x.IsVisible) && 
            this._constructionModeleVM.EstAutoriseAAjouterTable(table) &&
            !this.IsTableInDest(table) &&
            !this._constructionModeleVM.Jointures.Any(x => x.ObjetBinded.Table1Id == table.Identifiant || x.ObjetBinded.Table2Id == table.Identifiant);

        /// <summary>
        /// Whether a field that the destination's expression reads belongs to the table.
        /// </summary>
        private Boolean IsTableInDest(Table table)
        {
            List<Champ> champs = new List<Champ>();
            (this._champDestinationVM.ObjetBinded as Champ)?.RemplirChampUtilise(champs, this._constructionModeleVM.ObjetBinded);
            return champs.Any(x => x.Owner == table);
        }

        private void _selecteurTable_SelectionChanged(object? sender, SelectionEventArgs e)
        {
            // The scroll is queued on the dispatcher so it runs after this handler has finished
            // updating the lists.
            this.tableListBox.Dispatcher.BeginInvoke(this.ScrollTable);

            // Cleared on every change, so a deselected table leaves the field list empty.
            this.Champs.Clear();

            if (this._selecteurTable.SelectedItem is not null)
            {
                if (string.IsNullOrEmpty(this.TexteRecherche))
                {
                    this.Champs.AddRange(this._selecteurTable.SelectedItem.Champs);
                }
                else
                {
                    this.Champs.AddRange(this._selecteurTable.SelectedItem.Champs.Where(x => x.Nom.Contains(this.TexteRecherche, StringComparison.OrdinalIgnoreCase)));
                }
            }
        }

        private void _selecteurChamp_SelectionChanged(object? sender, SelectionEventArgs e)
        {
            this.ChampIntoView = this._selecteurChamp.SelectedItem;

            // The full list is used so tables hidden by the filter also refresh HasChampSelected.
            foreach (TableViewModel tableVM in this._tablesNonFiltrees)
            {
                tableVM.OnPropertyChanged(nameof(tableVM.HasChampSelected));
            }
        }

        private void ScrollTable()
        {
            // Forces a layout pass so ScrollIntoView can find the container of a newly added item.
            this.tableListBox.UpdateLayout();
            if (this._selecteurTable.SelectedItem is not null)
            {
                this.tableListBox.ScrollIntoView(this._selecteurTable.SelectedItem);
            }
        }
    }
}
