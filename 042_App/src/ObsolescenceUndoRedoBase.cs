/*
 * Base for undoable changes to the obsolescence settings of a field or a model. The constructor
 * reads the element from the item provider, finds the model item that holds it and saves the
 * current settings. The protected new* fields are writable, so derived classes can set the target
 * values. Do and UnDo first switch the active model when the owning item is not already active,
 * then pass the new or saved values to SetValeurVM.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;

#region Class

internal abstract partial class ObsolescenceUndoRedoBase : UndoRedoBase
{
   #region Fields

   protected readonly Func<ItemAnalyseBaseVM> itemProvider;

   private readonly ProjetDataDC _ProjetDataDC;

   protected readonly IElementObsolete elementObsolete;

   private readonly Obsolescence _Obsolescence;

   private readonly OpenModeleUndo _ActionDefinirItemModele;

   private readonly ItemModeleDataVM _ItemModele;

   protected bool newIsObsolete;

   protected Champ newChampSubstitution;

   protected string newChampSubstitutionId;

   protected DateTime? newDateObsolescence;

   protected List<string> newDestinataires;

   protected string newMessage;

   protected readonly bool originalIsObsolete;

   private readonly string _AncienIdChampSubstitution;

   protected readonly string originalCreePar;

   protected readonly Champ originalChampSubstitution;

   protected readonly DateTime? originalDateObsolescence;

   private readonly List<string> _AncienDestinataires;

   private readonly string _AncienMessage;

   #endregion Fields

   #region Constructors

   //*******************************************************************
   internal ObsolescenceUndoRedoBase(Func<ItemAnalyseBaseVM> getItemAnalyseBaseVM, ProjetDataDC projetDataDC)
   {
      itemProvider = getItemAnalyseBaseVM;
      _ProjetDataDC = projetDataDC;
      // The provider is called here to get the element, and that element is kept for the life of
      // the step.
      elementObsolete = itemProvider().ObjetBinded;

      if (elementObsolete is Champ)
      {
         // First throws when no model item contains the field. An element that is neither a Champ
         // nor a Modele leaves the model item null.
         _ItemModele = ItemProjetHelper2.EnumererItems(projetDataDC.Liste).OfType<ItemModeleDataVM>().First(m => m.IsContenirChamp((Champ)elementObsolete));
      }
      else if (elementObsolete is Modele)
      {
         _ItemModele = ItemProjetHelper2.EnumererItems(projetDataDC.Liste).OfType<ItemModeleDataVM>().First(m => m.ObjetBinded == elementObsolete);
      }

      _Obsolescence = elementObsolete.Obsolescence;
      // The switch action is built once and takes the active model and multi-query construction as
      // they are at construction time.
      _ActionDefinirItemModele = new OpenModeleUndo(_ItemModele, projetDataDC.ModeleActif, projetDataDC.GetConstructionMultiRequeteActif(),
                                                    projetDataDC);

      #region Valeur initiale pour l'action

      originalDateObsolescence = _Obsolescence.DateObsolescence;
      originalCreePar = _Obsolescence.CreePar;
      originalChampSubstitution = _Obsolescence.ChampSubstitution;
      _AncienIdChampSubstitution = _Obsolescence.ChampSubstitutionId;
      // ToList copies the recipients, so later edits to the live list do not change the saved
      // original.
      _AncienDestinataires = _Obsolescence.Destinataires.ToList();
      originalIsObsolete = _Obsolescence.IsObsolete;
      _AncienMessage = _Obsolescence.Message;

      #endregion Valeur initiale pour l'action
   }

   #endregion Constructors

   #region Methods

   //*******************************************************************
   protected override void InternalDo()
   {
      if (_ItemModele != _ProjetDataDC.ModeleActif)
      {
         // The model switch runs only when the owning model is not the active one, and it runs
         // before the values are set.
         UndoRedoManager.Do(_ActionDefinirItemModele);
      }

      SetValeurVM(newIsObsolete, newChampSubstitution, newChampSubstitution?.Identifiant, newChampSubstitutionId, newDateObsolescence,
                  newDestinataires, newMessage);
   }

   //*******************************************************************
   protected override void InternalUnDo()
   {
      if (_ItemModele != _ProjetDataDC.ModeleActif)
      {
         UndoRedoManager.UnDo(_ActionDefinirItemModele);
      }

      SetValeurVM(originalIsObsolete, originalChampSubstitution, _AncienIdChampSubstitution, originalCreePar, originalDateObsolescence,
                  _AncienDestinataires, _AncienMessage);
   }

   #endregion Methods
}

#endregion Class
