/*
 * Dialog view-model that lets the user choose a project source before importing the file given at
 * construction. The constructor fills Sources from the project configuration's sources, and every
 * item is bound to the one SelecteurSource. OK runs IsValide, then OuvrirImport selects the chosen
 * source on the administrator configuration, makes it the selected provider and opens the import
 * window. This dialog closes only when that window returns true. NewProjet opens a
 * project-creation window and rebuilds Sources when it succeeds.
 */
using DevExpress.Mvvm;
using MyAdministrator.RUI.Vue.Forms;
using MyCore.FW.Helper;
using IxbeRix.RUI.Vue.Fenetres;
using IxbeRix.RUI.VueModele;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DelegateCommand = GalroVik.RUI.VueModele.DelegateCommand;

namespace MyAdministrator.RUI.VueModele
{
	public sealed class ImportExtensionChoixProjetDC : ProprieteVueModeleDCBaseBase
	{
		#region Fields

		private readonly AdministratorDC administratorDC;
		private readonly string fichier;
		private readonly SelecteurUnique<NommableValeurVM<SourceBase>> selecteurSource;
		/// <summary>
		/// Computed once for the class and used by the Sources setter, so the notification name
		/// always matches the property.
		/// </summary>
		private static readonly string nomProprieteSources = ReflexionHelper<ImportExtensionChoixProjetDC>.GetNomMembreAvecAjout(vm => vm.Sources);
		private ICommand newProjetCommand;
		private IEnumerable<NommableSourceServeurVM> sources;

		#endregion Fields

		#region Constructors

		public ImportExtensionChoixProjetDC(AdministratorDC administratorDC, string fichier)
		{
			this.administratorDC = administratorDC;
			this.fichier = fichier;
			// This selector is passed to every source item, so the SelectedItem read in
			// OuvrirImport comes from the list built here.
			selecteurSource = new(string.Empty);
			// The initial list of sources is built once here. After that, only NewProjet replaces
			// it.
			Sources = new MyObservableCollectionSimple<NommableSourceServeurVM>(this.administratorDC.ManagerConfigurationAdministratorVM.ManagerConfigurationProjet.GetSources().Select(CreerSourceServeurVM));
		}

		#endregion Constructors

		#region Properties

		public SelecteurUnique<NommableValeurVM<SourceBase>> SelecteurSource => selecteurSource;

		public IEnumerable<NommableSourceServeurVM> Sources
		{
			get => sources;
			set
			{
				sources = value;
				OnPropertyChanged(nomProprieteSources);
			}
		}

		/// <summary>
		/// Created on first access. CanNewProjet enables it only while at least one project server
		/// exists.
		/// </summary>
		public ICommand NewProjetCommand => newProjetCommand ??= new DelegateCommand(NewProjet, CanNewProjet);

		#endregion Properties

		#region Methods

		protected override void OkExecute()
		{
			RetourAvecErreur retourAvecErreur = IsValide();
			if (!retourAvecErreur.IsOperationReussie)
			{
				Prompt.ShowInformation(retourAvecErreur.MessageErreur);
				return;
			}

			// If the import window is cancelled, the dialog stays open so the user can choose
			// again.
			if (OuvrirImport())
				WindowManager.CloseWindow(this, true);
		}

		/// <summary>
		/// Empty: this dialog has nothing to apply outside OkExecute.
		/// </summary>
		protected override void Appliquer()
		{
		}

		private bool CanNewProjet() => administratorDC.ManagerConfigurationAdministratorVM.ServeursProjets.Any();

		private void NewProjet()
		{
			// Only servers whose IsOkPourCreation is true are offered for the new project.
			CreerProjetDC creerProjetDC = new(administratorDC.ManagerConfigurationAdministratorVM, administratorDC.ManagerConfigurationAdministratorVM.ManagerConfigurationProjet.ServeursProjets.Where(serveur => serveur.IsOkPourCreation).ToList());
			// The setter raises the change notification, so bindings pick up the rebuilt list,
			// including the new project.
			if (WindowManager.ShowWindow(new FormCreerProjet(creerProjetDC), creerProjetDC, true))
				Sources = new MyObservableCollectionSimple<NommableSourceServeurVM>(administratorDC.ManagerConfigurationAdministratorVM.ManagerConfigurationProjet.GetSources().Select(CreerSourceServeurVMApresCreation));
		}

		private NommableSourceServeurVM CreerSourceServeurVMApresCreation(SourceBase source) => new NommableSourceServeurVM(source, NomServeurSourceHelper.GetNomServeur(source), s => s.Nom, s => s.ServeurUrl, SelecteurSource);

		private NommableSourceServeurVM CreerSourceServeurVM(SourceBase source) => new NommableSourceServeurVM(source, NomServeurSourceHelper.GetNomServeur(source), s => s.Nom, s => s.ServeurUrl, SelecteurSource);

		private bool OuvrirImport()
		{
			RetourAvecErreur retourAvecErreur = SelectionnerSource(SelecteurSource.SelectedItem.Valeur);
			if (!retourAvecErreur.IsOperationReussie)
			{
				Prompt.ShowRetourAvecErreur(retourAvecErreur);
				return false;
			}
			// Reached only after the source was selected, so the import works on the project just
			// chosen.
			ImportExtensionDC importExtensionDC = new(administratorDC.SelectedProjet, fichier, true);
			return WindowManager.ShowWindow(new FormImport(importExtensionDC), importExtensionDC, true);
		}

		private RetourAvecErreur SelectionnerSource(SourceBase source)
		{
			// The as-cast yields null both when nothing matches and when the match is not a
			// SourceProjetClientVM. Both cases get the not-found message.
			SourceProjetClientVM sourceProjet = administratorDC.ManagerConfigurationAdministratorVM.AllSources.FirstOrDefault(sourceVM => sourceVM.Source is SourceProjetClientBase && sourceVM.Source.IsMemeSource(source)) as SourceProjetClientVM;
			if (sourceProjet is null)
				return new(false, string.Format(Traduction.rs_Projet0PasRetrouveSoitExistePasSoitPasDroitAccess, source.Nom), null, false);
			// A false return is reported as a cancelled authentication, and the provider is left
			// unchanged.
			if (!administratorDC.ManagerConfigurationAdministratorVM.SelectionnerSourceProjet(sourceProjet))
				return new RetourAvecErreur(false, string.Format(Traduction.rs_LAuthentificationProjetXEteAnnule, source.Nom));
			// The provider is set only after SelectionnerSourceProjet succeeded.
			administratorDC.ManagerConfigurationAdministratorVM.SelectedProvider = sourceProjet;
			return RetourAvecErreur.OperationReussie;
		}

		#endregion Methods
	}
}
