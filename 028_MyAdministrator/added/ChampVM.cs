using System;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Helper;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Securite.Enum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

/// <summary>
/// A field of a model in the rights tree; its right is kept among the field rights of each user or group.
/// </summary>
internal sealed class ChampVM : ElementAvecAutorisationsBaseVM
{
  private readonly ChampBase _Champ;

  internal ChampVM(ChampBase champ, ElementAvecAutorisationsBaseVM parent, UndoRedoManager undoRedoMgr, GestionUtilisateurs gestionUtilisateurs, ISurchargesCountersOwner owner, Action<string, string> onCounterChanged)
    : base(parent, undoRedoMgr, gestionUtilisateurs, owner, onCounterChanged)
  {
    _Champ = champ;
  }

  public override string Nom => _Champ.Nom;

  protected override bool IsPropagerCheck => false;

  private Modele Modele => _Champ.Owner as Modele;

  protected override EnumAutorisation InnerGetAutorisation(IUtilisateurBaseVM utilisateurVM) => utilisateurVM.UtilisateurDeBase.AutorisationChamp(Modele, _Champ);

  public override bool IsSurcharge(IUtilisateurBaseVM utilisateurVM) => !IsUtilisateurAdmin(utilisateurVM) && utilisateurVM.UtilisateurDeBase.AutorisationsChamp.GetAutorisation(_Champ, false) != null;

  protected override void InterneCheckChanged(IUtilisateurBaseVM utilisateurVM, EnumAutorisation autorisation)
  {
    if (utilisateurVM is IVueModeleBase<UtilisateurBase> userVM)
    {
      var autorisations = userVM.ObjetBinded.AutorisationsChamp;
      switch (InterneCheckChanged<ChampBase>(utilisateurVM, autorisation, avecHeritage => autorisations.GetAutorisation(_Champ, avecHeritage)))
      {
        case EnumActionAutorisation.Ajout:
          autorisations.Add(new AutorisationModeleChamp(Modele, _Champ, autorisation));
          break;
        case EnumActionAutorisation.Modification:
          autorisations.GetAutorisation(_Champ, false).Autorised = autorisation;
          break;
        case EnumActionAutorisation.Suppression:
          autorisations.Remove(autorisations.GetAutorisation(_Champ, false));
          break;
      }
    }
  }
}
