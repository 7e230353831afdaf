using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Helper;
using MyData.RUI.VueModele;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Moteur;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.Helper;
using MyTranslation.FW;

#region Class

/// <summary>
/// Edits or creates a calculated field; in creation mode it also generates the SQL name and adds
/// the field to the model.
/// </summary>
internal sealed class NewChampCreationUndoRedo : MyKernel.RUI.VueModele.ChampCalculedBaseDC
{
   #region Fields

   private readonly ChampDestinationVM _ChampDestination;

   private readonly ConstructionModeleVM _ConstructionModeleVM;

   private readonly ChampGroupeDestinationVM _ChampGroupe;

   private readonly int _IndexCalculPourGroupeLink;

   #endregion Fields

   #region Constructors

   /// <summary>
   /// indexCalcul and the group give where the field is linked inside a group when it is created; 0
   /// and null mean no group.
   /// </summary>
   public NewChampCreationUndoRedo(ChampDestinationVM champDestinationVM, UndoRedoManager undoRedoManager,
                                   ConstructionModeleVM constructionModeleVM, bool isCalculComposites,
                                   ChampGroupeDestinationVM champGroupeDestinationVM = null, int indexCalcul = 0)
      : base(champDestinationVM, isCalculComposites, undoRedoManager, true)
   {
      _ChampDestination = champDestinationVM;
      _ConstructionModeleVM = constructionModeleVM;
      _ChampGroupe = champGroupeDestinationVM;
      _IndexCalculPourGroupeLink = indexCalcul;
      _InterpreteurFormuleChampDC = new InterpreteurFormuleChampConsoVM(champDestinationVM, false, constructionModeleVM, undoRedoManager);

      // The formula interpreter's rules are added to this editor's own rules, so both must pass.
      Regles.AddRange(InterpreteurFormuleChampDC.Regles);
   }

   #endregion Constructors

   #region Methods

   protected override void Appliquer()
   {
      // The mode is read before base.Appliquer, which may change it; the extra steps run only when
      // creating.
      bool isModeCreation = _IsModeCreation;

      base.Appliquer();

      if (!isModeCreation)
      {
         return;
      }

      // The field is removed from the query and then the active selection is added again, so the
      // query is rebuilt with the new field.
#if AUTRE_VERSION_REQUETE_CHAMPS
      _ConstructionModeleVM.EnleverChampSurRequete(_ChampDestination);
      _ConstructionModeleVM.IdentifierSelectionActiveVM()?.AjouterItemSurRequete(true);
#endif
      _ChampDestination.IsSelected = true;
   }

   //*******************************************************************
   public override UndoRedoBase CreerUndoRedoPourCreation()
   {
      int tailleNomSQL = _ConstructionModeleVM.ProjetDataDC.ObjetBinded.GetDatawarehouse().GetTailleNomSQL();
      List<string> nomSqlExistant = _ConstructionModeleVM.ObjetBinded.EnumererChampDest<Champ>().Select(c => c.NomSQL).ToList();
      // The SQL name is made unique among the model's destination fields and kept within the
      // warehouse's name length limit.
      _ChampDestination.ObjetBinded.NomSQL = GenerateurNomSQL.GenererNomSQL(Nom, nomSqlExistant, tailleNomSQL);

      // The property edits are applied first, then the field is added.
      UndoRedoManager.Do(CreerUndoRedoPourModification());

      return _ConstructionModeleVM.CreerActionAjouterChampDestinationOuGroupe(new List<ChampBaseDestinationBaseVM>() { _ChampDestination },
                                                                              false, null, _ChampGroupe, _IndexCalculPourGroupeLink, null);
   }

   //*******************************************************************
   public override UndoRedoBase CreerUndoRedoPourModification()
   {
      IRetourAvecErreur<FormuleBase> formuleChamp = _InterpreteurFormuleChampDC.GetFormule();

      // The formula is stored with field identifiers, translated from the text the user sees.
      string nomFormule = MoteurTraductionChampFormule.TraduireIdentifiantEtNom(
         new TexteFormule(_InterpreteurFormuleChampDC.FormuleColorised.Formule, _InterpreteurFormuleChampDC.Langue),
         _InterpreteurFormuleChampDC.GenerateurIdentifiantChamp, EnumSensTraductionChamp.NomVersIdentifiant,
         _ConstructionModeleVM.ProjetDataDC.ObjetBinded);

      ChampTypeChangeAction actionModifierTypeRetourFormuleChamp = new ChampTypeChangeAction(_ChampDestination,
                                                                                             _ChampDestination.Type,
                                                                                             formuleChamp.Retour.TypeRetour.ConvertTypeToVM(_ChampDestination.Geolocalisation), string.Empty, _ConstructionModeleVM, false);

      NameChangeAction actionModifierNomPourFormuleChampData = new NameChangeAction(_ChampDestination, _ChampDestination.Nom, Nom, string.Empty, _ConstructionModeleVM, false);

      MasqueAffichageChangeAction actionModifierMasque = null;
      // A new default display mask is set only when the formula's return type differs from the
      // field's current type.
      if (formuleChamp.Retour.TypeRetour != _ChampDestination.Type.ConvertTypeToBI())
      {
         MasqueAffichage masqueDefaut = FabriqueMasqueAffichage.ParDefaut(formuleChamp.Retour.TypeRetour);
         actionModifierMasque = new MasqueAffichageChangeAction(_ChampDestination, _ChampDestination.ObjetBinded.Masque, masqueDefaut,
                                                                string.Empty, _ConstructionModeleVM, false);
      }

      ChampDestinationFormuleUndo actionModifierTexteFormuleAvecChampData = new ChampDestinationFormuleUndo(_ChampDestination, _ChampDestination.TexteFormuleAvecIdentifiant, nomFormule, string.Empty,
                                                                                                            _ConstructionModeleVM);

      FormulaValidationTextAction actionModifierGeolocalisation = new FormulaValidationTextAction(_ChampDestination, _ChampDestination.Geolocalisation, _ConstructionModeleVM);
      ChampLanguageModifyUndo actionModifierLangue = new ChampLanguageModifyUndo(_ChampDestination, _ChampDestination.Langue, _InterpreteurFormuleChampDC.Langue, string.Empty, _ConstructionModeleVM);
      // Undo runs these as one composite step; the mask change, when there is one, comes last.
      List<UndoRedoBase> actions =
         new List<UndoRedoBase>()
         {
            actionModifierNomPourFormuleChampData,
            actionModifierTexteFormuleAvecChampData,
            actionModifierGeolocalisation,
            actionModifierLangue,
            actionModifierTypeRetourFormuleChamp
         };

      if (actionModifierMasque != null)
      {
         actions.Add(actionModifierMasque);
      }

      return new UndoRedoComposite(actions, string.Format(Traduction.rs_ModifierChampX, _ChampDestination.Nom), null);
   }

   #endregion Methods
}

#endregion Class
