/*
 * Holds the state of a product licence dialog: four text fields raise change notifications for
 * binding, and OK and cancel commands route to the class's Ok/CanOk and Annuler methods. The
 * constructor only stores a function that takes four strings and returns an ExtensionVM, for use
 * by the rest of the partial class.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using System.Linq.Expressions;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using GalroVik.FW.Classe;
using GalroVik.RUI.View;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Helper;
using MyKernel.BI.MyPreference;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Stockage.BDD.MyEnum;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.RUI.VueModele.Interface;
using MyAdministrator.RUI.VueModele;
using MyTranslation.FW;

internal sealed partial class ProduitLicenceDialogVM : VueModeleBaseDC
{
  internal ProduitLicenceDialogVM(Func<String, String, String, String, ExtensionVM> funcGetRealName)
  {
    _FuncGetRealName = funcGetRealName;
  }

  #region Properties

  /// <summary>
  /// Set once in the constructor and never replaced.
  /// </summary>
  private readonly Func<string, string, string, string, ExtensionVM> _FuncGetRealName;

  #region _CleProduit

  private String _CleProduit;

  /// <summary>
  /// Computed once per type from the property expression. The setter below raises its notification
  /// through a lambda instead.
  /// </summary>
  private static readonly string _CleProduitPropertyName =
    ReflexionHelper<ProduitLicenceDialogVM>.GetNomMembreAvecAjout(e => e.CleProduit);

  public String CleProduit
  {
    get { return _CleProduit; }
    set
    {
      // Every assignment raises PropertyChanged, even when the new value equals the old one.
      _CleProduit = value;
      OnPropertyChanged(() => CleProduit);
    }
  }
  #endregion

  #region _CleLicence

  private String _CleLicence;

  private static readonly string _CleLicencePropertyName =
    ReflexionHelper<ProduitLicenceDialogVM>.GetNomMembreAvecAjout(e => e.CleLicence);

  public String CleLicence
  {
    get { return _CleLicence; }
    set
    {
      _CleLicence = value;
      OnPropertyChanged(() => CleLicence);
    }
  }
  #endregion

  #region _Commentaire

  private String _Commentaire;

  private static readonly string _CommentairePropertyName =
    ReflexionHelper<ProduitLicenceDialogVM>.GetNomMembreAvecAjout(e => e.Commentaire);

  public String Commentaire
  {
    get { return _Commentaire; }
    set
    {
      _Commentaire = value;
      OnPropertyChanged(() => Commentaire);
    }
  }
  #endregion

  #region _Version

  private String _Version;

  private static readonly string _VersionPropertyName =
    ReflexionHelper<ProduitLicenceDialogVM>.GetNomMembreAvecAjout(e => e.Version);

  public String Version
  {
    get { return _Version; }
    set
    {
      _Version = value;
      OnPropertyChanged(() => Version);
    }
  }
  #endregion

  #region OkCommand

  private ICommand _OkCommand;

  public ICommand OkCommand
  {
    get
    {
      // The command is created on first access and then reused, so the same instance is returned
      // each time. Its availability is gated by CanOk.
      return _OkCommand ?? (_OkCommand = new DelegateCommand(Ok, CanOk));
    }
  }
  #endregion

  #region AnnulerCommand

  private ICommand _AnnulerCommand;

  public ICommand AnnulerCommand
  {
    // The cancel command is created lazily like OK, but with no availability check.
    get { return _AnnulerCommand ?? (_AnnulerCommand = new DelegateCommand(Annuler)); }
  }
  #endregion

  #endregion
}
