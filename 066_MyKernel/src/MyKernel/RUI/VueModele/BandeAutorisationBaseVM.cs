/*
 * Models one band of an authorization grid: a header tied to a user or group view model, plus an
 * ordered list of child columns. The first column is left as it is, while the others are shown or
 * hidden together. Expanding or collapsing goes through the IsExpanded setter. It brackets the
 * visibility changes with the owner's ColumnsBeginUpdate and ColumnsEndUpdate, raises
 * notifications for the expander properties, then asks the owner to refresh its overall expanded
 * state. The toggle command and the expander label and symbol all derive from IsExpanded, which is
 * computed from the child columns rather than stored.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using MyCore.FW.Helper;
using MyCore.FW.Utils;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.Commun;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;

namespace MyKernel.RUI.VueModele
{
  public abstract class BandeAutorisationBaseVM : VueModeleBase, IDelivery
  {
    #region Attributs

    private readonly IUtilisateurBaseVM _utilisateurBase;
    private readonly IBandesAutorisationVMOwner _bandesOwner;
    /// <summary>
    /// Filled only through AjouterColonne; index 0 is the leading column that IsExpanded never
    /// reads or changes, so insertion order decides which column stays put.
    /// </summary>
    private readonly ObservableCollection<ColonneAutorisationVM> _childColumns;
    private readonly bool _isPremiereColonne;
    private readonly bool _isFixed;

    #region Nom des propriétés pour l'appel du OnPropertyChange
    /// <summary>
    /// Property names resolved once in the static constructor from lambda expressions, so the
    /// notification strings follow the actual property names.
    /// </summary>
    private static readonly string _nomPropertyIsExpanded;
    private static readonly string _nomPropertyLibelleExpander;
    private static readonly string _nomLibelleGestionGroupeUtilisateurVisible;
    private static readonly string _nomSymboleExpander;
    #endregion

    #region Commands

    private ICommand _ouvrirFermerCommand;

    #endregion

    #endregion

    #region Constructeurs et méthodes liés aux constructeurs

    public BandeAutorisationBaseVM(IBandesAutorisationVMOwner bandesOwner, IUtilisateurBaseVM utilisateurBaseVm, bool isPremiereColonne = false, bool isFixed = false)
    {
      _bandesOwner = bandesOwner;
      _utilisateurBase = utilisateurBaseVm;
      _isPremiereColonne = isPremiereColonne;
      _isFixed = isFixed;
      _childColumns = new ObservableCollection<ColonneAutorisationVM>();
    }

    static BandeAutorisationBaseVM()
    {
      Expression<Func<BandeAutorisationBaseVM, bool>> experssionGetNomPropertyIsExpanded = NumClient => NumClient.IsExpanded;
      _nomPropertyIsExpanded = ReflexionHelper<BandeAutorisationBaseVM>.GetNomMembreAvecAjout(experssionGetNomPropertyIsExpanded);

      Expression<Func<BandeAutorisationBaseVM, string>> experssionGetNomPropertyLibelleExpander = NumClient => NumClient.LibelleExpander;
      _nomPropertyLibelleExpander = ReflexionHelper<BandeAutorisationBaseVM>.GetNomMembreAvecAjout(experssionGetNomPropertyLibelleExpander);

      Expression<Func<BandeAutorisationBaseVM, string>> experssionGetNomLibelleGestionGroupeUtilisateurVisible = NumClient => NumClient.LibelleGestionGroupeUtilisateur;
      _nomLibelleGestionGroupeUtilisateurVisible = ReflexionHelper<BandeAutorisationBaseVM>.GetNomMembreAvecAjout(experssionGetNomLibelleGestionGroupeUtilisateurVisible);
      
      Expression<Func<BandeAutorisationBaseVM, string>> experssionGetNomSymboleExpander = NumClient => NumClient.SymboleExpander;
      _nomSymboleExpander = ReflexionHelper<BandeAutorisationBaseVM>.GetNomMembreAvecAjout(experssionGetNomSymboleExpander);
    }
    
    #endregion

    #region Properties

    public IUtilisateurBaseVM UtilisateurBaseVm => _utilisateurBase;

    internal IBandesAutorisationVMOwner GetBandesOwner() => _bandesOwner;

    public string Header => _utilisateurBase?.Nom;

    public ObservableCollection<ColonneAutorisationVM> ChildColumns => _childColumns;

    public bool IsPremiereColonne => _isPremiereColonne;

    public bool IsFixed => _isFixed;

    /// <summary>
    /// True only with at least two columns, since the first column does not count as an expandable
    /// child; with 0 or 1 column the band cannot expand.
    /// </summary>
    public bool HasEnfants => ChildColumns.Count > 1;
    
    public bool IsGroupeBase => UtilisateurBaseVm != null && UtilisateurBaseVm.IsGroupeBase;
    
    /// <summary>
    /// Hidden both for base groups and for the band marked as first column.
    /// </summary>
    public bool IsVisibleMenuGestionGroupesUtilisateurs => !IsGroupeBase && !IsPremiereColonne;

    /// <summary>
    /// Anything other than a UtilisateurVM, including a null view model, is treated as a group by
    /// the label properties.
    /// </summary>
    public bool IsUtilisateur => UtilisateurBaseVm is UtilisateurVM;

    #region Proprietes IDelivery

    public string NomDelivery => Header;

    #endregion

    #region Properties de VueModele bindées à la vue

    /// <summary>
    /// Indique si toutes les colonnes enfants de la bande sont visibles.
    /// </summary>
    public bool IsExpanded
    {
      get
      {
        if (HasEnfants)
        {
          // Expanded means every column after the first is visible; with columns A, B hidden, C
          // visible this yields false, so toggling will show all of them.
          return ChildColumns.Skip(1).All(n => n.IsColonneVisible);
        }

        return false;
      }

      set
      {
        try
        {
          // Batches the visibility changes on the owner; the matching end call sits in finally so
          // the owner is not left in update mode if a column setter throws.
          GetBandesOwner().ColumnsBeginUpdate();
          foreach (ColonneAutorisationVM childColumn in ChildColumns.Skip(1))
          {
            childColumn.IsColonneVisible = value;
          }
        }
        finally
        {
          GetBandesOwner().ColumnsEndUpdate();
          // Raised after the update ends so bindings read the final visibility of all columns; the
          // label, symbol and menu text depend on IsExpanded and are refreshed with it.
          OnPropertyChanged(_nomPropertyIsExpanded);
          OnPropertyChanged(_nomPropertyLibelleExpander);
          OnPropertyChanged(_nomLibelleGestionGroupeUtilisateurVisible);
          OnPropertyChanged(_nomSymboleExpander);
          // Runs last so the owner sees this band's new state when recomputing its own.
          GetBandesOwner().UpdateHasBandeExpanded();
        }
      }
    }

    /// <summary>
    /// Four cases: a user band gives the hide-groups text when expanded and the show-groups text
    /// when collapsed; a group band gives the hide-users text when expanded and the show-users text
    /// when collapsed.
    /// </summary>
    public string LibelleExpander => IsUtilisateur ? IsExpanded ? Traduction.rs_MasquerGroupesDeUtilisateur : Traduction.rs_AfficherGroupesDeUtilisateur : IsExpanded ? Traduction.rs_MasquerUtilisateursDuGroupe : Traduction.rs_AfficherUtilisateursDuGroupe;
    
    public string LibelleGestionGroupeUtilisateur => IsUtilisateur ? Traduction.rs_MenuGestionGroupe : Traduction.rs_MenuGestionUtilisateurs;

    public string SymboleExpander => IsExpanded ? "➖" : "➕";

    #endregion

    #endregion
    
    #region Commands

    /// <summary>
    /// Created lazily on first access and reused; it can execute only when HasEnfants is true.
    /// </summary>
    public ICommand OuvrirFermerCommand => _ouvrirFermerCommand ??= new DelegateCommand(OuvrirFermer, NotExecutableOuvrirFermerColonne);
    #endregion

    #region Méthodes publiques

    public void AjouterColonne(ColonneAutorisationVM colonne)
    {
      // Appends and then sets the column's Parent back to this band; the first column added
      // becomes the one IsExpanded leaves alone.
      ChildColumns.Add(colonne);
      colonne.Parent = this;
    }

    #endregion

    #region Méthodes privées

    #region Méthodes liées aux commandes

    private bool NotExecutableOuvrirFermerColonne()
    {
      return HasEnfants;
    }

    private void OuvrirFermer()
    {
      // Reads the computed state and writes its opposite, so a partly expanded band (IsExpanded
      // false) becomes fully expanded.
      IsExpanded = !IsExpanded;
    }

    #endregion

    #endregion
  }
}
