/*
 * View model that lets the user pick the language of a client project. Each entry pairs a language
 * id (Item1) with a language value (Item2). Appliquer compares the selected pair with the
 * project's current pair. On any change it writes both values, saves all projects through the
 * manager and reloads the project's view model. A save failure is shown to the user, but the
 * reload still runs.
 */
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.RUI.Helper;
using System;
using System.Collections.ObjectModel;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.MyManager.Classe;
using MyKernel.RUI.VueModele;

internal sealed partial class LanguageSelectionVM : ProprieteVueModeleDCBaseBase
{
	private static readonly String IsLoadingPropertyName = ReflexionHelper<LanguageSelectionVM>.GetNomMembreAvecAjout(n => n.IsLoading);
	private static readonly String SelectedLanguePropertyName = ReflexionHelper<LanguageSelectionVM>.GetNomMembreAvecAjout(n => n.SelectedLangue);

	readonly SourceProjetClient _SourceProjetClient = null;
	readonly ManagerProjetClient _ManagerProjets = null;
	readonly SourceProjetClientVM _ProprieteSourceProjetVM = null;


	internal LanguageSelectionVM(SourceProjetClientVM proprieteSourceProjetVM, ManagerProjetClient managerProjets)
	{
		_ProprieteSourceProjetVM = proprieteSourceProjetVM;
		// Edits go straight to the bound project object, so the values written in Appliquer land
		// on the source the manager saves.
		_SourceProjetClient = proprieteSourceProjetVM.ObjetBinded;
		_ManagerProjets = managerProjets;

		// The collection is created before InitialiserLangues runs, so that call finds an empty
		// collection rather than null.
		_Langues = new ObservableCollection<NommableValeurVM<Tuple<String, String>>>();
		InitialiserLangues();
	}


	Boolean _IsLoading = false;
	public Boolean IsLoading
	{
		get { return _IsLoading; }
		set
		{
			_IsLoading = value;
			OnPropertyChanged(IsLoadingPropertyName);
		}
	}
	

	readonly ObservableCollection<NommableValeurVM<Tuple<String, String>>> _Langues = null;
	public ObservableCollection<NommableValeurVM<Tuple<String, String>>> Langues
	{
		get { return _Langues; }
	}

	NommableValeurVM<Tuple<String, String>> _SelectedLangue = null;
	public NommableValeurVM<Tuple<String, String>> SelectedLangue
	{
		get { return _SelectedLangue; }
		set
		{
			_SelectedLangue = value;
			OnPropertyChanged(SelectedLanguePropertyName);
		}
	}
	
	protected override void Appliquer()
	{
		WindowHelper.SetCursorWait();
		IsLoading = true;

		// With no selection, both values become null. That counts as a change whenever the project
		// has a language set, and it clears them.
		String nouvelleLangue = _SelectedLangue?.Valeur?.Item2;
		String nouvelleIdLangue = _SelectedLangue?.Valeur?.Item1;

		// Ordinal comparison means values differing only in case still count as a change and
		// trigger a save.
		if (String.Equals(nouvelleLangue, _SourceProjetClient.Langue, StringComparison.Ordinal) == false || String.Equals(nouvelleIdLangue, _SourceProjetClient.IdLangue, StringComparison.Ordinal) == false)
		{
			_SourceProjetClient.Langue = nouvelleLangue;
			_SourceProjetClient.IdLangue = nouvelleIdLangue;

			RetourAvecErreur retour = _ManagerProjets.EnregistrerServeursProjets();
			if (!retour.IsOperationReussie)
			{
				Prompt.ShowRetourAvecErreur(retour);
			}
			// Runs after a failed save too, so the view reflects the values now in memory.
			_ProprieteSourceProjetVM.RechargerSource();
		}

		// IsLoading is set to true above and is not reset here.
		WindowHelper.SetCursorNull();
	}
}
