/*
 * Records an undoable change to a destination field's source quality. Writing goes through the
 * setter delegate given at construction, and reading comes from the bound Champ's
 * QualiteSourcePlage. Redo copies reuse the same Setter, but only for ChampDestinationVM. Any
 * other field type raises an InterneException whose message includes the field's name, the
 * expected type and the actual type.
 */
using System;

using MyCore.FW.Classe;

using MyData.RUI.UndoRedo;
using MyData.RUI.VueModele;

using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele.Interface;

internal sealed class QualitySourceChampModifier : DelegatePropertyModifier<EnumQualiteSourcePlage>
{
  public QualitySourceChampModifier(
    ChampDestinationVM champ,
    Action<IChampModeleVM, EnumQualiteSourcePlage> setter,
    EnumQualiteSourcePlage valeurInitiale,
    EnumQualiteSourcePlage valeurFinale,
    string nomPropriete,
    ConstructionModeleVM construction)
    : base(champ, setter, valeurInitiale, valeurFinale, nomPropriete, construction)
  {
  }

  protected override EnumQualiteSourcePlage GetPropriete()
  {
    // Fails with an invalid cast if _Champ does not implement IVueModeleBase<Champ>.
    return ((IVueModeleBase<Champ>)_Champ).ObjetBinded.QualiteSourcePlage;
  }

  protected override ModifierProprieteChampBase<EnumQualiteSourcePlage> GetActionModifierProprieteChampData(
    IChampModeleVM champ,
    EnumQualiteSourcePlage valeurInitiale,
    EnumQualiteSourcePlage valeurFinale,
    string nomPropriete,
    ConstructionModeleVM construction,
    bool gestionDw)
  {
    // The gestionDw argument is not passed on to the new instance.
    if (champ is ChampDestinationVM champDestination)
      return new QualitySourceChampModifier(champDestination, Setter, valeurInitiale, valeurFinale, nomPropriete, construction);
    throw new InterneException(
      $"{StringDecoder.GetText(-1034665184)}{((INomModifiable)champ).Nom}{StringDecoder.GetText(-1034665008)}{typeof(ChampDestinationVM)}{StringDecoder.GetText(-1034664962)}{champ.GetType()}");
  }
}
