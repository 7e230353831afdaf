using System;
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Helper;
using GalroVik.RUI.Helper;
using MyIdentity.BI.MyComptes.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.BI.Securite.Enum;
using MyTranslation.FW;
using MyKernel.BI.BI.MyEnum;

/// <summary>
/// Gestion des options activées à une licence d'un produit <see cref="MyIdentity.BI.MyEditeur.MyEnum.EnumProduit"/>
/// </summary>
internal sealed class ProduitAutorisationVM : ElementAvecAutorisationsBaseVM
{
  private readonly MyIdentity.BI.MyEditeur.MyEnum.EnumProduit _produit;
  internal ProduitAutorisationVM(ElementAvecAutorisationsBaseVM parent, UndoRedoManager undoRedoMgr
  , GestionUtilisateurs gestionUtilisateurs, MyIdentity.BI.MyEditeur.MyEnum.EnumProduit produit, ISurchargesCountersOwner owner, Action<String, string> OnCounterChanged)
    : base(parent, undoRedoMgr, gestionUtilisateurs, owner, OnCounterChanged)
  {
    // Initialisation
    IsOuvert = true;   // Par défaut tous les noeuds ouverts par défaut
    _produit = produit;

    // One child per feature of the product; the product's own state is derived from these
    // children.
    ListeEnfants.AddRange(MyKernel.BI.BI.MyEnum.EnumProduitsOptionsHelper.GetFonctionnalitesProduit(produit).Select(c => new ProduitOptionAutorisationVM(this, undoRedoMgr, gestionUtilisateurs, c, owner, OnCounterChanged)));
  }

  public override string Nom
  {
    get { return MyIdentity.BI.MyEditeur.Editeur.GetNomProduit(_produit, false); }
  }

  /// <summary>
  /// A change on the product is passed down to every feature.
  /// </summary>
  protected override bool IsPropagerCheck => true;

  protected override EnumAutorisation InnerGetAutorisation(IUtilisateurBaseVM utilisateurVM)
  {
    // En fonction de l'autorisation de ses enfants
    List<EnumAutorisation> enfantsLicences = ListeEnfants.Select(p => p.GetAutorisation(utilisateurVM)).ToList();
    // The product shows Autorised or AutorisedConsommation only when every feature has that same value; a
    // mix, or no features at all, gives Herited.
    if (enfantsLicences.Any())
    {
      if (enfantsLicences.All(p => p == EnumAutorisation.Autorised))
      {
        return EnumAutorisation.Autorised;
      }
      else if (enfantsLicences.All(p => p == EnumAutorisation.AutorisedConsommation))
      {
        return EnumAutorisation.AutorisedConsommation;
      }
    }

    // Par défaut
    return EnumAutorisation.Herited;
  }

  public override bool IsSurcharge(IUtilisateurBaseVM utilisateurVM)
  {
    if (IsUtilisateurAdmin(utilisateurVM))
    {
      return false;
    }
    else
    {
      List<bool> enfantsLicences = ListeEnfants.Select(p => p.IsSurcharge(utilisateurVM)).ToList();

      // The product is overridden only when every feature is overridden; with no features it is
      // not.
      if (enfantsLicences.Any())
      {
        // Si Toutes celles de l'utilisateur son surchargé alors parent sera surchargé
        if (enfantsLicences.All(p => p == true)) 
        {
          return true;
        }
      }

      return false;
    }
  }

  /// <summary>
  /// Nothing is stored on the product itself, since its state always comes from its features.
  /// </summary>
  protected override void InterneCheckChanged(IUtilisateurBaseVM utilisateurVM, EnumAutorisation autorisation)
  {

  }

  public override bool IsElementVerrouiled(IUtilisateurBaseVM utilisateurVM)
  {
    return false;
  }
}
