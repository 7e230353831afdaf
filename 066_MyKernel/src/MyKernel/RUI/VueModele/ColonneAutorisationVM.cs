/*
 * Represents one column of an authorisation grid, for a single user or group, attached to a parent
 * band. Its header is the user's name. Changing its visibility raises a change notice and asks the
 * parent band's owner to refresh its expanded state. NomDelivery combines the parent and column
 * headers into a path.
 */
using MyCore.FW.Interface;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Configuration;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.Tableur;

namespace MyKernel.RUI.VueModele;

public sealed class ColonneAutorisationVM : VueModeleBase, IDelivery
{
  #region Variables
  readonly IUtilisateurBaseVM _utilisateurBaseVm;
  BandeAutorisationBaseVM _parent;
  private bool _isColonneVisible;
  private readonly bool _isMasquerHeaderColonne;
  #endregion

  public ColonneAutorisationVM(IUtilisateurBaseVM utilisateurBaseVM, bool isMasquerHeaderColonne = true)
  {
    this._utilisateurBaseVm = utilisateurBaseVM;
    this._isMasquerHeaderColonne = isMasquerHeaderColonne;
    // Goes through the property setter so the change notice fires; Parent is still null here, so
    // no owner refresh happens.
    this.IsColonneVisible = isMasquerHeaderColonne;
  }

  #region Propriétés
  public IUtilisateurBaseVM UtilisateurBaseVm
  {
    get
    {
      return this._utilisateurBaseVm;
    }
  }

  public BandeAutorisationBaseVM Parent
  {
    get
    {
      return this._parent;
    }
    set
    {
      this._parent = value;
    }
  }

  public string Header
  {
    get
    {
      return this.UtilisateurBaseVm?.Nom;
    }
  }

  public bool IsMasquerHeaderColonne
  {
    get
    {
      return this._isMasquerHeaderColonne;
    }
  }

  public bool IsGroupeBase
  {
    get
    {
      return this.UtilisateurBaseVm != null && this.UtilisateurBaseVm.IsGroupeBase;
    }
  }

  public bool IsUtilisateur
  {
    get
    {
      return this.UtilisateurBaseVm is UtilisateurVM;
    }
  }

  public bool IsColonneVisible
  {
    get
    {
      return this._isColonneVisible;
    }
    set
    {
      this._isColonneVisible = value;
      this.OnPropertyChanged(nameof(this.IsColonneVisible));
      // Skipped when the column has no parent or the parent has no owner.
      this.Parent?.GetBandesOwner()?.UpdateHasBandeExpanded();
    }
  }

  public bool IsFocusVisible
  {
    get
    {
      // True only with a parent whose group-management menu is visible and whose user is a
      // different object from this column's user.
      return this.Parent != null && this.Parent.IsVisibleMenuGestionGroupesUtilisateurs && this.UtilisateurBaseVm != this.Parent.UtilisateurBaseVm;
    }
  }

  /// <summary>
  /// With parent header "Groupe1" and header "User1" this gives "Groupe1-&gt;User1"; with no parent
  /// header it gives "User1"; with no header it gives "Groupe1-&gt;".
  /// </summary>
  public string NomDelivery
  {
    get
    {
      var retour = string.Empty;
      if (this.Parent != null && !string.IsNullOrEmpty(this.Parent.Header))
      {
        retour = this.Parent.Header + "->";
      }
      if (!string.IsNullOrEmpty(this.Header))
      {
        retour += this.Header;
      }
      return retour;
    }
  }
  #endregion
}
