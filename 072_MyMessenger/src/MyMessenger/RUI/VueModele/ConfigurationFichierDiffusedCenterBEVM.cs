/*
 * Configuration view model for one diffused file in a center BE diffusion, adding a version
 * number, a count of kept updates and a version description to the base configuration. The
 * constructor copies these three values from the bound object and loads the versions already used
 * through the supplied delegate. It then registers a rule that the version number must not be one
 * of those versions. For a new assistant diffusion it forces a version increment. When modifying,
 * it sets the file data options from the parent diffusion's public settings.
 */
using App.Search;
using MyCore.FW.Helper;
using MyException.FW;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.RUI.Vue;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using MyMessenger.BI.BI.MyEnum;
using MyMessenger.RUI.Helper;
using MyPersistanceCenter.Interface.Classes.DTO;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace MyMessenger.RUI.VueModele
{
   public sealed class ConfigurationFichierDiffusedCenterBEVM : ConfigurationFichierDiffusedBaseVM
   {
      private readonly DiffusionCenterBEVM _diffusion;

      /// <summary>
      /// Versions already used for this diffusion, compared case-insensitively; empty when the
      /// delegate's result could not be read.
      /// </summary>
      private readonly IReadOnlyList<string> _dernieresVersionsPourveuesDeDiffusion;

      private readonly RegleLambda _regleNumeroVersion;

      /// <summary>
      /// Hides the base field so the model is typed as DiffusedFileVM; GetConfigurationFichier
      /// returns this instance.
      /// </summary>
      private new readonly DiffusedFileVM _modele;

      private readonly bool _isAssistantCenterBE;
      /// <summary>
      /// The property names passed to OnPropertyChanged are resolved once here from the property
      /// expressions, so notifications stay in step with the property names.
      /// </summary>
      static ConfigurationFichierDiffusedCenterBEVM()
      {
         _nomProprieteNumeroVersion = ReflexionHelper<ConfigurationFichierDiffusedCenterBEVM>
            .GetNomMembreAvecAjout(x => x.NumeroVersion);
         _nomProprieteNombreMisesAJourConserva = ReflexionHelper<ConfigurationFichierDiffusedCenterBEVM>
             .GetNomMembreAvecAjout(x => x.NombreMisesAJourConserved);
         _nomProprieteDescriptionVersion = ReflexionHelper<ConfigurationFichierDiffusedCenterBEVM>
            .GetNomMembreAvecAjout(x => x.DescriptionVersion);
      }

      internal ConfigurationFichierDiffusedCenterBEVM(
         DiffusedFileVM configurationDiffusion,
         Projet source,
         EnumTypeDiffusion typeDiffusion,
         bool  isModifie,
         DiffusionCenterBEVM diffusion,
         UndoRedoManager undoRedoManager,
         SourceProjetClient sourceBlocageSource,
         bool isAssistantCenterBE,
         Func<RetourAvecErreur<List<MyPersistanceCenter.Interface.Classes.DTO.VersionsHistoryCenterDTO>>> dernieresVersionsPourDiffusion,
         string destinationParDefaut = "",
         bool? isProbindsMesuresOriginalDocumentDefautValue = null) : base(configurationDiffusion, source, typeDiffusion, isModifie, diffusion, undoRedoManager,
         sourceBlocageSource, true, destinationParDefaut, isProbindsMesuresOriginalDocumentDefautValue)
      {
         _isAssistantCenterBE = isAssistantCenterBE;
         _modele = configurationDiffusion;
         _diffusion = diffusion;
         // Backing fields are written directly so that no change notification and no rule check
         // happen before the rule exists.
         _numeroVersion = configurationDiffusion.ObjetBinded.NumeroVersion;
         _nombreMisesAJourConserved = configurationDiffusion.ObjetBinded.NombreMisesAJourConserved;
         _descriptionVersion = configurationDiffusion.ObjetBinded.DescriptionVersion;
         var listeVersionParVersion = new List<string>();
         // If the delegate's result carries an error, the list stays empty: the uniqueness rule
         // then always passes and IncrementerNumeroVersion changes nothing.
         if ((
               RetourAvecErreurHelper
                  .TryGetRetour(
                     dernieresVersionsPourDiffusion(),
                     out var dernieresVersionsPourDiffusionRetour)))
            listeVersionParVersion.AddRange(dernieresVersionsPourDiffusionRetour.Select(x => x.Version));

         _dernieresVersionsPourveuesDeDiffusion = listeVersionParVersion;

         // The rule must be created and registered before the forced increment below, because the
         // NumeroVersion setter verifies it.
         _regleNumeroVersion = new RegleLambda(ValiderNumeroVersion, EnumRegleIcone.Error);
         Regles.Add(RegleNumeroVersion);
         // Forced, so the number is regenerated even when it still equals the model's number.
         if (_isAssistantCenterBE && !isModifie)
         {
            // Il faut en cas de nouvelle diffusion regénérer le numéro de version
            IncrementerNumeroVersion(true);
         }

         if (isModifie)
         {
            LoadDiffusionPublicParameter();
         }
      }


      public RegleLambda RegleNumeroVersion => _regleNumeroVersion;

      internal DiffusedFileVM GetConfigurationFichier() => _modele;

      public bool IsAssistantCenterBE => _isAssistantCenterBE;

      private string _numeroVersion;
      private static readonly string _nomProprieteNumeroVersion;
      public string NumeroVersion
      {
         get => _numeroVersion;
         set
         {
            _numeroVersion = value;
            OnPropertyChanged(_nomProprieteNumeroVersion);
            // Null-conditional because the setter may run before the rule field is assigned.
            RegleNumeroVersion?.Verifier();
         }
      }

      private int _nombreMisesAJourConserved;
      private static readonly string _nomProprieteNombreMisesAJourConserva;
      public int NombreMisesAJourConserved
      {
         get => _nombreMisesAJourConserved;
         set
         {
            _nombreMisesAJourConserved = value;
            OnPropertyChanged(_nomProprieteNombreMisesAJourConserva);
         }
      }

      private string _descriptionVersion;
      private static readonly string _nomProprieteDescriptionVersion;
      public string DescriptionVersion
      {
         get => _descriptionVersion;
         set
         {
            _descriptionVersion = value;
            OnPropertyChanged(_nomProprieteDescriptionVersion);
         }
      }

      /// <summary>
      /// Checking the attached file name re-runs the recipient rule.
      /// </summary>
      protected override void ValiderNomFichierJoint() => RegleDestinataire?.Verifier();

      /// <summary>
      /// Fails when the current number matches a used version, ignoring case: with used versions
      /// "1.0" and "1.1", "1.1" fails, "V1.1" matched against "v1.1" also fails, and "1.2" passes.
      /// </summary>
      private RetourAvecErreur ValiderNumeroVersion() =>
         new RetourAvecErreur(
            !_dernieresVersionsPourveuesDeDiffusion.Contains(_numeroVersion, StringComparer.OrdinalIgnoreCase),
            Traduction.rs_NumeroVersionDiffusionNonUnique);
      /// <summary>
      /// Leaves a null number alone. When not forced and the number differs from the one on the
      /// model from GetConfigurationFichier, the user's value is kept. Otherwise, if there is
      /// version history, the helper's result goes through the setter, which notifies and re-checks
      /// uniqueness.
      /// </summary>
      protected override void IncrementerNumeroVersion(bool isForcerIncrementation)
      {
         if (_numeroVersion == null)
         {
            return;
         }

         if (_numeroVersion != GetConfigurationFichier().NumeroVersion && !isForcerIncrementation)
         {
            // On touche a pas au numero de version
            // L'utilisateur l'a sûrement déjà modifié
            return;
         }

         if (_dernieresVersionsPourveuesDeDiffusion.Count > 0)
         {
            this.NumeroVersion = DiffusionCenterVersionHelper
               .IncrementerVersion(
                  _dernieresVersionsPourveuesDeDiffusion,
                  _numeroVersion);
         }
      }

      /// <summary>
      /// If the parent's IsDiffusionPublicUndoRedo is false and any schedule is public, comments
      /// are removed and Tableaux is selected. In every other case comments are kept and
      /// TableauxHistorique is selected. First throws if the list lacks that value. The file data
      /// is then updated from the parent's IsDiffusionPublic.
      /// </summary>
      private void LoadDiffusionPublicParameter()
      {
         if (_diffusion.GetConstructionDiffusionVM().IsDiffusionPublicUndoRedo == false
            && _diffusion.GetConstructionDiffusionVM().Programmations.Any(uneProgrammation => uneProgrammation.IsDiffusionPublic == true))
         {
            ConfigurationFichierOrigine.IsSupprimerCommentairesTelbeZa = true;
            ConfigurationFichierOrigine.SelectedDonneeFichier = ConfigurationFichierOrigine.ListeDonneeFichier.First(x => x.Valeur == EnumDonneeFichier.Tableaux);
         }
         else
         {
            ConfigurationFichierOrigine.IsSupprimerCommentairesTelbeZa = false;
            ConfigurationFichierOrigine.SelectedDonneeFichier = ConfigurationFichierOrigine.ListeDonneeFichier.First(x => x.Valeur == EnumDonneeFichier.TableauxHistorique);
         }

         ConfigurationFichierOrigine.MettreAJourDonneesFichier(_diffusion.ObjetBinded.IsDiffusionPublic);
      }

      // Gestion Undo/Redo
      public override UndoRedoBase CreerUndoRedoPourModification() =>
         new EditFichierDiffusedCenterVM(
            this,
            _Configuration,
            this._diffusion,
            this._Source.Nom);

      /// <summary>
      /// Opens a modal explorer starting from the source and the current destination. Only a true
      /// dialog result copies the chosen path into DestinationAAfficher; cancel leaves it
      /// unchanged.
      /// </summary>
      protected override void SelectionneFichierExecute(bool isDestination)
      {
         var lExplorateur = new ExplorateurDossiersDashboardsVM(_Source, Destination);
         var retExplorateur = WindowManager.ShowWindow(new FormExplorateur(lExplorateur), lExplorateur, true, true);
         if (retExplorateur == true)
         {
            DestinationAAfficher = lExplorateur.PathFichier;
         }
      }
   }
}
