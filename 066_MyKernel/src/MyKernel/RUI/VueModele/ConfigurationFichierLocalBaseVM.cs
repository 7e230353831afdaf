using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Classe.AccesDonnees;
using MyKernel.BI.BI.Classe.Ruban;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.RequeteursSys;
using MyKernel.BI.Service.Streaming;
using MyKernel.RUI.Commun.Regle;
using MyKernel.RUI.Helper;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;
using MyTranslation.FW;
using MyTranslation.FW.MyEnum;

namespace MyKernel.RUI.VueModele
{
	public abstract class ConfigurationFichierLocalBaseVM : ConfigurationFichierBaseVM, IFichierVerifiable
	{
		#region Variables

		private DriveRUIHelper _DriveRUIHelper;

		private readonly ConfigurationFichier _ConfigurationFichier;
		private readonly GestionnaireFichierSource _Gestionnaire;

		private RegleBase _RegleFichierExiste;
		private RegleBase _RegleConsoFichierExiste;

		private readonly ObservableCollection<NommableValeurVM<EnumSourceFichier>> _SourcesDeFichier;
		private readonly SelectionDriveVM _SelectionOneDrive;

		private bool _IsOneDriveModified;

		private readonly string _NomDossierDataUnique;

		private static readonly string _NomPropriete_CheminFichierAAfficher =
			ReflexionHelper<ConfigurationFichierLocalBaseVM>.GetNomMembreAvecAjout(_ => _.CheminFichierAAfficher);

		private bool _IsUploadServeur;
		private static readonly string _NomPropriete_IsUploadServeur =
			ReflexionHelper<ConfigurationFichierLocalBaseVM>.GetNomMembreAvecAjout(_ => _.IsUploadServeur);

		private NommableValeurVM<EnumSourceFichier> _SelectedSourceDeFichier;
		private static readonly string _NomPropriete_SelectedSourceDeFichier =
			ReflexionHelper<ConfigurationFichierLocalBaseVM>.GetNomMembreAvecAjout(_ => _.SelectedSourceDeFichier);


		private static readonly string _NomPropriete_IsConsoFichiers =
			ReflexionHelper<ConfigurationFichierLocalBaseVM>.GetNomMembreAvecAjout(_ => _.IsConsoFichiers);
		private static readonly string _NomPropriete_MasqueConsoFichiers =
			ReflexionHelper<ConfigurationFichierLocalBaseVM>.GetNomMembreAvecAjout(_ => _.MasqueConsoFichiers);

		private ICommand _OuvrirFichierCommand;
		#endregion Variables

		#region Accesseurs

		private ConfigurationFichier GetConfigurationFichier()
		{
			return _ConfigurationFichier;
		}

		public GestionnaireFichierSource Gestionnaire
		{
			get { return _Gestionnaire; }
		}

		public RegleBase RegleFichierExiste
		{
			get { return _RegleFichierExiste; }
			protected set { _RegleFichierExiste = value; }
		}

		public RegleBase RegleConsoFichierExiste
		{
			get { return _RegleConsoFichierExiste; }
			protected set { _RegleConsoFichierExiste = value; }
		}

		public ObservableCollection<NommableValeurVM<EnumSourceFichier>> SourcesDeFichier
		{
			get { return _SourcesDeFichier; }
		}


		public SelectionDriveVM SelectionOneDrive
		{
			get
			{
				return _SelectionOneDrive;
			}
		}

		public bool IsOneDriveModified
		{
			get { return _IsOneDriveModified; }
			private set { _IsOneDriveModified = value; }
		}

		public string NomDossierDataUnique
		{
			// The suffix is removed without regard to case.
			get { return _NomDossierDataUnique.Remplacer(StringHelper._ExtensionASupprimerDansNomDossierData, string.Empty, StringComparison.OrdinalIgnoreCase); }
		}

		/// <summary>
		/// Chemin du fichiers contenant les données sources.
		/// </summary>
		public string CheminFichierAAfficher
		{
			get { return CheminFichier.GetPath(false); }
			set
			{
				CheminFichier.StringToPath(value);
				MiseAJourCheminFichier();
			}
		}

		/// <summary>
		/// Chemin du fichier contenant les données sources.
		/// </summary>
		protected MyPath CheminFichier
		{
			// This assumes the configuration's access is always an AccesLocal. Any other type
			// throws InvalidCastException.
			get { return ((AccesLocal)GetConfigurationFichier().AccesFichier).CheminFichier; }
			set
			{
				CheminFichier.Copy((ICopyable)value, CopyArgs.Defaut);
				MiseAJourCheminFichier();
			}
		}

		public bool IsUploadServeur
		{
			get { return _IsUploadServeur; }
			set
			{
				_IsUploadServeur = value;
				OnPropertyChanged(_NomPropriete_IsUploadServeur);
				RegleFichierExiste.Verifier();
				RegleConsoFichierExiste.Verifier();
			}
		}

		public NommableValeurVM<EnumSourceFichier> SelectedSourceDeFichier
		{
			get
			{
				return _SelectedSourceDeFichier;
			}
			set
			{
				_SelectedSourceDeFichier = value;
				OnPropertyChanged(_NomPropriete_SelectedSourceDeFichier);
				((AccesLocal)GetConfigurationFichier().AccesFichier).IsDrive = _SelectedSourceDeFichier.Valeur == EnumSourceFichier.OneDrive;

				if (((AccesLocal)GetConfigurationFichier().AccesFichier).IsDrive)
				{
					((AccesLocal)GetConfigurationFichier().AccesFichier).IsConsoFichiers = false;
					OnPropertyChanged(_NomPropriete_IsConsoFichiers);
				}

				// Any change of source clears the path. The old path belongs to the other kind of
				// source.
				CheminFichier.Vider();
				MiseAJourCheminFichier();
			}
		}

		public bool IsConsoFichiers
		{
			get { return ((AccesLocal)GetConfigurationFichier().AccesFichier).IsConsoFichiers; }
			set
			{
				((AccesLocal)GetConfigurationFichier().AccesFichier).IsConsoFichiers = value;
				OnPropertyChanged(_NomPropriete_IsConsoFichiers);

				// Merging files and uploading to the server cannot both be on. The field is set
				// directly, and the rules are checked again below.
				if (value)
				{
					_IsUploadServeur = false;
					OnPropertyChanged(_NomPropriete_IsUploadServeur);
				}

				// The path is cleared because a single file path and a merge folder are not
				// interchangeable.
				CheminFichier.Vider();
				MiseAJourCheminFichier();
				RegleFichierExiste.Verifier();
				RegleConsoFichierExiste.Verifier();
				CommandHelper.MettreAJourCanExecute();
			}
		}

		public string MasqueConsoFichiers
		{
			get { return ((AccesLocal)GetConfigurationFichier().AccesFichier).MasqueConsoFichiers; }
			set { SetMasqueConsoFichiers(value); }
		}

		public ICommand OuvrirFichierCommand
		{
			// The command is created on first access and then reused.
			get { return _OuvrirFichierCommand ?? (_OuvrirFichierCommand = new DelegateCommand(DoOuvrirFichierCommand, OuvrirFichierCanExecute)); }
		}

		protected async Task<RetourAvecErreur<DriveRUIHelper>> DriveHelper()
		{
			// This uses the selected drive without a null check on SelectionOneDrive, and that
			// object is only created on the data side.
			if (_DriveRUIHelper == null && SelectionOneDrive.SelectedDrive != null)
			{
				// The helper is built and authenticated once, then cached. It is dropped again
				// when authentication fails or when the drive callback below changes the account,
				// so the next call builds a fresh one.
				Tuple<TokenBase, Drive> tokenDrive = GetTokenDrive();
				_DriveRUIHelper = DriveRUIHelper.Creer(SelectionOneDrive.SelectedDrive.Valeur.TypeDeDrive, tokenDrive.Item1.TypeToken, _ConfigurationMySystem);

				var retourAvecErreur = await _DriveRUIHelper.Authentifier(tokenDrive.Item1, tokenDrive.Item2, true);
				if (!retourAvecErreur.IsOperationReussie)
				{
					_DriveRUIHelper = null;
					return retourAvecErreur.ToRetour<DriveRUIHelper>();
				}
			}

			// This covers both cases: no drive is selected, or the cache is still empty.
			if (_DriveRUIHelper == null)
			{
				return new RetourAvecErreur<DriveRUIHelper>(null, false, Traduction.rs_AucunCompteSelectionne);
			}

			return _DriveRUIHelper;
		}

		internal async Task<IRetourAvecErreur> SynchroniserFichierSourceAsync()
		{
			try
			{
				// DoEvents lets the busy indicator and its label show before the awaited upload
				// starts.
				IsTravailEnCours = true;
				LibelleTravauxEnCours = Traduction.rs_EnvoiFichierSourceSurServeur;
				ThreadingHelper.DoEvents();

				AccesLocal acces = GetConfigurationFichier().AccesFichier as AccesLocal;
				// The old path is read before the upload, because the upload rewrites
				// CheminFichier with the server file name. The comparison below then tells whether
				// the saved configuration really changed.
				string ancien = acces != null
									? acces.CheminFichier.GetPath(false)
									: string.Empty;

				IRetourAvecErreur telechargementOk = await DoVerifierEtTelechargerCheminFichier(this.CheminFichier.GetPath(false),
				                                                                                GetConfigurationFichier().AccesFichier as AccesLocal,
				                                                                                this.ModeleFichier.GetNomDossierDataUnique(),
				                                                                                _IsUploadServeur);
				if (!telechargementOk.IsOperationReussie)
				{
					return telechargementOk;
				}

				acces = GetConfigurationFichier().AccesFichier as AccesLocal;
				// The comparison ignores case, so "C:\A.csv" and "c:\a.csv" do not count as a
				// modification.
				if (acces != null && !string.Equals(ancien, acces.CheminFichier.GetPath(false), StringComparison.OrdinalIgnoreCase))
				{
					HasModifications = true;
				}

				return RetourAvecErreur.OperationReussie;
			}
			finally
			{
				IsTravailEnCours = false;
				LibelleTravauxEnCours = String.Empty;
			}
		}

		private async Task<IRetourAvecErreur> DoVerifierEtTelechargerCheminFichier(string cheminLocal,
																		 AccesLocal accesLocal,
																		 string nomDossierData,
																		 bool isSourceVerifiee)
		{
			// When uploading, both paths change only if the local file exists. A missing file
			// leaves the paths untouched and still returns success.
			if (isSourceVerifiee)
			{
				if (FileHelper.IsFichierExiste(cheminLocal))
				{
					using (StreamingClient streamingClient = new StreamingClient(_ConfigurationMySystem, _Projet.Nom))
					{
						MyMessageRetour retour = await streamingClient.EnvoyerFichier(nomDossierData,
																											   cheminLocal,
																											   EnumEmplacementFichier.Client,
																											   true);
						if (!retour.IsOperationReussie)
						{
							return retour;
						}

						// After the upload, CheminFichier holds the server file name and
						// CheminFichierServeur holds the full server path.
						// IsVerifierExistanceFichierSurServeur relies on that name being relative.
						accesLocal.CheminFichier.StringToPath(retour.NomFichier);
						accesLocal.CheminFichierServeur.StringToPath(retour.CheminComplet);
					}
				}
			}
			else
			{
				// Without an upload, the local path is stored as both the client and the server
				// path.
				accesLocal.CheminFichier.StringToPath(cheminLocal);
				accesLocal.CheminFichierServeur.StringToPath(cheminLocal);
			}

			return RetourAvecErreur.OperationReussie;
		}

		protected Tuple<TokenBase, Drive> GetTokenDrive()
		{
			Drive drive = null;
			TokenBase tokenBase = null;
			if (SelectedSourceDeFichier.Valeur == EnumSourceFichier.OneDrive)
			{
				if (SelectionOneDrive?.SelectedDrive != null)
				{
					drive = SelectionOneDrive.SelectedDrive.Valeur;
					tokenBase = SelectionOneDrive.Token;
				}
			}

			return Tuple.Create(tokenBase, drive);
		}
		#endregion Accesseurs

		protected ConfigurationFichierLocalBaseVM(ModeleFichier modele,
												SelecteurMultiple<ChampBaseLocalBaseVM> selecteurChampDestination,
												SelecteurMultiple<ChampSourceVM> selecteurChampSource,
												PersistanceMySystemClientLecture persistance,
												EnumLangue langueParDefaut,
												ConfigurationServeur configurationMySystem,
												Projet projet,
												bool isCreation,
												bool isVerrouilled)
			: base(modele, selecteurChampDestination, selecteurChampSource, langueParDefaut, configurationMySystem, projet, isCreation, isVerrouilled)
		{
			_ConfigurationFichier = modele.Configuration;
			_Gestionnaire = new GestionnaireFichierSource(new ManagerCheminFichier(GetConfigurationFichier()));
			_NomDossierDataUnique = modele.GetNomDossierDataUnique();

			IdentifiantConnexion idOneDrive = projet?.IdentifiantConnexion ?? new IdentifiantConnexion();

			_SourcesDeFichier = new ObservableCollection<NommableValeurVM<EnumSourceFichier>>(SourceFichierHelper.GetAll().Select(_ => new NommableValeurVM<EnumSourceFichier>(_, source => source.ToString(), null)));

			// The drive selection exists only on the data side. Elsewhere _SelectionOneDrive stays
			// null, and the source is always the first entry.
			if (IsZalralinData)
			{
				persistance.ChargerIdentifiantConnexion(idOneDrive);

				AccesLocal acces = (AccesLocal)GetConfigurationFichier().AccesFichier;

				if (acces.IsDrive)
				{
					// The field is set directly, not through the setter. The setter would clear
					// the path and call the rules, which do not exist yet at this point.
					_SelectedSourceDeFichier = SourcesDeFichier.First(_ => _.Valeur == EnumSourceFichier.OneDrive);
				}
				else
				{
					_SelectedSourceDeFichier = SourcesDeFichier.First();
				}

				_SelectionOneDrive = new SelectionDriveVM(acces,
														  projet,
														  () => ModeleFichier.Identifiant,
														  () =>
														  {
															  IsOneDriveModified = true;
															  RegleFichierExiste?.Verifier();
															  RegleConsoFichierExiste?.Verifier();
															  CommandHelper.MettreAJourCanExecute();
														  },
														  () =>
														  {
															  IsOneDriveModified = true;
															  // This runs when the account changes. It drops the
															  // cached, authenticated helper.
															  _DriveRUIHelper = null;
														  },
														  (PersistanceMySystemClientProgramation)persistance,
														  true,
														  configurationMySystem);
				SelectionOneDrive.Initialiser();
			}
			else
			{
				_SelectedSourceDeFichier = SourcesDeFichier.First();
			}

			// The rules must be created before anything calls a setter or MiseAJourCheminFichier,
			// because those call Verifier on them.
			RegleFichierExiste = new RegleFichierExiste(EnumEmplacementFichier.Client, _NomDossierDataUnique, persistance, idOneDrive, this, _ConfigurationMySystem);
			RegleFichierExiste.Verifier();
			Regles.Add(RegleFichierExiste);


			RegleConsoFichierExiste = new RegleConsoFichierExiste(() => CheminFichier,
																  () => MasqueConsoFichiers,
																  VerifierRegleExistanceDossier,
																  persistance,
																  idOneDrive);
			RegleConsoFichierExiste.Verifier();
			Regles.Add(RegleConsoFichierExiste);

			// Initialiser may have fired the callbacks above, so the flag is reset once building
			// is done.
			IsOneDriveModified = false;


			//Pour les nouveaux projets.
			_IsUploadServeur = AccesLocal.IsUploadDansProjet(CheminFichier);
		}

		protected virtual bool VerifierRegleExistanceFichier()
		{
			// This rule and VerifierRegleExistanceDossier never apply together. The file rule is
			// for a single file, the folder rule is for merging. Both need a path that is not
			// empty.
			return IsConsoFichiers == false && CheminFichier.IsVide() == false;
		}

		protected virtual bool VerifierRegleExistanceDossier()
		{
			return IsConsoFichiers && CheminFichier.IsVide() == false;
		}

		protected abstract bool OuvrirFichierCanExecute();
		/// <summary>
		/// A file is opened only outside the data side. On the data side the command does nothing.
		/// </summary>
		private void DoOuvrirFichierCommand()
		{
			try
			{
				if (IsZalralinData == false)
				{
					ProcessHelper.Start(CheminFichier.GetPath(false), string.Empty, false, false, false);
				}
			}
			catch (Exception ex)
			{
				Journal.EcrireException(ex);
				Prompt.ShowException(ex);
			}
		}

		#region SetHasModifications
		/// <summary>
		/// The mask changes which files are read, so the preview and the request engine are reset.
		/// Then every rule is checked again.
		/// </summary>
		protected virtual void SetMasqueConsoFichiers(string masque)
		{
			((AccesLocal)_ConfigurationFichier.AccesFichier).MasqueConsoFichiers = masque;

			OnPropertyChanged(_NomPropriete_MasqueConsoFichiers);

			IsApercuAJour = false;

			HasModifications = true;

			SetVisualisationNew(null);
			CreateRequeteur();
			MyVerifierConfigurationFichier().Verifier();
			RegleFichierExiste.Verifier();
			RegleConsoFichierExiste.Verifier();

			CommandHelper.MettreAJourCanExecute();
		}
		#endregion SetHasModifications

		/// <summary>
		/// The order matters: the preview is dropped and the request engine is rebuilt before the
		/// rules are checked against the new path.
		/// </summary>
		protected virtual void MiseAJourCheminFichier()
		{
			OnPropertyChanged(_NomPropriete_CheminFichierAAfficher);

			IsApercuAJour = false;
			HasModifications = true;

			SetVisualisationNew(null);
			CreateRequeteur();
			MyVerifierConfigurationFichier().Verifier();

			RegleFichierExiste.Verifier();
			RegleConsoFichierExiste.Verifier();

			CommandHelper.MettreAJourCanExecute();
		}

		internal override bool VerifierFichierSourceIdentique()
		{
			// Only cheap checks are done here, before any download. During creation the result is
			// always false, so no server call is made.
			if (!RegleFichierExiste.IsRespected ||
				!RegleConsoFichierExiste.IsRespected ||
				!MyVerifierConfigurationFichier().IsRespected ||
				_IsCreation)
			{
				return false;
			}

			try
			{
				LibelleTravauxEnCours = Traduction.rs_VerifierCompatibiliteFichier;
				IsTravailEnCours = true;
				ThreadingHelper.DoEvents();

				// The source and related files must be downloaded before the request engine can
				// compare them.
				IRetourAvecErreur retourToken = TelechargerSourceEtFichiersDecroisement();
				if (retourToken.IsOperationReussie == false)
				{
					Prompt.ShowRetourAvecErreur(retourToken);
					return false;
				}

				RetourAvecErreur<bool> verifierFichierSourceIdentitque = _Requeteur.IsFichierSourceIdentique();
				if (!verifierFichierSourceIdentitque.IsOperationReussie)
				{
					Prompt.ShowRetourAvecErreur(verifierFichierSourceIdentitque);
					return false;
				}
				return verifierFichierSourceIdentitque.Retour;
			}
			finally
			{
				IsTravailEnCours = false;
				LibelleTravauxEnCours = String.Empty;

				// The commands are refreshed after the busy flag is cleared, so their CanExecute
				// sees the work as finished.
				CommandHelper.MettreAJourCanExecute();
			}
		}

		internal override bool IsEtapeTerminee(EnumEtapeConfigurationFichier etape)
		{
			switch (etape)
			{
				case EnumEtapeConfigurationFichier.ParametresFichier:
				case EnumEtapeConfigurationFichier.ChampPourReport:
					return base.IsEtapeTerminee(etape);
				case EnumEtapeConfigurationFichier.ApercuFichier:
				case EnumEtapeConfigurationFichier.DecroisementDonnees:
					return IsApercuAJour;
				default:
					// Any step other than the four listed throws ArgumentOutOfRangeException.
					throw new ArgumentOutOfRangeException();
			}
		}

		#region IFichierAVerifier

		public RetourAvecErreur<Tuple<TokenBase, Drive>> TokenOneDrive
		{
			get { return (RetourAvecErreur<Tuple<TokenBase, Drive>>)GetTokenDrive(); }
		}

		public MyPath Fichier { get { return CheminFichier; } }

		public bool IsAVerifier { get { return VerifierRegleExistanceFichier(); } }

		public bool IsFichierDrive
		{
			get { return SelectedSourceDeFichier.Valeur == EnumSourceFichier.OneDrive && (SelectionOneDrive?.SelectedDrive != null); }
		}

		public bool IsFichierServeur { get { return IsVerifierExistanceFichierSurServeur(); } }
		protected bool IsVerifierExistanceFichierSurServeur()
		{
			if (!IsZalralinData)
			{
				return false;
			}

			// Without an upload, the path already points to the server side. With an upload, only
			// a relative path, meaning a file name set by the upload, is on the server.
			if (!_IsUploadServeur)
			{
				return true;
			}

			return !PathHelper.IsCheminAbsolu(CheminFichier.GetPath(false));
		}

		#endregion IFichierAVerifier

		public override void AjouterChampDestinationsManquants()
		{
			// Missing destination fields are generated only outside the data side.
			if (IsZalralinData)
			{
				return;
			}

			GenererNomsChampVariables();
#if CHAMPS_SOURCE_PAR_POSITION
			_Requeteur.CreerChampDestinationFromSourceAvecRecalculeDuType(true, ModeleFichier, Visualisation, _LangueParDefaut);
#endif
			MettreAJourChampsDestination();

			foreach (ChampLocalVM champLocal in ChampVMHelper.EnumererArbreChamp(ChampsDestinations).OfType<ChampLocalVM>())
			{
				champLocal.RegleFormuleValide.Verifier();
			}
		}

	}
}
