/*
 * View model wrapping an Attribut whose name is edited through Valeur, with flags for whether it
 * may be edited and whether it is being edited. Each setter raises a change notification using a
 * property name computed once in the static constructor. Extension information comes from an
 * ItemExtensionVM built from the attribute's InfoExtension.
 */
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

namespace MyData.RUI.VueModele;

public sealed class AttributVM : VueModeleBase<Attribut>, IItemExtensionVM
{
    public Attribut AttributValeur;
    private readonly ItemExtensionVM _itemExtensionVM;
    private static readonly string ValeurPropertyName;

    private bool _isEditable;
    private static readonly string IsEditablePropertyName;

    private bool _isEnEdition;
    private static readonly string IsEnEditionPropertyName;

    static AttributVM()
    {
        ValeurPropertyName = ReflexionHelper<AttributVM>.GetNomMembreAvecAjout(c => c.Valeur);
        IsEditablePropertyName = ReflexionHelper<AttributVM>.GetNomMembreAvecAjout(c => c.IsEditable);
        IsEnEditionPropertyName = ReflexionHelper<AttributVM>.GetNomMembreAvecAjout(c => c.IsEnEdition);
    }

    #region CONSTRUCTEUR

    internal AttributVM(Attribut attribut) : base(attribut)
    {
        AttributValeur = attribut;
        // à ce niveau on est forcément en création donc le user peut effacer ou modifier les attributs utilisateurs ajoutés
        _isEditable = true;
        // The lambda reads Valeur at each call, so the extension view model sees the current name
        // even after a rename.
        _itemExtensionVM = new ItemExtensionVM(attribut.InfoExtension, () => Valeur);
    }

    internal AttributVM(string nom) : this(new Attribut(nom)) { }

    #endregion //CONSTRUCTEUR

    public ItemExtensionVM ItemExtensionVM => _itemExtensionVM;

    #region PROPRIETES

    public string Valeur
    {
        get { return AttributValeur.Nom; }
        set
        {
            AttributValeur.Nom = value;
            OnPropertyChanged(ValeurPropertyName);
        }
    }

    public bool IsEditable
    {
        // An attribute marked as an extension is never editable, whatever _isEditable holds, so
        // setting IsEditable to true has no visible effect for it.
        get { return _isEditable && !ItemExtensionVM.IsExtension; }
        set
        {
            _isEditable = value;
            OnPropertyChanged(IsEditablePropertyName);
        }
    }

    public bool IsEnEdition
    {
        get { return _isEnEdition; }
        set
        {
            _isEnEdition = value;
            OnPropertyChanged(IsEnEditionPropertyName);
        }
    }
    #endregion
}
