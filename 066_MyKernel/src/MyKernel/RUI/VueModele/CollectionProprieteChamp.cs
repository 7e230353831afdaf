/*
 * Builds the static lists that field-property screens bind to: field compose types, the two
 * qualifications, display-mask categories and the user's custom display masks. The first three are
 * filled once, when the type is first used, and depend on the product reported by EditeurRUI. The
 * custom mask list changes only through ResynchroniserMasquesAffichagePersonnalised.
 * AffecterMasqueAffichagePersonnalised then converts each custom mask into the local format of a
 * given spreadsheet.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe.Record;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Helper;
using MyKernel.RUI.VueModele.MyEnum;
using MyKernel.BI.Execution.Interface;
using MyTableur.FW.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;

namespace MyKernel.RUI.VueModele;

public static class CollectionProprieteChamp
{
  #region QualificationChamp

  /// <summary>
  /// The product test runs once, at type initialisation, so the Localisation entry is left out only
  /// when the product is Studio. Labels are lambdas, so they are read at display time and fall back
  /// to the enum name.
  /// </summary>
  public static readonly ReadOnlyObservableCollection<ItemListeVM<EnumTypeComposeChampVM>> TypeComposeChamp = new(new ObservableCollection<ItemListeVM<EnumTypeComposeChampVM>>(from enumTypeComposeChampBase in EnumHelper.GetValeurs<EnumTypeComposeChampVM>()
                                                                                                                                    where enumTypeComposeChampBase != EnumTypeComposeChampVM.Localisation || EditeurRUI.Produit != MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.Studio
                                                                                                                                    select new ItemListeVM<EnumTypeComposeChampVM>(enumTypeComposeChampBase, () => enumTypeComposeChampBase.GetStringValue(valeurParDefaut: enumTypeComposeChampBase.ToString()))));

  public static readonly ReadOnlyObservableCollection<ItemListeVM<EnumQualification>> QualificationChamp = new(new ObservableCollection<ItemListeVM<EnumQualification>>()
  {
    new ItemListeVM<EnumQualification>(EnumQualification.Dimension, () => EnumQualification.Dimension.GetLibelle()),
    new ItemListeVM<EnumQualification>(EnumQualification.Indicateur, () => EnumQualification.Indicateur.GetLibelle())
  });

  #endregion

  #region MasqueAffichage
  /// <summary>
  /// The category list is fixed at type initialisation, from the categories the helper returns for
  /// the current product.
  /// </summary>
  private static readonly ObservableCollection<NommableValeurVM<EnumMasqueCategorie>> _categoriesMasquesAffichage = new(ConversionMasqueAffichageHelper.GetCategoriesForProduit(EditeurRUI.Produit).Select(m => new NommableValeurVM<EnumMasqueCategorie>(m, c => c.GetStringValue(valeurParDefaut: c.ToString()))));
  public static ReadOnlyObservableCollection<NommableValeurVM<EnumMasqueCategorie>> CategoriesMasquesAffichage { get; } = new(_categoriesMasquesAffichage);


  private static readonly ObservableCollection<MasqueAffichageReadOnlyVM> _masquesAffichagePersonnalised = new();
  public static ReadOnlyObservableCollection<MasqueAffichageReadOnlyVM> MasquesAffichagePersonnalised { get; } = new(_masquesAffichagePersonnalised);

  /// <summary>
  /// Replaces the whole custom mask list with one read-only view model per given mask, under a lock
  /// on the backing collection.
  /// </summary>
  public static void ResynchroniserMasquesAffichagePersonnalised(IEnumerable<MasqueAffichage> masques)
  {
    lock (_masquesAffichagePersonnalised)
    {
      // The sequence is materialised before Clear, so a lazy source, even one drawn from this same
      // collection, is fully read before the list is emptied.
      var masquesAAjouter = masques.ToList();
      _masquesAffichagePersonnalised.Clear();
      _masquesAffichagePersonnalised.AddRange(masquesAAjouter.Select(m => new MasqueAffichageReadOnlyVM(m)));
    }
  }

  public static RetourAvecListErreur AffecterMasqueAffichagePersonnalised(TableurBase tableur)
  {
    var erreurs = new RetourAvecListErreur();
    // Only masks whose category is Personnalised are converted; others keep their current display.
    foreach (var masquePersonnalised in MasquesAffichagePersonnalised.Where(m => m.TypeMasqueEnum == EnumMasqueCategorie.Personnalised))
    {
      var masqueInternationalALocalRetour = tableur.TraduireDeMasqueInternationalALocal(masquePersonnalised.ObjetBinded.MasqueNatif);
      if (masqueInternationalALocalRetour.IsOperationReussie)
      {
        masquePersonnalised.SetAffichage(masqueInternationalALocalRetour.Retour);
      }
      else
      {
        // A failed conversion leaves that mask's display unchanged, and the loop goes on, so the
        // caller gets every failure at once.
        erreurs.Add(masqueInternationalALocalRetour);
      }
    }
    return erreurs;
  }

  #endregion
}
