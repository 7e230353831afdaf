/*
 * A report filter view model built on FiltreZoneVM, with two condition slots. Each slot offers
 * spreadsheet zones, drop-down lists, prompts and condition lists. The constructor creates the
 * collections, sorts their default views by name, and puts any condition stored as "new at
 * execution" back into the collection matching its zone type, marked as selected. Per-slot flags
 * record which kind of source is active. Adding a zone goes through LancerAjoutZone, which mutes
 * spreadsheet element events while AjouterZone lets the user pick or name a range and then reloads
 * the zones. Undo/redo objects share one zone history list with this instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele.Regles;
using MyCore.FW.Helper;
using GalroVik.FW.Classe;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;
using MyKernel.RUI.Commun;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.RUI.Vue.UserControls.TreeView.Command;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Menu;
using MyException.FW.Classe;

internal sealed partial class ReportZoneFilter : FiltreZoneVM
{
    /// <summary>
    /// The parent kept with its concrete type; the same object is also passed to the base
    /// constructor and used there as Parent.
    /// </summary>
    private readonly FiltreReportVM2 _filtreReportVM;
    /// <summary>
    /// Handed to RegleNomZone so that a name typed for a new zone is checked against these names.
    /// </summary>
    private readonly Func<IEnumerable<string>> _getNomsZones;
    /// <summary>
    /// Created empty here and passed by reference to each FilterSettingsUndoRedo, so all of those
    /// objects work on this one list of type and zone pairs.
    /// </summary>
    private readonly List<(EnumZone TypeZone, NommableValeurZoneVM Zone)> _historiqueZones;

	#region Noms de membres pour la vue
	//Reflexion sur les noms de membres
	private static readonly string _HeaderListesName = ReflexionHelper<ReportZoneFilter>.GetNomMembreAvecAjout(v => v.HeaderListes);
	/// <summary>
	/// Member names are read by reflection from property lambdas, so the names given to
	/// OnPropertyChanged follow the properties if they are renamed.
	/// </summary>
	private static readonly string _HeaderInvitesName = ReflexionHelper<ReportZoneFilter>.GetNomMembreAvecAjout(v => v.HeaderInvites);
	private static readonly string _IsDeroulantesSelectedName = ReflexionHelper<ReportZoneFilter>.GetNomMembreAvecAjout(v => v.IsDeroulantesSelected);
	private static readonly string _IsInvitesSelectedName = ReflexionHelper<ReportZoneFilter>.GetNomMembreAvecAjout(v => v.IsInvitesSelected);
	private static readonly string _IsDeroulantes2SelectedName = ReflexionHelper<ReportZoneFilter>.GetNomMembreAvecAjout(v => v.IsDeroulantes2Selected);
	private static readonly string _IsInvites2SelectedName = ReflexionHelper<ReportZoneFilter>.GetNomMembreAvecAjout(v => v.IsInvites2Selected);
	#endregion // Noms de membres pour la vue

	#region Champs

    /// <summary>
    /// Slot 1 and slot 2 each have their own condition, drop-down and prompt collections; the zone
    /// collections Zones1 and Zones2 come from the base class.
    /// </summary>
    private readonly ObservableCollection<NommableValeurZoneVM> _listeConditions1;
    private readonly ObservableCollection<NommableValeurZoneVM> _listeDeroulantes1;
    private readonly ObservableCollection<NommableValeurZoneVM> _invites1;
    /// <summary>
    /// These flags, together with the base class's zone flags, record which kind of source is
    /// active in each slot.
    /// </summary>
    private bool _isDeroulantesSelected;
    private bool _isInvitesSelected;
    private readonly ObservableCollection<NommableValeurZoneVM> _listeConditions2;
    private readonly ObservableCollection<NommableValeurZoneVM> _listeDeroulantes2;
    private readonly ObservableCollection<NommableValeurZoneVM> _invites2;
    private bool _isDeroulantes2Selected;
    private bool _isInvites2Selected;
    /// <summary>
    /// Set once in the constructor; in page mode the prompt and zone headers use different texts.
    /// </summary>
    private readonly bool _isPage;

    #endregion // Champs

    //Constructeurs

    #region Constructeur
    internal ReportZoneFilter(FiltreReport filtre, FiltreReportVM2 parent, ElementsTableur elementsTableur, bool isPage,
         Func<IEnumerable<string>> getNomsZones)
        : base(filtre, parent, elementsTableur, false)
    {
        _filtreReportVM = parent;
        _getNomsZones = getNomsZones;
        _isPage = isPage;
        _listeDeroulantes1 = new ObservableCollection<NommableValeurZoneVM>();
        // Adding a SortDescription on NomName to the default collection view makes bound controls
        // list items by name without reordering the underlying collection; each collection below
        // gets the same treatment.
        CollectionViewSource.GetDefaultView(ListeDeroulantes1 as IEnumerable).SortDescriptions.Add(new SortDescription(NommableValeurZoneVM.NomName, ListSortDirection.Ascending));
        _listeDeroulantes2 = new ObservableCollection<NommableValeurZoneVM>();
        CollectionViewSource.GetDefaultView(ListeDeroulantes2 as IEnumerable).SortDescriptions.Add(new SortDescription(NommableValeurZoneVM.NomName, ListSortDirection.Ascending));
        _invites1 = new ObservableCollection<NommableValeurZoneVM>();
        CollectionViewSource.GetDefaultView(Invites1 as IEnumerable).SortDescriptions.Add(new SortDescription(NommableValeurZoneVM.NomName, ListSortDirection.Ascending));
        _invites2 = new ObservableCollection<NommableValeurZoneVM>();
        CollectionViewSource.GetDefaultView(Invites2 as IEnumerable).SortDescriptions.Add(new SortDescription(NommableValeurZoneVM.NomName, ListSortDirection.Ascending));

        _listeConditions1 = new ObservableCollection<NommableValeurZoneVM>();
        CollectionViewSource.GetDefaultView(ListeConditions1 as IEnumerable).SortDescriptions.Add(new SortDescription(NommableValeurZoneVM.NomName, ListSortDirection.Ascending));
        _listeConditions2 = new ObservableCollection<NommableValeurZoneVM>();
        CollectionViewSource.GetDefaultView(ListeConditions2 as IEnumerable).SortDescriptions.Add(new SortDescription(NommableValeurZoneVM.NomName, ListSortDirection.Ascending));

        _historiqueZones = new List<(EnumZone TypeZone, NommableValeurZoneVM Zone)>();

        // A condition created at execution is rebuilt from the stored title, zone, default value,
        // selectable values and display flags, and bound to SelecteurZone1. If TypeZone1 matches
        // none of the three cases, the zone goes into no collection but is still marked selected.
        if (filtre.IsNouvelleCondition1Execution)
        {
            NommableValeurZoneVM nouvelleZone1 = new NommableValeurZoneVM(filtre.TitreNouvelleCondition1Execution, filtre.Zone1, filtre.Valeur1ParDefaut, filtre.ValeursSelectionnableNouvelleInvite1, filtre.IsAfficherValeurTout1, filtre.IsAfficherValeurVide1, filtre.IsRafraichirAutoInvite1, SelecteurZone1);

            switch (filtre.TypeZone1)
            {
                case EnumZone.Zone:
                    Zones1.Add(nouvelleZone1);
                    break;
                case EnumZone.Invite:
                    Invites1.Add(nouvelleZone1);
                    break;
                case EnumZone.Deroulante:
                    ListeDeroulantes1.Add(nouvelleZone1);
                    break;
            }

            // TypeZone1 is compared with each kind, so at most one flag ends up true; for example,
            // Invite gives false, false, true.
            nouvelleZone1.IsSelected = true;
            // Backing fields are written directly, so no change notifications are raised while the
            // object is still being built.
            _IsZonesSelected = filtre.TypeZone1 == EnumZone.Zone;
            _isDeroulantesSelected = filtre.TypeZone1 == EnumZone.Deroulante;
            _isInvitesSelected = filtre.TypeZone1 == EnumZone.Invite;
        }

        // Slot 2 is restored in the same way from its own stored values and bound to
        // SelecteurZone2.
        if (filtre.IsNouvelleCondition2Execution)
        {
            NommableValeurZoneVM nouvelleZone2 = new NommableValeurZoneVM(filtre.TitreNouvelleCondition2Execution, filtre.Zone2, filtre.Valeur2ParDefaut, filtre.ValeursSelectionnableNouvelleInvite2, filtre.IsAfficherValeurTout2, filtre.IsAfficherValeurVide2, filtre.IsRafraichirAutoInvite2, SelecteurZone2);

            switch (filtre.TypeZone2)
            {
                case EnumZone.Zone:
                    Zones2.Add(nouvelleZone2);
                    break;
                case EnumZone.Invite:
                    Invites2.Add(nouvelleZone2);
                    break;
                case EnumZone.Deroulante:
                    ListeDeroulantes2.Add(nouvelleZone2);
                    break;
            }

            nouvelleZone2.IsSelected = true;
            _IsZones2Selected = filtre.TypeZone2 == EnumZone.Zone;
            _isDeroulantes2Selected = filtre.TypeZone2 == EnumZone.Deroulante;
            _isInvites2Selected = filtre.TypeZone2 == EnumZone.Invite;
        }

        // Refreshes the zone and prompt links using the zone names stored on the filter.
        DispatcherActualiserRafraichissementZoneAssocieInvite1(filtre.Zone1, filtre.Zone2);

        // The rule is created only after the collections are filled, and it receives the parent
        // cast to FiltreReportVM2.
        RegleFiltreZone = new FiltreZoneRule((FiltreReportVM2)Parent, this);
        Regles.Add(RegleFiltreZone);
    }
    #endregion // Constructeur

    #region Proprietes

    #region HeaderListes
    /// <summary>
    /// The count shows slot 1's drop-down lists only.
    /// </summary>
    public string HeaderListes => string.Format(MyTranslation.FW.Traduction.rs_ListeDeroulanteX, ListeDeroulantes1.Count);
    #endregion // HeaderListes

    #region HeaderInvites
    /// <summary>
    /// In page mode the header uses the free-entry text instead of the prompt text; both show how
    /// many prompts slot 1 has.
    /// </summary>
    public string HeaderInvites => string.Format(IsPage ? MyTranslation.FW.Traduction.rs_SaisieLibreX : MyTranslation.FW.Traduction.rs_InviteX, Invites1.Count);
    #endregion // HeaderInvites

    #region ListeConditions1
    public ObservableCollection<NommableValeurZoneVM> ListeConditions1 => _listeConditions1;
    #endregion // ListeConditions1

    #region ListeDeroulantes1
    public ObservableCollection<NommableValeurZoneVM> ListeDeroulantes1 => _listeDeroulantes1;
    #endregion // ListeDeroulantes1

    #region Invites1
    public ObservableCollection<NommableValeurZoneVM> Invites1 => _invites1;
    #endregion // Invites1

    #region IsDeroulantesSelected

    /// <summary>
    /// Setting this flag does not clear the other two. It raises notifications for all three slot 1
    /// flags so that bindings to the group refresh together.
    /// </summary>
    public bool IsDeroulantesSelected
    {
        get { return _isDeroulantesSelected; }
        set
        {
            _isDeroulantesSelected = value;
            OnPropertyChanged(_IsZonesSelectedName);
            OnPropertyChanged(_IsDeroulantesSelectedName);
            OnPropertyChanged(_IsInvitesSelectedName);
        }
    }

    #endregion // IsDeroulantesSelected
    #region IsInvitesSelected

    public bool IsInvitesSelected
    {
        get { return _isInvitesSelected; }
        set
        {
            _isInvitesSelected = value;
            OnPropertyChanged(_IsZonesSelectedName);
            OnPropertyChanged(_IsDeroulantesSelectedName);
            OnPropertyChanged(_IsInvitesSelectedName);
        }
    }

    #endregion // IsInvitesSelected


    /// <summary>
    /// When a slot 2 item is selected, each flag is set by which collection holds that item; an
    /// item found in none of them leaves all three false. A null selection leaves the flags as they
    /// were. The formula is recalculated only if the parent has a field selected.
    /// </summary>
    protected override void SelecteurZone2OnSelectionChanged(object sender, SelectionEventArgs args)
    {
        if (SelecteurZone2.SelectedItem != null)
        {
            IsZones2Selected = Zones2.Contains(SelecteurZone2.SelectedItem);
            IsDeroulantes2Selected = ListeDeroulantes2.Contains(SelecteurZone2.SelectedItem);
            IsInvites2Selected = Invites2.Contains(SelecteurZone2.SelectedItem);
        }

        // Si la zone de condition filtre n'est pas indéfinie on calcule
        if (Parent.SelectedChamp != null)
            Parent.CalculerFormule();
    }

    #region ListeConditions2
    public ObservableCollection<NommableValeurZoneVM> ListeConditions2 => _listeConditions2;
    #endregion // ListeConditions2

    #region ListeDeroulantes2
    public ObservableCollection<NommableValeurZoneVM> ListeDeroulantes2 => _listeDeroulantes2;
    #endregion // ListeDeroulantes2

    #region Invites2
    public ObservableCollection<NommableValeurZoneVM> Invites2 => _invites2;
    #endregion // Invites2

    #region OnPropertyChanged

    /// <summary>
    /// Called when the base class changes IsZones2Selected; it notifies all three slot 2 flags, the
    /// same way the setters below do.
    /// </summary>
    protected override void IsZones2SelectedOnPropertyChanged()
    {
        OnPropertyChanged(_IsZones2SelectedName);
        OnPropertyChanged(_IsDeroulantes2SelectedName);
        OnPropertyChanged(_IsInvites2SelectedName);
    }

    #endregion // OnPropertyChanged

    #region IsDeroulantes2Selected

    /// <summary>
    /// Like the slot 1 setters, this one stores its own value and notifies the whole slot 2 group.
    /// </summary>
    public bool IsDeroulantes2Selected
    {
        get { return _isDeroulantes2Selected; }
        set
        {
            _isDeroulantes2Selected = value;
            OnPropertyChanged(_IsZones2SelectedName);
            OnPropertyChanged(_IsDeroulantes2SelectedName);
            OnPropertyChanged(_IsInvites2SelectedName);
        }
    }

    #endregion // IsDeroulantes2Selected
    #region IsInvites2Selected

    public bool IsInvites2Selected
    {
        get { return _isInvites2Selected; }
        set
        {
            _isInvites2Selected = value;
            OnPropertyChanged(_IsZones2SelectedName);
            OnPropertyChanged(_IsDeroulantes2SelectedName);
            OnPropertyChanged(_IsInvites2SelectedName);
        }
    }
    #endregion // IsInvites2Selected

    /// <summary>
    /// Read by the header properties to choose between page-mode and prompt wording.
    /// </summary>
    public bool IsPage => _isPage;

    #endregion // Proprietes

    #region Commandes

    #region AjouterZone1Command

    /// <summary>
    /// Each command is created the first time it is read and cached in its backing field
    /// afterwards.
    /// </summary>
    public ICommand AjouterZone1Command => _ajouterZone1Command ??= new DelegateCommand(AjouterZone1);
    private ICommand _ajouterZone1Command;

    #endregion // AjouterZone1Command

    #region AjouterZone2Command

    public ICommand AjouterZone2Command => _ajouterZone2Command ??= new DelegateCommand(AjouterZone2);
    private ICommand _ajouterZone2Command;

    #endregion // AjouterZone2Command

    #region AjouterListDeroulante1Command

    /// <summary>
    /// The drop-down and prompt add commands of both slots share one CanExecute check.
    /// </summary>
    public ICommand AjouterListDeroulante1Command => _ajouterListDeroulante1Command ??= new DelegateCommand(AjouterListDeroulante1, CanExecuteAjouterNouvelleListeOuInvite);
    private ICommand _ajouterListDeroulante1Command;

    #endregion // AjouterListDeroulante1Command

    #region AjouterListDeroulante2Command

    public ICommand AjouterListDeroulante2Command => _ajouterListDeroulante2Command ??= new DelegateCommand(AjouterListDeroulante2, CanExecuteAjouterNouvelleListeOuInvite);
    private ICommand _ajouterListDeroulante2Command;

    #endregion // AjouterListDeroulante2Command

    #region AjouterInvite1Command

    public ICommand AjouterInvite1Command => _ajouterInvite1Command ??= new DelegateCommand(AjouterInvite1, CanExecuteAjouterNouvelleListeOuInvite);
    private ICommand _ajouterInvite1Command;

    #endregion // AjouterInvite1Command

    #region AjouterInvite2Command
    public ICommand AjouterInvite2Command => _ajouterInvite2Command ??= new DelegateCommand(AjouterInvite2, CanExecuteAjouterNouvelleListeOuInvite);
    private ICommand _ajouterInvite2Command;

    #endregion // AjouterInvite2Command

    #region SupprimerCommand

    /// <summary>
    /// Takes the clicked item as a typed command parameter.
    /// </summary>
    public ICommand SupprimerCommand => _supprimerCommand ??= new DelegateCommand<NommableValeurZoneVM>(Supprimer);
    private ICommand _supprimerCommand;

    #endregion // SupprimerCommand

    #region EditerCommand

    public ICommand EditerCommand => _editerCommand ??= new DelegateCommand<NommableValeurZoneVM>(Editer);
    private ICommand _editerCommand;

    #endregion // EditerCommand
	#endregion // Commandes

	//Methodes

	#region Methodes

	#region HeaderConditions
	public string HeaderConditions => string.Format(MyTranslation.FW.Traduction.rs_ListeConditions, ListeConditions1.Count);
	#endregion

	#region HeaderConditions2
	/// <summary>
	/// Same format as HeaderConditions, but counts slot 2's condition list.
	/// </summary>
	public string HeaderConditions2 => string.Format(MyTranslation.FW.Traduction.rs_ListeConditions, ListeConditions2.Count);
	#endregion

	#region HeaderZones

	/// <summary>
	/// In page mode the header shows the Zones1 count with the list text; otherwise the base header
	/// is used.
	/// </summary>
	public override string HeaderZones => IsPage ? string.Format(MyTranslation.FW.Traduction.rs_ListeX, Zones1.Count) : base.HeaderZones;
    #endregion // HeaderZones

    #region LancerAjoutZone

    /// <summary>
    /// The spreadsheet element handlers are detached for the whole add, so the reloads it triggers
    /// do not reach them. The finally block reattaches them after every outcome, including early
    /// returns and exceptions.
    /// </summary>
    private async void LancerAjoutZone(bool isPremiereZone)
    {
        try
        {
            if (_ElementsTableur != null)
            {
                _ElementsTableur.ElementsChanged -= ElementsTableurOnElementsChanged;
                _ElementsTableur.EtatChargementChanged -= ElementsTableurOnEtatChargementChanged;
            }

            await AjouterZone(isPremiereZone);
        }
        finally
        {
            if (_ElementsTableur != null)
            {
                _ElementsTableur.ElementsChanged += ElementsTableurOnElementsChanged;
                _ElementsTableur.EtatChargementChanged += ElementsTableurOnEtatChargementChanged;
            }
        }
    }
    #endregion // LancerAjoutZone

    #region ChargerZonesTableur

    /// <summary>
    /// Raises the loading flag while zones and sheets are read with a new CommentaireReader, then
    /// refreshes the prompt links without passing any zone names.
    /// </summary>
    private async Task ChargerZonesTableur()
    {
        IsChargementZoneEnCours = true;
        CommentaireReader commentaireReader = new CommentaireReader();
        await _ElementsTableur.RecupererZonesEtFeuillesTableurTaskAsync(commentaireReader);
        IsChargementZoneEnCours = false;
        DispatcherActualiserRafraichissementZoneAssocieInvite1((string)null, null);
    }
    #endregion // ChargerZonesTableur

    #region AjouterZone

    /// <summary>
    /// Opens a spreadsheet connection that the using statement disposes on every exit, then shows a
    /// range picker. A picked named range is used as it is. A plain range must first be named by
    /// the user, and that name is assigned on the spreadsheet. In both cases the zones are reloaded
    /// if needed and the chosen name is passed to the refresh for the slot given by isPremiereZone.
    /// </summary>
    private async Task AjouterZone(bool isPremiereZone)
    {
        //connexion au tableur
        using RetourAvecErreurDisposable<TableurBase> connexion = FabriqueTableur.SeConnecter(TableurRUI.TableurPourExecution, default(MyTableur.FW.FW.MyEnum.EnumFiger), true, false);

        // If the connection fails, the error is shown and the method returns before the active
        // cell and main window are restored.
        if (!connexion.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(connexion);
            return;
        }

        // The active cell is saved before focus moves to the spreadsheet, so it can be reselected
        // at the end.
        IMyRange celluleActive = connexion.Retour.GetCelluleActiveBasique();
        connexion.Retour.SetFocus();
        connexion.Retour.AfficherTableur();

        string plageInitiale = string.Empty;

        FormPlageExcel fenetre = new FormPlageExcel(connexion.Retour, plageInitiale, false);

        // A false result means the picker was cancelled; nothing changes, but the cell and window
        // are still restored.
        if (WindowManager.ShowWindow(fenetre))
        {
            // A non-null SelectedZone means an existing named range was chosen. The zones are
            // reloaded only if no entry in the slot's zone list has that name; if Zones1 already
            // holds a zone with that name, the reload is skipped.
            if (fenetre.SelectedZone != null)
            {
                // check if named range on the spreadsheet
                IsZonesSelected = true;
                if (isPremiereZone)
                {
                    if (_ElementsTableur != null
                        && Zones1.All(v => v.Nom != fenetre.SelectedZone.Valeur.Nom))
                    {
                        // recharge les zones du tableur
                        await ChargerZonesTableur();
                    }
                    // Refreshes slot 1 with its zone list and the chosen name.
                    DispatcherActualiserRafraichissementZoneAssocieInvite1(Zones1, fenetre.SelectedZone.Valeur.Nom);
                }
                else
                {
                    if (_ElementsTableur != null
                        && Zones2.All(v => v.Nom != fenetre.SelectedZone.Valeur.Nom))
                    {
                        // recharge les zones du tableur
                        await ChargerZonesTableur();
                    }
                    // Refreshes slot 2 with its zone list and the chosen name.
                    DispatcherActualiserRafraichissementZoneAssocieInvite1(Zones2, fenetre.SelectedZone.Valeur.Nom);
                }
            }
            else //On demande a l'utilisateur de se debrouiller pour nommer la zone sur le tableur
            {
                // The rule reads isConfirme and nomZone through lambdas, so each check sees the
                // current value of these locals, not the values they had when the rule was
                // created.
                bool isConfirme = false;
                string nomZone = MyTranslation.FW.Traduction.rs_NomZone;
                RegleNomZone regleNomZone = new RegleNomZone(() => isConfirme, () => nomZone, _ElementsTableur, true, _getNomsZones);

                // The dialog repeats while the name breaks the rule and the user keeps confirming.
                // Cancelling sets isValide to false and ends the loop. Whenever the rule is
                // broken, its description is added below the question.
                string question = string.Format(MyTranslation.FW.Traduction.rs_QuelEstLeNomDeLaZone, fenetre.Plage);
                bool isValide;
                do
                {
                    string message = question;

                    if (regleNomZone.IsRespected == false)
                    {
                        message += Environment.NewLine + Environment.NewLine + regleNomZone.Description;
                    }

                    // The out parameter overwrites nomZone each time, and that is the value the
                    // rule checks next.
                    isValide = Prompt.ShowInputDialog(message, MyTranslation.FW.Traduction.rs_Zone, MyTranslation.FW.Traduction.rs_NomZone, out nomZone, null, null);
                    isConfirme = true;
                    regleNomZone.Verifier();
                } while (!regleNomZone.IsRespected && isValide == true);
                // Runs right after the loop on every path, before any return below.
                regleNomZone.DetachElementsChanged();

                if (isValide)
                {
                    // The connection is tested again after the dialogs; if that fails, the error
                    // is shown and no name is assigned.
                    RetourAvecErreur retourTest = connexion.Retour.TestConnexionTableur();
                    if (!retourTest.IsOperationReussie)
                    {
                        Prompt.ShowRetourAvecErreur(retourTest);
                        return;
                    }

                    // Gives the range the user picked the validated name.
                    connexion.Retour.AffecterZone(connexion.Retour.GetRange(fenetre.Plage), nomZone, true, false, false);

                    // Reloads the zones so the newly named range appears in the lists.
                    if (_ElementsTableur != null)
                    {
                        // recharge les zones du tableur
                        await ChargerZonesTableur();
                    }

                    IsZonesSelected = true;

                    if (isPremiereZone)
                    {
                        DispatcherActualiserRafraichissementZoneAssocieInvite1(Zones1, nomZone);
                    }
                    else
                    {
                        DispatcherActualiserRafraichissementZoneAssocieInvite1(Zones2, nomZone);
                    }
                    // Notifies the zone header, since its count may have changed.
                    OnPropertyChanged(_HeaderZonesName);
                }
            }
        }

        // Reached after a confirmed pick, a cancelled picker or a cancelled name dialog, but not
        // after the early returns on connection failure.
        celluleActive?.Selectionner();

        Application.Current.MainWindow?.Activate();
    }
    #endregion // AjouterZone

    #region Methodes Undo/Redo

    //commandes undo/redo
    //-Modifier
    public override UndoRedoBase CreerUndoRedoPourModification(FiltreVM filtre)
    {
        // Each undo/redo object receives this instance and the shared zone history list.
        return new FilterSettingsUndoRedo(filtre, this, _historiqueZones);
    }
	#endregion // Methodes Undo/Redo

	#endregion // Methodes
}
