/*
 * Decides how a report moves to the waterfall type and controls access to the SQL-viewing command.
 * ConfirmChangeOfReportType looks at the current report type's field lists. When fields would be
 * affected, it may ask a yes/no question. It then either hands off to UpdateSelectedTypeReport or
 * builds a type-change action and passes it to UndoRedoManager. A set of virtual type flags return
 * false here, and derived view models can override them. ToolTipRequeteSQL and
 * CanExecuteVoirRequeteSql run largely the same source and model checks, and the tooltip reads the
 * rule state that the can-execute check refreshes.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.RE.Classe;
using MyBuilder.RUI.UndoRedo;
using MyBuilder.RUI.VueModele.MyEnum;
using MyCore.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;
using System.Linq;
using System.Windows.Input;

namespace MyBuilder.RUI.VueModele
{
   public partial class ReportVM : SelectedBaseVM<ReportExecutableBase>, INom, IIdentifiable, IFiltreGestionOwnerLight, IConteneurDraggable<IChampBaseComplementVM>, IConteneurDraggable, IConteneurDraggable<ChampReportVM>, IConteneurDroppable<IChampBaseComplementVM>, IConteneurDroppable, ISelectionAnnulable
   {
      /// <summary>
      /// Only the first matching branch of the else-if chain runs, so a type matched early is never
      /// tested against the later flags such as IsGraphiqueOuPointCenter or IsTypeCarte.
      /// </summary>
      private void ConfirmChangeOfReportType()
      {
         // Stays false when the current type's field lists are all empty, so the action is then
         // built without the flag.
         var isSondeAjoutee = false;
         if (SelectedTypeReportVM.IsIn(EnumTypeReportVM.TableauCroise, EnumTypeReportVM.TableauCroiseTcd))
         {
            if (ListeChampsLignes.Any() || ListeChampsColonnes.Any() || ListeChampsIndicateurs.Any())
            {
               var resultatTableau = GalroVik.FW.Classe.Prompt.ShowMessage(Traduction.rs_VVRemplacerChampWaterfallTableau, EnumCustomDialogIcons.Question, EnumBoutonsDialog.OuiNon);
               if (resultatTableau == EnumDialogResult.Oui)
               {
                  // A yes answer ends the method here, so no type-change action reaches the
                  // undo/redo manager on this path.
                  UpdateSelectedTypeReport();
                  return;
               }
               else
               {
                  // Only an explicit Non sets the flag. Any other dialog result leaves it false
                  // and still falls through to the type change below.
                  isSondeAjoutee = resultatTableau == EnumDialogResult.Non;
               }
            }
         }
         else if (SelectedTypeReportVM.IsIn(EnumTypeReportVM.Listing, EnumTypeReportVM.ListingTcd))
         {
            if (ListeChampsListing.Any())
            {
               var resultatListing = GalroVik.FW.Classe.Prompt.ShowMessage(Traduction.rs_VVRemplacerChampWaterfallListing, EnumCustomDialogIcons.Question, EnumBoutonsDialog.OuiNon);
               if (resultatListing == EnumDialogResult.Oui)
               {
                  UpdateSelectedTypeReport();
                  return;
               }
               else
               {
                  isSondeAjoutee = resultatListing == EnumDialogResult.Non;
               }
            }
         }
         else if (EnumTypeReportVM.Cellule == SelectedTypeReportVM)
         {
            if (ListeChampsCellules.Any())
            {
               var resultatCellule = GalroVik.FW.Classe.Prompt.ShowMessage(Traduction.rs_VVRemplacerChampWaterfallCellule, EnumCustomDialogIcons.Question, EnumBoutonsDialog.OuiNon);
               if (resultatCellule == EnumDialogResult.Oui)
               {
                  UpdateSelectedTypeReport();
                  return;
               }
               else
               {
                  isSondeAjoutee = resultatCellule == EnumDialogResult.Non;
               }
            }
         }
         else if (IsGraphiqueOuPointCenter)
         {
            if (ListeChampsLignes.Any() || ListeChampsColonnes.Any() || ListeChampsIndicateursGraphiques.Any() || ListeChampsIndicateursGraphiquesSecondaires.Any() || ListeChampsIndicateursGraphiquesTertiaires.Any())
            {
               var resultatGraphique = GalroVik.FW.Classe.Prompt.ShowMessage(Traduction.rs_VVRemplacerChampWaterfallGraphique, EnumCustomDialogIcons.Question, EnumBoutonsDialog.OuiNon);
               if (resultatGraphique == EnumDialogResult.Oui)
               {
                  UpdateSelectedTypeReport();
                  return;
               }
               else
               {
                  isSondeAjoutee = resultatGraphique == EnumDialogResult.Non;
               }
            }
         }
         else if (IsTypeCarte)
         {
            if (ListeChampsLignes.Any() || ListeChampsIndicateursChoroplethe.Any() || ListeChampsIndicateursMarqueur.Any() || ListeChampsIndicateursInfobulle.Any())
            {
               var resultatCarte = GalroVik.FW.Classe.Prompt.ShowMessage(Traduction.rs_VVRemplacerChampWaterfallCarte, EnumCustomDialogIcons.Question, EnumBoutonsDialog.OuiNon);
               if (resultatCarte == EnumDialogResult.Oui)
               {
                  UpdateSelectedTypeReport();
                  return;
               }
               else
               {
                  isSondeAjoutee = resultatCarte == EnumDialogResult.Non;
               }
            }
         }
         else if (IsTypeSecteurAnneau)
         {
            if (ListeChampsLignes.Any() || ListeChampsIndicateurs.Any())
            {
               // No question is asked for this type. The fixed Non makes the flag true whenever a
               // line or indicator field exists.
               var resultatSecteur = EnumDialogResult.Non;
               isSondeAjoutee = resultatSecteur == EnumDialogResult.Non;
            }
         }
         else if (SelectedTypeReportVM == EnumTypeReportVM.KPI)
         {
            if (ListeChampsCellules.Any())
            {
               // As with the ring chart branch, the KPI case never prompts, so the flag is true
               // exactly when ListeChampsCellules has items.
               var resultatKpi = EnumDialogResult.Non;
               isSondeAjoutee = resultatKpi == EnumDialogResult.Non;
            }
         }
         // The action receives the current type as the starting point and Waterfall as the target,
         // along with whether the flag was set above.
         var action = BuilderDC.GetActionChangerReportType(this, SelectedTypeReportVM, EnumTypeReportVM.Waterfall, isSondeAjoutee);
         UndoRedoManager.AjouterEtDo(action);
      }
      /// <summary>
      /// The base class returns false for each of these flags and does nothing in the empty update
      /// methods, so only overrides change the branches taken above.
      /// </summary>
      public virtual bool IsTypeGraphiqueCenter => false;
      public virtual bool IsTypeGraphiqueSimpleCenter => false;
      public virtual bool IsTypeGraphiqueCombinedCenter => false;
      public virtual bool IsTypeSecteurAnneau => false;
      public virtual bool IsAfficherPersonnalisationGraphiqueCenter => false;
      public virtual bool IsGraphiqueOuSecteurAnneauOuPointCenter => false;
      public virtual bool IsTypeBullePoint => false;
      public virtual bool IsTypeBulle => false;
      public virtual bool IsGraphiqueOuPointCenter => false;
      public virtual bool IsTypeCarte => false;
      public virtual void MettreAJourProprietesCarteCenter()
      {
      }
      public virtual bool IsConditionCenter => false;
      public virtual void MettreAJourProprietesConditionCenter()
      {
      }
      public virtual bool IsTypeKPICenter => false;
      public virtual bool IsSousReportKPI => false;
      /// <summary>
      /// The `is` test yields false when Source is null, so the button is hidden until a source of
      /// that type is set.
      /// </summary>
      public bool IsButtonVoirSQLVisible => ObjetBinded.Source is SourceReportProjetBase;
      public string ToolTipRequeteSQL
      {
         get
         {
            // The checks run in a fixed order and the first failure decides the text. For example,
            // a source that is not MySystem returns the Excel/REST message even when no model is
            // selected.
            if (ObjetBinded.Source == null)
            {
               return Traduction.rs_VeuillezSelectionnerSourceModele;
            }

            if (ObjetBinded.Source.IsMySystem == false)
            {
               return Traduction.rs_FonctionnaliteIndisponibleSourcesFichierExcelRest;
            }

            if (ObjetBinded.Modele == null)
            {
               return Traduction.rs_VeuillezSelectionnerModele;
            }

            if (ObjetBinded.Modele.IsModeleFichierSansChargement)
            {
               return Traduction.rs_FonctionnaliteIndisponibleModelesSansChargementFichiersPlats;
            }

            // The rule state is read as last computed. RegleVM.Verifier is called in
            // CanExecuteVoirRequeteSql, not here.
            if (RegleVM.IsRespected == false)
            {
               return RegleVM.Description;
            }

            return Traduction.rs_VoirLaRequeteSQL;
         }
      }
      /// <summary>
      /// The command is created on first access and cached in commandeAjoutChamp, so later reads
      /// return the same instance.
      /// </summary>
      public ICommand VoirRequeteSQLCommand => commandeAjoutChamp ?? (commandeAjoutChamp = new DelegateCommand(ShowReportRequests, CanExecuteVoirRequeteSql));
      private bool CanExecuteVoirRequeteSql()
      {
         // Unlike the tooltip, a null model does not block here. Execution then depends only on
         // the rule check.
         if (ObjetBinded.Source == null || ObjetBinded.Source.IsMySystem == false || (ObjetBinded.Modele != null && ObjetBinded.Modele.IsModeleFichierSansChargement))
         {
            return false;
         }

         // Verifier must run before IsRespected is read so the result reflects the current report
         // state.
         RegleVM.Verifier();

         // Every evaluation of the can-execute check raises this property-change notification, so
         // bound views refresh whenever the command state is queried.
         OnPropertyChanged(champsCalculedPropertyName);

         return RegleVM.IsRespected;
      }
   }
}
