/*
 * Records an undoable change of a field's sort type. SetPropriete replaces the bound Champ's
 * TriPourBuilder with a new instance from InstancierTri, while GetPropriete reads the TypeTri of
 * the current one. Redo copies are built through GetActionModifierProprieteChampData with the same
 * arguments.
 */
using MyData.RUI.UndoRedo;
using MyData.RUI.VueModele;

using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele.Interface;

internal sealed class ChampSortModifier : UpdatableValueAction<EnumTri>
{
  public ChampSortModifier(
    IChampModeleVM champ,
    EnumTri valeurInitiale,
    EnumTri valeurFinale,
    string nomPropriete,
    ConstructionModeleVM construction,
    bool gestionDw)
    : base(champ, valeurInitiale, valeurFinale, nomPropriete, construction)
  {
    GestionDW(gestionDw, true);
  }

  protected override void SetPropriete(EnumTri tri)
  {
    ((IVueModeleBase<Champ>)_Champ).ObjetBinded.TriPourBuilder =
      ((IVueModeleBase<Champ>)_Champ).ObjetBinded.InstancierTri(tri);
  }

  protected override EnumTri GetPropriete()
  {
    // Reads through the current TriPourBuilder, so it must be non-null when this is called.
    return ((IVueModeleBase<Champ>)_Champ).ObjetBinded.TriPourBuilder.TypeTri;
  }

  protected override ModifierProprieteChampBase<EnumTri> GetActionModifierProprieteChampData(
    IChampModeleVM champ,
    EnumTri valeurInitiale,
    EnumTri valeurFinale,
    string nomPropriete,
    ConstructionModeleVM construction,
    bool gestionDw)
  {
    return new ChampSortModifier(champ, valeurInitiale, valeurFinale, nomPropriete, construction, gestionDw);
  }
}
