/*
 * Base view model for an item of a local field tree, wrapping a ChampBase model together with its
 * file configuration and a link to its enclosing group. Setting Parent keeps the model's own
 * parent in step with the view model tree. The name, rename buffer and edit flag raise change
 * notifications using names resolved once in the static constructor. Explicit interface members
 * expose the parent and the expand state to bring-into-view logic.
 */
using System;
using System.Linq.Expressions;
using MyCore.FW.Helper;
using MyCore.FW.Utils;
using GalroVik.FW.Interface;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele.Interface;

namespace MyKernel.RUI.VueModele
{
  public abstract class ChampBaseLocalBaseVM : SelectedBaseVM<ChampBase>, IChampBaseVM<ChampBase>, MyKernel.BI.BI.Interface.INom, IMyCompositeVM<ChampBaseLocalBaseVM, ChampGroupeLocalVM, MyObservableChampLocalCollection>, IElementBringIntoView
  {
    #region Attributs

    private readonly ConfigurationFichierBaseVM _configurationLocale;
    /// <summary>
    /// Enclosing group in the tree; null for a top-level item.
    /// </summary>
    private ChampGroupeLocalVM _parent;
    #region Noms des propriétés pour appel du OnPropertyChange
    private static readonly string _nomPropertyParent;
    private static readonly string _nomPropertyNom;
    private static readonly string _nomNomEnCoursRenommage;
    private static readonly string _nomIsInEdition;
    /// <summary>
    /// Held only by the view model; nothing here copies it into the model's name.
    /// </summary>
    private string _nomEnCoursRenommage;
    private bool _isInEdition;
    #endregion //Noms des propriétés pour l'appel du OnPropertyChange

    #endregion //Attributs

    #region Constructeurs et méthodes liés aux constructeurs

    protected ChampBaseLocalBaseVM(ChampBase item, ConfigurationFichierBaseVM configurationLocale, ISelecteur selecteur, ChampGroupeLocalVM parent)
      : base(item, selecteur)
    {
      _configurationLocale = configurationLocale;

      // Goes through the property setter rather than the field so the wrapped model's parent is
      // linked at construction too.
      Parent = parent;
    }

    static ChampBaseLocalBaseVM()
    {
      Expression<Func<ChampBaseLocalBaseVM, ChampGroupeLocalVM>> experssionGetNomPropertyParent = NumClient => NumClient.Parent;
      _nomPropertyParent = ReflexionHelper<ChampBaseLocalBaseVM>.GetNomMembreAvecAjout(experssionGetNomPropertyParent);

      Expression<Func<ChampBaseLocalBaseVM, string>> experssionGetNomNom = NumClient => NumClient.Nom;
      _nomPropertyNom = ReflexionHelper<ChampBaseLocalBaseVM>.GetNomMembreAvecAjout(experssionGetNomNom);

      Expression<Func<ChampBaseLocalBaseVM, string>> experssionGetNomNomEnCoursRenommage = NumClient => NumClient.NomEnCoursRenommage;
      _nomNomEnCoursRenommage = ReflexionHelper<ChampBaseLocalBaseVM>.GetNomMembreAvecAjout(experssionGetNomNomEnCoursRenommage);

      Expression<Func<ChampBaseLocalBaseVM, bool>> experssionGetNomIsInEdition = NumClient => NumClient.IsInEdition;
      _nomIsInEdition = ReflexionHelper<ChampBaseLocalBaseVM>.GetNomMembreAvecAjout(experssionGetNomIsInEdition);
    }
    #endregion //Constructeurs

    #region Proprietés

    public ConfigurationFichierBaseVM ConfigurationLocale => _configurationLocale;

    #region Proprietés TreeList
    /// <summary>
    /// Le Parent ChampGroupeVM est utilisé par La TreeList
    /// </summary>
    public ChampGroupeLocalVM Parent
    {
      get => _parent;
      internal set
      {
        _parent = value;
        // Mirrors the tree link on the model: the model's parent becomes the parent group's bound
        // ChampGroupe, or null when the new parent is null.
        ObjetBinded.Parent = _parent?.ObjetBinded;
        OnPropertyChanged(_nomPropertyParent);
      }
    }
    #endregion

    #region Proprieté IMyComposite

    IMyGroupe IMyComposite.Parent => Parent;

    #endregion IMyComposite

    #region Proprietés Nom

    public virtual string Nom
    {
      get => ObjetBinded.Nom;
      set
      {
        // Writes and notifies only on a real change, so assigning the current name raises no
        // event.
        if (value != ObjetBinded.Nom)
        {
          ObjetBinded.Nom = value;
          OnPropertyChanged(_nomPropertyNom);
        }
      }
    }

    public string NomEnCoursRenommage
    {
      get => _nomEnCoursRenommage;
      set
      {
        // Notifies on every assignment, even when the value is unchanged; the same holds for
        // IsInEdition.
        _nomEnCoursRenommage = value;
        OnPropertyChanged(_nomNomEnCoursRenommage);
      }
    }
  
    public bool IsInEdition
    {
      get => _isInEdition;
      set
      {
        _isInEdition = value;
        OnPropertyChanged(_nomIsInEdition);
      }
    }

    public string Identifiant => ObjetBinded.Identifiant;
    #endregion //Proprietés Nom

    #region IElementBringIntoView

    /// <summary>
    /// Returning the parent lets bring-into-view code walk up the tree group by group until it
    /// reaches a null parent at the top.
    /// </summary>
    IElementBringIntoView IElementBringIntoView.ParentBringIntoView => Parent;

    bool IElementBringIntoView.IsExpanded
    {
      // Setter only: an expand request for bring-into-view is routed to IsOuvert.
      set => IsOuvert = value;
    }

    #endregion

    #endregion //Proprietes
  }
}
