/*
 * Represents one model as a node in the authorisation tree. It reads a user's or group's right on
 * the model through GestionUtilisateurs and writes changes into the user's own Autorisations list.
 * Children start as a single placeholder field, and OuvrirItem replaces it with the model's
 * destination fields, loading the model first if needed. Two warning rules are built at
 * construction and exposed through Avertissements.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Helper;
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.Regle;
using MyKernel.BI.Securite.Enum;
using MyTranslation.FW;

internal sealed partial class ModeleAutorisationVM : ElementAvecAutorisationsBaseVM
{
  private readonly Modele _Modele;
  private readonly SourceProjetClient _SourceProjet;
  private readonly RegleModeleObsolete _RegleModeleObsolete;
  private readonly RegleElementObsoleteInvisible _RegleElementObsolete;
  private readonly ObservableCollection<RegleBase> _Avertissements;
  #region Constructors

  internal ModeleAutorisationVM(Modele modele, ElementAvecAutorisationsBaseVM parent, UndoRedoManager undoRedoMgr, GestionUtilisateurs gestionUtilisateurs, SourceProjetClient sourceProjet, ISurchargesCountersOwner owner, Action<String, string> OnCounterChanged)
    : base(parent, undoRedoMgr, gestionUtilisateurs, owner, OnCounterChanged)
  {
    _Modele = modele;
    _SourceProjet = sourceProjet;
    // The collection must exist before the Avertissements getter is used two lines below, since
    // the getter returns this field.
    _Avertissements = new ObservableCollection<RegleBase>();
    // The placeholder is a Champ with empty strings tied to the model and parented on the given
    // parent. OuvrirItem clears it before adding the real fields.
    ListeEnfants.Add(new ChampVM(new Champ(string.Empty, string.Empty, string.Empty, null, modele), parent, undoRedoMgr, gestionUtilisateurs, owner, OnCounterChanged));
    // Each rule field is set just before its helper's result is added to the warnings.
    _RegleModeleObsolete = new RegleModeleObsolete(modele);
    Avertissements.Add(_AddRegleModeleObsolete());
    _RegleElementObsolete = new RegleElementObsoleteInvisible(modele);
    Avertissements.Add(_AddRegleElementObsoleteInvisible());
  }
  #endregion

  #region Properties

  public ObservableCollection<RegleBase> Avertissements => _Avertissements;

  public EnumTypeModele TypeModele => _Modele.GetTypeModele();

  public EnumChargementETL ChargementETL => _Modele.ChargementETL;

  public override string Nom => _Modele.Nom;

  protected override bool IsPropagerCheck => false;
  #endregion

  protected override string GetLibelleUndoRedo()
  {
    return string.Format(Traduction.rs_ModificationModeleX, Nom);
  }

  protected override void InterneCheckChanged(IUtilisateurBaseVM utilisateurVM, EnumAutorisation autorisation)
  {
    // Only view models bound to a UtilisateurBase are handled; any other input leaves the
    // authorisations unchanged.
    if (utilisateurVM is IVueModeleBase<UtilisateurBase> userVM)
    {
      // The base method picks the action, using this lookup, which it may call with or without
      // inheritance from groups. Action values other than the three cases below do nothing.
      EnumActionAutorisation action = base.InterneCheckChanged<Modele>(utilisateurVM, autorisation, (bool avecHeritage) => { return AutorisationHelper.GetAutorisation<Autorisation<Modele>, Modele>(userVM.ObjetBinded.Autorisations, _Modele, avecHeritage); });

      switch (action)
      {
        case EnumActionAutorisation.Ajout:
          {
            // A new entry is created only when the base method reports that none should exist yet.
            Autorisation<Modele> addAuth = new Autorisation<Modele>(_Modele, autorisation);
            userVM.ObjetBinded.Autorisations.Add(addAuth);
          }
          break;

        case EnumActionAutorisation.Modification:
          {
            Autorisation<Modele> setAuth = AutorisationHelper.GetAutorisation<Autorisation<Modele>, Modele>(userVM.ObjetBinded.Autorisations, _Modele, false); // On ne veut pas le héritage des groupes sur cette modification
            setAuth.Autorised = autorisation;
          }
          break;

        case EnumActionAutorisation.Suppression:
          {
            Autorisation<Modele> removeAuth = AutorisationHelper.GetAutorisation<Autorisation<Modele>, Modele>(userVM.ObjetBinded.Autorisations, _Modele, false); // On ne veut pas le héritage des groupes sur cette modification
            userVM.ObjetBinded.Autorisations.Remove(removeAuth);
          }
          break;
      }
    }
  }

  public override bool IsElementVerrouiled(IUtilisateurBaseVM utilisateurVM)
  {
    return false;
  }

  protected override EnumAutorisation InnerGetAutorisation(IUtilisateurBaseVM utilisateurVM)
  {
    // Users and groups go through separate GestionUtilisateurs checks. Any other kind of view
    // model throws InterneException.
    if (utilisateurVM is UtilisateurVM userVM)
    {
      return _GestionUtilisateurs.CanUtilisateurUtiliserModele(_Modele, userVM.ObjetBinded);
    }
    else if (utilisateurVM is UtilisateurGroupeVM groupeVM)
    {
      return _GestionUtilisateurs.CanGroupeUtiliserModele(_Modele, groupeVM.ObjetBinded);
    }
    else
    {
      throw new MyCore.FW.Classe.InterneException(
        "A userVM not User not Group"
      );
    }
  }

  protected override EnumAutorisation GetAutorisationSuivante(EnumAutorisation autIni)
  {
    return GetAutorisationSuivanteFull(autIni);
  }

  public override bool IsSurcharge(IUtilisateurBaseVM utilisateurVM)
  {
    // Admin users never count as overridden, whatever their stored authorisation.
    if (IsUtilisateurAdmin(utilisateurVM))
    {
      return false;
    }
    else
    {
      // The model counts as overridden as soon as the user's own authorisation is anything other
      // than Herited.
      EnumAutorisation autorisationInterne = GestionUtilisateursHelper.Autorisation(utilisateurVM.UtilisateurDeBase, _Modele);
      return autorisationInterne != EnumAutorisation.Herited;
    }
  }

  protected override void OuvrirItem()
  {
    base.OuvrirItem();

    // The list is cleared first, so a failed load below leaves the node with no children, not the
    // placeholder.
    this.ListeEnfants.Clear();
    if (!_Modele.IsCharged)
    {
      // The second argument is passed as false. On failure the error is shown and the method
      // returns before any field is added.
      MyException.FW.Interface.IRetourAvecErreur ret = this._SourceProjet.ChargerModeleEtConnexion(this._Modele, false);
      if (!(ret.IsOperationReussie))
      {
        GalroVik.FW.Classe.Prompt.ShowRetourAvecErreur(ret, string.Empty);
        return;
      }
    }
    // Each destination field gets its own ChampVM parented on this node, unlike the constructor's
    // placeholder, which uses the outer parent.
    this.ListeEnfants.AddRange(_Modele.ChampDestinations.Select(cb => new ChampVM(cb, this, _UndoRedoManager, _GestionUtilisateurs, _CountersOwner, _AfficherToaster)).ToList());
  }
}
