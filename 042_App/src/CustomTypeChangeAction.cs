/*
 * Undoable change to a field's custom type text. The base class keeps the new and old values and
 * reads and writes the field through GetPropriete and SetPropriete, which here use
 * TypePersonnalised on the field's bound object.
 */
using MyData.RUI.UndoRedo;
using MyData.RUI.VueModele;

#region Class

internal sealed class CustomTypeChangeAction : UpdatableValueAction<string>
{
   //*******************************************************************
   #region Constructors

   public CustomTypeChangeAction(IChampModeleVM champVM, string nouvelleValeur, string ancienneValeur, 
                                 string texteActionSpecifique, ConstructionModeleVM constructionModele, bool isCalculComposites)
      : base(champVM, nouvelleValeur, ancienneValeur, texteActionSpecifique, constructionModele)
   {
      // GestionDW receives the composites flag and true on every instance, including those built
      // by the factory method below.
      GestionDW(isCalculComposites, true);
   }

   #endregion Constructors

   #region Methods

   //*******************************************************************
   protected override void SetPropriete(string texte)
   {
      _Champ.ObjetBinded.TypePersonnalised = texte;
   }


   //*******************************************************************
   protected override string GetPropriete()
   {
      return _Champ.ObjetBinded.TypePersonnalised;
   }

   //*******************************************************************
   protected override ModifierProprieteChampBase<string> GetActionModifierProprieteChampData(
      IChampModeleVM champVM, string nouvelleValeur, string ancienneValeur, string texteActionSpecifique, 
      ConstructionModeleVM constructionModele, bool isCalculComposites)
   {
      // The factory builds a new action of this same type, so copies made by the base class keep
      // this property's get and set behaviour.
      return new CustomTypeChangeAction(champVM, nouvelleValeur, ancienneValeur, texteActionSpecifique, constructionModele, isCalculComposites);
   }

   #endregion Methods
}

#endregion Class
