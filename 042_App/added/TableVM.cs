using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.Vue;
using GalroVik.FW.Classe;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyCore.FW.Helper;
using MyData.RUI.VueModele.Interface;
using MyDatabase.Interface;
using MyDatabase.Interface.Struct;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Service.Requeteur;
using MyKernel.RUI.Commun;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

namespace MyData.RUI.VueModele
{
    /// <summary>
    /// A table of the model editor: its box on the diagram (position, size, open, movable), its fields' tree
    /// and the commands of its box; anchored means not movable on the diagram.
    /// </summary>
    public sealed class TableVM : SelectedBaseVM<Table>, ITableVM, ITableMapping, IModeleEtTableDWVM
    {
        private readonly ConstructionModeleVM constructionModele;
        private readonly ObservableCollectionAddRange<ChampBaseTableBaseVM> champs = new ObservableCollectionAddRange<ChampBaseTableBaseVM>();
        private readonly SelecteurMultiple<ChampBaseTableBaseVM> champSelecteur = new SelecteurMultiple<ChampBaseTableBaseVM>();
        private bool isDimension;
        private bool isFocus;
        private IElementBringIntoView elementIntoView;

        /// <summary>The warehouse table whose field groups the field moves change; null for a source table.</summary>
        IModeleEtTableDW IModeleEtTableDWVM.GetModeleEtTableDW() => ObjetBinded as IModeleEtTableDW;

        public static readonly string TitreName = ReflexionHelper<TableVM>.GetNomMembreAvecAjout(x => x.Titre);
        public static readonly string ChampsName = ReflexionHelper<TableVM>.GetNomMembreAvecAjout(x => x.Champs);
        public static readonly string ObjetTableName = ReflexionHelper<TableVM>.GetNomMembreAvecAjout(x => x.ObjetTable);
        public static readonly string LeftName = ReflexionHelper<TableVM>.GetNomMembreAvecAjout(x => x.Left);
        public static readonly string TopName = ReflexionHelper<TableVM>.GetNomMembreAvecAjout(x => x.Top);
        public static readonly string HauteurName = ReflexionHelper<TableVM>.GetNomMembreAvecAjout(x => x.Hauteur);
        public static readonly string LargeurName = ReflexionHelper<TableVM>.GetNomMembreAvecAjout(x => x.Largeur);
        public static readonly string IsVerrouilledName = ReflexionHelper<TableVM>.GetNomMembreAvecAjout(x => x.IsVerrouilled);
        public static readonly string IsDeplacableName = ReflexionHelper<TableVM>.GetNomMembreAvecAjout(x => x.IsDeplacable);
        public static readonly string IsAutoSizeName = ReflexionHelper<TableVM>.GetNomMembreAvecAjout(x => x.IsAutoSize);
        public static readonly string IsOuvertName = ReflexionHelper<TableVM>.GetNomMembreAvecAjout(x => x.IsOuvert);
        public static readonly string IsTableHeritedName = ReflexionHelper<TableVM>.GetNomMembreAvecAjout(x => x.IsTableHerited);
        public static readonly string LibelleTailleName = ReflexionHelper<TableVM>.GetNomMembreAvecAjout(x => x.LibelleTaille);
        public static readonly string IsFocusName = ReflexionHelper<TableVM>.GetNomMembreAvecAjout(x => x.IsFocus);
        public static readonly string AncrerLibererTableLibelleName = ReflexionHelper<TableVM>.GetNomMembreAvecAjout(x => x.AncrerLibererTableLibelle);
        public static readonly string AncrerLibererTableCommandName = ReflexionHelper<TableVM>.GetNomMembreAvecAjout(x => x.AncrerLibererTableCommand);
        public static readonly string AliasserCommandName = ReflexionHelper<TableVM>.GetNomMembreAvecAjout(x => x.AliasserCommand);
        public static readonly string NomTableCommandName = ReflexionHelper<TableVM>.GetNomMembreAvecAjout(x => x.NomTableCommand);
        public static readonly string ActualiserChampTableCommandName = ReflexionHelper<TableVM>.GetNomMembreAvecAjout(x => x.ActualiserChampTableCommand);
        public static readonly string VoirValeurChampCommandName = ReflexionHelper<TableVM>.GetNomMembreAvecAjout(x => x.VoirValeurChampCommand);
        public static readonly string TrierLesChampsCommandName = ReflexionHelper<TableVM>.GetNomMembreAvecAjout(x => x.TrierLesChampsCommand);
        public static readonly string ChangerSourceCommandName = ReflexionHelper<TableVM>.GetNomMembreAvecAjout(x => x.ChangerSourceCommand);
        public static readonly string OuvrirModeleSourceCommandName = ReflexionHelper<TableVM>.GetNomMembreAvecAjout(x => x.OuvrirModeleSourceCommand);
        public static readonly string VoirDonneeTableCommandName = ReflexionHelper<TableVM>.GetNomMembreAvecAjout(x => x.VoirDonneeTableCommand);
        public static readonly string SelectionnerToutCommandName = ReflexionHelper<TableVM>.GetNomMembreAvecAjout(x => x.SelectionnerToutCommand);
        public static readonly string DeselectionnerToutCommandName = ReflexionHelper<TableVM>.GetNomMembreAvecAjout(x => x.DeselectionnerToutCommand);

        /// <summary>
        /// Path of the field tree's bring-into-view element, which the table's box binds.
        /// </summary>
        public static readonly string ElementIntoViewPropertyName = ReflexionHelper<TableVM>.GetNomMembreAvecAjout(x => x.ElementIntoView);

        public TableVM(Table table, ConstructionModeleVM constructionModele, ISelecteur selecteur) : base(table, selecteur)
        {
            this.constructionModele = constructionModele;
            this.UpdateData();
        }

        #region Proprietes

        public string Nom
        {
            get => this.ObjetBinded.Nom;
            set => this.ObjetBinded.Nom = value;
        }

        public string Alias
        {
            get => this.ObjetBinded.Alias;
            set => this.ObjetBinded.Alias = value;
        }

        public string Titre => this.ObjetBinded.Alias == this.ObjetBinded.Nom ? this.ObjetBinded.Nom : this.ObjetBinded.Alias + " (" + this.ObjetBinded.Nom + ")";

        public Table Table => this.ObjetBinded;

        public Table ObjetTable => this.ObjetBinded;

        public ObservableCollectionAddRange<ChampBaseTableBaseVM> Champs => this.champs;

        public int? Haut => this.ObjetBinded.Haut;

        public int? Gauche => this.ObjetBinded.Gauche;

        public double Left
        {
            get => this.ObjetBinded.Gauche.GetValueOrDefault();
            set
            {
                this.ObjetBinded.Gauche = (int)value;
                this.OnPropertyChanged(LeftName);
            }
        }

        public double Top
        {
            get => this.ObjetBinded.Haut.GetValueOrDefault();
            set
            {
                this.ObjetBinded.Haut = (int)value;
                this.OnPropertyChanged(TopName);
            }
        }

        public int Hauteur
        {
            get => this.ObjetBinded.Hauteur;
            set
            {
                this.ObjetBinded.Hauteur = value;
                this.OnPropertyChanged(HauteurName);
                this.OnPropertyChanged(LibelleTailleName);
            }
        }

        public int Largeur
        {
            get => this.ObjetBinded.Largeur;
            set
            {
                this.ObjetBinded.Largeur = value;
                this.OnPropertyChanged(LargeurName);
                this.OnPropertyChanged(LibelleTailleName);
            }
        }

        public string LibelleTaille => this.ObjetBinded.Largeur + " x " + this.ObjetBinded.Hauteur;

        public override bool IsOuvert
        {
            get => this.ObjetBinded.IsOuvert;
            set
            {
                this.ObjetBinded.IsOuvert = value;
                this.OnPropertyChanged(IsOuvertName);
            }
        }

        public bool IsDeplacable
        {
            get => this.ObjetBinded.IsDeplacable;
            set
            {
                this.ObjetBinded.IsDeplacable = value;
                this.OnPropertyChanged(IsDeplacableName);
                this.OnPropertyChanged(nameof(IsAncree));
                this.OnPropertyChanged(AncrerLibererTableLibelleName);
            }
        }

        /// <summary>
        /// An anchored table is one that can't be moved on the diagram.
        /// </summary>
        public bool IsAncree
        {
            get => !this.IsDeplacable;
            set => this.IsDeplacable = !value;
        }

        public bool IsDimension
        {
            get => this.isDimension;
            set
            {
                this.isDimension = value;
                this.OnPropertyChanged(nameof(IsDimension));
            }
        }

        public bool IsAutoSize
        {
            get => this.ObjetBinded.IsAutoSize;
            set
            {
                this.ObjetBinded.IsAutoSize = value;
                this.OnPropertyChanged(IsAutoSizeName);
            }
        }

        /// <summary>
        /// A table inherited from a parent model is locked in the child.
        /// </summary>
        public bool IsTableHerited => this.ObjetBinded.Heritage.IsItemVerrouilled;

        public bool IsVerrouilled => this.IsTableHerited || this.constructionModele.IsVerrouilled;

        /// <summary>
        /// A table no longer in the model, kept by an undo step.
        /// </summary>
        public bool IsArchived => !this.constructionModele.ObjetBinded.Tables.Contains(this.ObjetBinded);

        public bool IsFocus
        {
            get => this.isFocus;
            set
            {
                this.isFocus = value;
                this.OnPropertyChanged(IsFocusName);
            }
        }

        public IElementBringIntoView ElementIntoView
        {
            get => this.elementIntoView;
            set
            {
                this.elementIntoView = value;
                this.OnPropertyChanged(ElementIntoViewPropertyName);
            }
        }

        public string AncrerLibererTableLibelle => this.IsAncree ? this.constructionModele.LibererLibelle : this.constructionModele.AncrerLibelle;

        #endregion

        #region Commandes

        private ICommand ancrerLibererTableCommand;
        public ICommand AncrerLibererTableCommand => this.ancrerLibererTableCommand ??= new DelegateCommand(() =>
        {
            this.constructionModele.GetGestionnaireUndoRedo().AjouterEtDo(new ChangerPropriete<TableVM, bool>(this, static (tableVM, isAncree) => tableVM.IsAncree = isAncree, this.IsAncree, !this.IsAncree, this.AncrerLibererTableLibelle));
        }, () => !this.IsVerrouilled);

        private ICommand aliasserCommand;
        public ICommand AliasserCommand => this.aliasserCommand ??= new DelegateCommand(() => this.constructionModele.RenommerCommand.Execute(null), () => !this.IsVerrouilled);

        private ICommand nomTableCommand;
        public ICommand NomTableCommand => this.nomTableCommand ??= new DelegateCommand(() => Clipboard.SetText(this.ObjetBinded.NomSQL));

        private ICommand actualiserChampTableCommand;
        public ICommand ActualiserChampTableCommand => this.actualiserChampTableCommand ??= new DelegateCommand(this.ActualiserChamps, () => !this.IsVerrouilled);

        private ICommand voirValeurChampCommand;
        public ICommand VoirValeurChampCommand => this.voirValeurChampCommand ??= new DelegateCommand(
            () => this.VoirValeursDuChamp(this.champSelecteur.SelectedItems.OfType<ChampTableVM>().First().ObjetBinded),
            () => this.champSelecteur.SelectedItems.OfType<ChampTableVM>().Count() == 1);

        public ICommand ChampDoubleClickCommand => this.VoirValeurChampCommand;

        private ICommand trierLesChampsCommand;
        public ICommand TrierLesChampsCommand => this.trierLesChampsCommand ??= new DelegateCommand(() =>
        {
            List<ChampBaseTableBaseVM> tries = this.champs.OrderBy(x => x.Nom).ToList();
            this.champs.Clear();
            this.champs.AddRange(tries);
        });

        private ICommand changerSourceCommand;
        /// <summary>
        /// After the model's source changed, the table's fields are read again from it.
        /// </summary>
        public ICommand ChangerSourceCommand => this.changerSourceCommand ??= new DelegateCommand(this.ActualiserChamps, () => !this.IsVerrouilled);

        private ICommand ouvrirModeleSourceCommand;
        /// <summary>
        /// Selects, in the project tree, the model that the table comes from.
        /// </summary>
        public ICommand OuvrirModeleSourceCommand => this.ouvrirModeleSourceCommand ??= new DelegateCommand(() =>
        {
            ProjetDataDC projet = this.constructionModele.ItemModeleDataVM.ProjetDataDC;
            ItemModeleDataVM source = ItemProjetHelper2.GetDescendants(projet.Liste).OfType<ItemModeleDataVM>().FirstOrDefault(x => x.ObjetBinded.Nom == this.ObjetBinded.GetModelName());
            if (source != null)
            {
                projet.GetSelecteurItemsProjet().Deselectionner();
                source.IsSelected = true;
            }
        });

        private ICommand voirDonneeTableCommand;
        /// <summary>
        /// Opens the data explorer on the table in the model's connection.
        /// </summary>
        public ICommand VoirDonneeTableCommand => this.voirDonneeTableCommand ??= new DelegateCommand(() =>
            this.constructionModele.ItemModeleDataVM.ProjetDataDC.DemarrerExplorateurDonnees(this.ObjetBinded.NomSQL, nameof(EnumTypeRequeteur.SQL), this.constructionModele.ObjetBinded.GetConnexionBaseDeDonneeModele(EnumTypeExecution.Normal)?.Nom));

        private ICommand selectionnerToutCommand;
        public ICommand SelectionnerToutCommand => this.selectionnerToutCommand ??= new DelegateCommand(() =>
        {
            foreach (ChampBaseTableBaseVM champ in ChampTableFilters.CreateChampVM(this.champs, false))
                champ.IsSelected = true;
        });

        private ICommand deselectionnerToutCommand;
        public ICommand DeselectionnerToutCommand => this.deselectionnerToutCommand ??= new DelegateCommand(() =>
        {
            foreach (ChampBaseTableBaseVM champ in ChampTableFilters.CreateChampVM(this.champs, false))
                champ.IsSelected = false;
        });

        #endregion

        #region Methodes

        public static explicit operator Table(TableVM tableVM) => tableVM.ObjetBinded;

        /// <summary>
        /// The owner whose fields a move within this table takes out and puts back.
        /// </summary>
        public Table GetModeleEtTableDW() => this.ObjetBinded;

        /// <summary>
        /// Rebuilds the fields' view models from the table's fields.
        /// </summary>
        public void UpdateData()
        {
            this.champs.Clear();
            this.champs.AddRange(this.ObjetBinded.Champs.Select(champ => ChampTableFilters.CreateChampVM(this.constructionModele.ObjetBinded, champ, this, null, this.champSelecteur)).ToList());
            this.OnPropertyChanged(ChampsName);
            this.OnPropertyChanged(TitreName);
        }

        /// <summary>
        /// Reads the table's fields from the database of the connection, as new fields of this table.
        /// </summary>
        public RetourAvecErreur<List<ChampBase>> ChargerChamps(string nomTable, ConnexionBaseDeDonnee connexion, BaseDeDonnee baseDeDonnee)
        {
            using RequeteurClientSQL requeteur = new RequeteurClientSQL(this.constructionModele.ItemModeleDataVM.ProjetDataDC.GetSourceProjetClient().Configuration);
            RetourAvecErreur<List<MetaChamp>> metaChamps = requeteur.GetMetaChamps(nomTable, true, true, connexion, baseDeDonnee);
            if (!metaChamps.IsOperationReussie)
            {
                return new RetourAvecErreur<List<ChampBase>>(metaChamps);
            }

            return new RetourAvecErreur<List<ChampBase>>(metaChamps.Retour
                .Select(meta => (ChampBase)new Champ(this.constructionModele.ObjetBinded.GenererIdentifiant<IChampBase>(false, this.ObjetBinded.GetPrefixeIdentifiant() + meta.Nom), meta, null, this.ObjetBinded))
                .ToList());
        }

        /// <summary>
        /// Keeps, in the new fields of the table, the names and descriptions that the user gave to its fields of the
        /// same SQL name, unless the database's names replace them.
        /// </summary>
        public void MettreAJourChamps(List<ChampTableVM> anciensChamps, List<ChampBase> nouveauxChamps, string nomTable, bool isRemplacerNoms)
        {
            foreach (Champ nouveau in nouveauxChamps.OfType<Champ>())
            {
                ChampTableVM ancien = anciensChamps.FirstOrDefault(x => x.ObjetBinded.NomSQL == nouveau.NomSQL && (x.ObjetBinded.Owner as Table)?.Nom == nomTable);
                if (ancien is null)
                {
                    continue;
                }

                if (!isRemplacerNoms)
                {
                    nouveau.Nom = ancien.ObjetBinded.Nom;
                }
                nouveau.Description = ancien.ObjetBinded.Description;
            }
        }

        private void ActualiserChamps()
        {
            ConnexionBaseDeDonnee connexion = this.constructionModele.ObjetBinded.GetConnexionBaseDeDonneeModele(EnumTypeExecution.Normal);
            List<ChampTableVM> anciensChamps = ChampTableFilters.CreateChampVM(this.champs, true).OfType<ChampTableVM>().ToList();
            RetourAvecErreur<List<ChampBase>> retour = this.ChargerChamps(this.Alias, connexion, connexion.BaseDeDonnees.First());
            if (!retour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retour, string.Empty);
                return;
            }

            this.MettreAJourChamps(anciensChamps, retour.Retour, this.Nom, false);
            this.constructionModele.GetGestionnaireUndoRedo().AjouterEtDo(new ActualiserChampsTableAction(retour.Retour, this, this.constructionModele));
        }

        /// <summary>
        /// Shows the values that the field holds in the model's database.
        /// </summary>
        public void VoirValeursDuChamp(Champ champ)
        {
            ConnexionBaseDeDonnee connexion = this.constructionModele.ObjetBinded.GetConnexionBaseDeDonneeModele(EnumTypeExecution.Normal);
            var valeurs = new ChampValueSelectionVM(this.constructionModele.ItemModeleDataVM.ProjetDataDC.GetSourceProjetClient(), this.constructionModele.ObjetBinded, connexion.BaseDeDonnees.First(), champ, null, null);
            WindowManager.ShowWindow(new Window { Content = valeurs, Title = champ.Nom, SizeToContent = SizeToContent.WidthAndHeight }, null, true, true);
        }

        /// <summary>
        /// Places the table's box; null leaves it to the diagram to find a free place.
        /// </summary>
        public void SetXY(int? x, int? y)
        {
            this.ObjetBinded.Gauche = x;
            this.ObjetBinded.Haut = y;
            this.SetChampPositionGauche();
            this.SetChampPosition();
        }

        public void Positionner(int? x, int? y) => this.SetXY(x, y);

        /// <summary>
        /// Whether the table carries a drop height, for which the free place is searched below.
        /// </summary>
        public bool HasHaut() => this.ObjetBinded.Haut.HasValue;

        /// <summary>
        /// Places the table's box at the free place that the diagram found.
        /// </summary>
        public void Placer(int x, int y) => this.SetXY(x, y);

        /// <summary>
        /// The box's top changed: the box and the joins drawn to its fields move.
        /// </summary>
        /// <summary>
        /// Shows the table's name, alias and title again after a rename.
        /// </summary>
        public void MiseAJourAffichageTableau()
        {
            this.OnPropertyChanged(nameof(Nom));
            this.OnPropertyChanged(nameof(Alias));
            this.OnPropertyChanged(TitreName);
        }

        public void SetChampPosition() => this.OnPropertyChanged(TopName);

        public void SetChampPositionGauche() => this.OnPropertyChanged(LeftName);

        #endregion
    }
}
