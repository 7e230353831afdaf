/*
 * Applies the settings chosen in the preferences view model to the client's stored preferences and
 * saves them. InternalDo copies the plain flags and updates the formula language, with its
 * dependent text, only when that language changed. It then maps three yes/no/unset selectors onto
 * nullable flags and saves. Finally it refreshes the model's fields when the multi-query display
 * mode changed.
 */
using MyCore.FW.Helper;
using MyData.RUI.MyPreference;
using MyData.RUI.VueModele;
using MyKernel.BI.MyManager.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;

#region Class

internal sealed class PreferenceChangeUndoRedo : UndoRedoBase
{
   #region Fields

   private readonly PreferenceSettingsViewModel _NouvellePreferenceData;

   private readonly ManagerProjetClient _ProjetClient;

   private readonly ConstructionModeleVM _ConstructionModeleVM;

   #endregion Fields

   #region Constructors

   //*******************************************************************
   internal PreferenceChangeUndoRedo(PreferenceSettingsViewModel nouvellePreferenceData, ManagerProjetClient managerProjetClient,
                                     ConstructionModeleVM constructionModeleVM)
   {
      _NouvellePreferenceData = nouvellePreferenceData;
      _ProjetClient = managerProjetClient;
      _ConstructionModeleVM = constructionModeleVM;
   }

   #endregion Constructors

   #region Methods

   //*******************************************************************
   protected override void InternalDo()
   {
      // Computed before the preferences are written, so it compares the model's display mode with
      // the new setting as things stood before the change. It is false when there is no model.
      bool isMissingChamp = _ConstructionModeleVM != null &&
                            _ConstructionModeleVM.IsAfficherMultiRequete != _NouvellePreferenceData.IsAffichageMultiRequete;

      // With as, a preference object of another type gives null; no field is then copied, but the
      // preferences are still saved.
      PreferenceData preferenceData = _ProjetClient.Preference as PreferenceData;
      if (preferenceData != null)
      {
         preferenceData.IsProposerOuvrirExportZoom = _NouvellePreferenceData.IsProposerOuvrirExportZoom;
         preferenceData.IsAffichageMultiRequete = _NouvellePreferenceData.IsAffichageMultiRequete;
         preferenceData.IsRubanReduit = _NouvellePreferenceData.IsRubanReduit;
         preferenceData.IsMessageSuppressionElement = _NouvellePreferenceData.IsMessageSuppressionElement;

         if (preferenceData.LanguePourFormule != _NouvellePreferenceData.LanguePourFormule)
         {
            preferenceData.LanguePourFormule = _NouvellePreferenceData.LanguePourFormule;
            // Calculated fields, and the formula text of transformed fields, depend on the formula
            // language, so both are rebuilt when it changes. The null-conditional calls skip this
            // when no model is open.
            _ConstructionModeleVM?.ProprieteMultiChamps.ReinitialiserChampCalculable();
            _ConstructionModeleVM?.ChampsTransformed.ForEach(c => c.MettreAJourTexteFormuleAvecNomChamp());
         }

         // Aucune maps to null, Oui to true and Non to false. Any other value throws
         // ArgumentOutOfRangeException, which leaves the fields already copied in place and the
         // preferences unsaved.
         switch (_NouvellePreferenceData.SelecteurChoixIsConfirmationVoirValeurFiltre.SelectedItem.Valeur)
         {
            case EnumChoixPreference.Aucune:
               preferenceData.IsConfirmationVoirValeurFiltre = null;
               break;
            case EnumChoixPreference.Oui:
               preferenceData.IsConfirmationVoirValeurFiltre = true;
               break;
            case EnumChoixPreference.Non:
               preferenceData.IsConfirmationVoirValeurFiltre = false;
               break;
            default:
               throw new System.ArgumentOutOfRangeException();
         }

         // The same three-way mapping applies to the dictionary modification message setting.
         switch (_NouvellePreferenceData.SelecteurChoixIsMessageModificationDictionnaire.SelectedItem.Valeur)
         {
            case EnumChoixPreference.Aucune:
               preferenceData.IsMessageModificationDictionnaire = null;
               break;
            case EnumChoixPreference.Oui:
               preferenceData.IsMessageModificationDictionnaire = true;
               break;
            case EnumChoixPreference.Non:
               preferenceData.IsMessageModificationDictionnaire = false;
               break;
            default:
               throw new System.ArgumentOutOfRangeException();
         }

         // The same mapping applies to the AS400 description message setting.
         switch (_NouvellePreferenceData.SelecteurChoixIsMessageDescriptionAS400.SelectedItem.Valeur)
         {
            case EnumChoixPreference.Aucune:
               preferenceData.IsMessageDescriptionAS400 = null;
               break;
            case EnumChoixPreference.Oui:
               preferenceData.IsMessageDescriptionAS400 = true;
               break;
            case EnumChoixPreference.Non:
               preferenceData.IsMessageDescriptionAS400 = false;
               break;
            default:
               throw new System.ArgumentOutOfRangeException();
         }
      }

      _ProjetClient.EnregistrerPreference();

      if (_ConstructionModeleVM != null &&
          isMissingChamp)
      {
         // The refresh runs after saving, and only when the display mode differed.
         _ConstructionModeleVM.RefreshChampDansAction();
      }
   }

   //*******************************************************************
   protected override void InternalUnDo()
   {
   }

   //*******************************************************************
   protected override bool InternalIsUtile()
   {
      // Always reports the change as useful.
      return true;
   }

   //*******************************************************************
   public override string GetLibelle()
   {
      return string.Empty;
   }

   #endregion Methods
}

#endregion Class
