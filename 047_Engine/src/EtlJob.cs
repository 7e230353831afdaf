/*
 * Runs the ETL load for one model. TraiterAsync records the run's context values, starts the
 * stopwatch and checks the source file path. It then builds a source file manager and a
 * SourceQueryRunner, gets a writer from GetProcessusValide, and joins them in a DatabaseIterators
 * that shares the counter container _Requete. A calculation pipeline is prepared and handed to the
 * source, the writer and iterator events are wired to this job, and ExecuterChargement runs,
 * impersonated for DW destinations. The final row counts are copied into _Requete, reported and
 * stored on the model. Each failure sets the state TermineAvecErreur and writes the error log, and
 * all but the file-manager failure also write the CSV ETL log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MyKernel.BI.BI.Classe;
using MyCore.FW.Helper;
using MyCore.FW.Classe;
using MyCore.FW.Interface;
using MyKernel.BI.Moteur.MyEnum;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.BI.MyEditeur;
using MyFile.Data.Helper;
using MyKernel.Engine.Moteur;
using MyKernel.BI.BI.MyEnum;
using MyETL.Engine.Moteur;
using MyETL.Engine.Moteur.Event;
using GalroVik.FW.Classe;
using GalroVik.FW.Interface;
using MyException.FW.Interface;
using MyException.FW.Helper;
using MyKernel.BI.BI.Interface;
using GalroVik.FW.Events;
using MyKernel.BI.Execution.Interface;
using MyETL.Engine.Processus;
using MyKernel.BI.Execution.Classe;
using MyTranslation.FW;
using MyTranslation.FW.Helper;

internal sealed partial class EtlJob : IMyKeyedItem<Modele>, IWorkItem
{
	readonly ETL _Processus;
	/// <summary>
	/// Row counters for this run: the same instance is given to DatabaseIterators, filled from the
	/// load result, and passed to every CSV log write.
	/// </summary>
	readonly CompteurContainer _Requete;
	/// <summary>
	/// Created inside TraiterAsync once the writer exists; it stays null if the run stops at the
	/// path or file-manager checks.
	/// </summary>
	private DatabaseIterators _WorkItemATraiter;
	private string _NomProjet;
	private DateTime _DebutEtl;
	private string _NomMTE;
	private string _IdentifiantConnection;
	private string _EtlIdentifiant;
	private string _ConnectionServeur;
	private string _NomSession;
	private string _NomConnection;
	private string _NomApp;
	private DateTime _FinEtl;
	private string _DateLog;
	private readonly Chronometre _Chronometre;
	private readonly Modele _RefModele;
	private EnumEtatProgression _EtatExecution;
	private EnumEtatProgression _EtatPrecedent;
	private EnumEtatProgression _EtatFinal;
	/// <summary>
	/// Starts empty; the Precedents property below reads ListePrecedents rather than this field
	/// directly.
	/// </summary>
	private readonly List<EtlJob> _Precedent;

	internal EtlJob(ETL processus, Modele mo)
	{
		this._Processus = processus;
		_RefModele = mo;
		_Requete = new CompteurContainer();
		_Chronometre = new Chronometre(false);
		_Precedent = new List<EtlJob>();
	}

	/// <summary>
	/// The model is the key, so one job stands for one model.
	/// </summary>
	public Modele GetKey() => RefModele;

	/// <summary>
	/// Null entries are filtered out, so callers only ever see real predecessor jobs.
	/// </summary>
	public IEnumerable<IWorkItem> Precedents => ListePrecedents.Where(e => e != null);

	/// <summary>
	/// Lance le traitement du modèle
	/// </summary>
	/// <returns></returns>
	internal async Task TraiterAsync(Action<IReadOnlyBaseDeDonnee> action, ConnexionBase connexion, DateTime debutEtl, string nomMTE, string identifiantConnection, string etlIdentifiant, string connectionServeur, string nomSession, string nomConnection, string nomApp, DateTime finEtl, string dateLog, ConfigurationMySystemLocal configuration, ConnexionBaseDeDonnee connexionBaseDeDonnee)
	{
		// These values are kept so that the LogDetailErreur built in any failure path, or by other
		// parts of the class, can carry the same run context.
		_DebutEtl = debutEtl;
		_NomMTE = nomMTE;
		_IdentifiantConnection = identifiantConnection;
		_EtlIdentifiant = etlIdentifiant;
		_ConnectionServeur = connectionServeur;
		_NomSession = nomSession;
		_NomConnection = nomConnection;
		_NomApp = nomApp;
		_FinEtl = finEtl;
		_DateLog = dateLog;

		// Started before any check, so the duration logged in the CSV for an early failure still
		// covers the time spent up to that point.
		Chronometre.Start();

		_NomProjet = configuration.NomProjet;
		// The source path is checked before anything else is built; on failure only its
		// MessageErreur is logged, without a detail text.
		RetourAvecErreur retour0 = GetCheminFichierSource();

		if (!retour0.IsOperationReussie)
		{
			// The log entry's state label is Erreur, while the job's own execution state is set to
			// TermineAvecErreur just below; both dates use the display format from
			// AppelantETLHelper.
			LogDetailErreur logdetailErreur = new LogDetailErreur(Editeur.VersionComplete, _DateLog, Editeur.GetLibelle(_Processus.GetJeton().Produit), _NomProjet,
						RefModele.NomComplet, DocumentNomHelper.ETLNomDocument, null, retour0.MessageErreur, EtatETLHelper.GetLibelle(EnumEtatProgression.Erreur),
						debutEtl.ToString(AppelantETLHelper.GetFormatDateTimeAffichage()), nomMTE, identifiantConnection, etlIdentifiant, connectionServeur,
						nomSession, nomConnection, nomApp, finEtl.ToString(AppelantETLHelper.GetFormatDateTimeAffichage()));

			this.DefinirEtatExecution(EnumEtatProgression.TermineAvecErreur, logdetailErreur);

			// The overload with no argument returns the current state, which by now is
			// TermineAvecErreur.
			this._Processus.EcrireLogEtlCsv(this.RefModele, _Requete, this.Chronometre, _NomProjet, this.DefinirEtatExecution());

			this._Processus.EcrireLogErreur(logdetailErreur);
			return;
		}

		GestionnaireFichierSource gestionnaire;

		// File models need a manager built from the project and the file model, which can fail;
		// other models get one built directly over the local configuration.
		if (this.RefModele.IsFichier)
		{
			ModeleFichier moFichier = (ModeleFichier)this.RefModele;

			RetourAvecErreur<GestionnaireFichierSource> retour = GestionnaireFichierSource.Creer(_Processus.GetProjet(), moFichier);

			if (!retour.IsOperationReussie)
			{
				LogDetailErreur logdetailErreur = new LogDetailErreur(Editeur.VersionComplete, _DateLog, Editeur.GetLibelle(_Processus.GetJeton().Produit), _NomProjet,
						RefModele.NomComplet, DocumentNomHelper.ETLNomDocument, null, retour.MessageErreur + System.Environment.NewLine + retour.DetailErreur, EtatETLHelper.GetLibelle(EnumEtatProgression.Erreur),
						debutEtl.ToString(AppelantETLHelper.GetFormatDateTimeAffichage()), nomMTE, identifiantConnection, etlIdentifiant, connectionServeur,
						nomSession, nomConnection, nomApp, finEtl.ToString(AppelantETLHelper.GetFormatDateTimeAffichage()));

				this.DefinirEtatExecution(EnumEtatProgression.TermineAvecErreur, logdetailErreur);

				// This failure path writes only the error log, not the CSV ETL log.
				this._Processus.EcrireLogErreur(logdetailErreur);

				return;
			}

			gestionnaire = retour.Retour;
		}
		else
		{
			gestionnaire = new GestionnaireFichierSource(new ManagerCheminFichier(configuration));
		}

		// The export folder and the temp folder become the writer's output path and error path.
		string path = configuration.CheminDossierExport();
		string pathErreur = configuration.CheminMySystemTemp();

		// The runner carries the row-read limit and the simulation flag from the parent process.
		SourceQueryRunner source = new SourceQueryRunner(this.RefModele, gestionnaire, _Processus.GetNbLigneALire(), _Processus.GetIsSimulation());

		try
		{
			FiltreGroupe filtreSource = null;
			// si on est mode insertion ou mode insertion sans existant on prend les filtres ETL pour filtrer les enregistrement et ne passer que les bons a la destination
			if ((this.RefModele.ConfigurationETL.ModeInsertion.Valeur.ModeInsertion.IsIn(EnumModeInsertion.MiseAJourLigneInsertion, EnumModeInsertion.InsertUpdate)) && !string.IsNullOrEmpty(this.RefModele.ConfigurationETL.ModeInsertion.Valeur.FiltreETL.TexteFormuleTelbeZa.TexteOrigine))
			{
				// Outside those two modes, or when the formula text is empty, filtreSource stays
				// null and the writer gets no ETL filter.
				filtreSource = new FiltreGroupe(string.Empty, null);
				// ajout du filtre sur l'etl
				filtreSource.Liste.Add(this.RefModele.ConfigurationETL.ModeInsertion.Valeur.FiltreETL);
			}

			// The using block disposes the writer on every exit, including the early return after
			// a failed preparation and any exception caught below.
			using (IDatawarehouseWriter processus = GetProcessusValide(this.RefModele, filtreSource, connexionBaseDeDonnee, _Processus.GetIsSimulation(), path, pathErreur, _Processus.IsCsvBom(), false, _Processus.GetIdentifiantConnexion(), _Processus.GetDossierDestinationServeur()))
			{
				this._WorkItemATraiter = new DatabaseIterators(source, processus, this.RefModele.ConfigurationETL.ModeInsertion.Valeur.ModeInsertion, _Requete);

				CalculationPipeline calcul = new CalculationPipeline(_Processus.GetProjet(), connexionBaseDeDonnee, this.RefModele.GetChampDestinationPourCreerDW());

				// Failure here stops the run before the source is initialised and before any event
				// is wired.
				RetourAvecListErreur retour = calcul.Preparer();

				if (!retour.IsOperationReussie)
				{
					LogDetailErreur logdetailErreur = new LogDetailErreur(Editeur.VersionComplete, _DateLog, Editeur.GetLibelle(_Processus.GetJeton().Produit), _NomProjet,
						RefModele.NomComplet, DocumentNomHelper.ETLNomDocument, null, retour.MessageErreur + System.Environment.NewLine + retour.DetailErreur, EtatETLHelper.GetLibelle(EnumEtatProgression.Erreur),
						debutEtl.ToString(AppelantETLHelper.GetFormatDateTimeAffichage()), nomMTE, identifiantConnection, etlIdentifiant, connectionServeur,
						nomSession, nomConnection, nomApp, finEtl.ToString(AppelantETLHelper.GetFormatDateTimeAffichage()));

					this.DefinirEtatExecution(EnumEtatProgression.TermineAvecErreur, logdetailErreur);

					this._Processus.EcrireLogEtlCsv(this.RefModele, _Requete, this.Chronometre, _NomProjet, this.DefinirEtatExecution());
					this._Processus.EcrireLogErreur(logdetailErreur);

					return;
				}

				if (this.RefModele.ConfigurationETL.ModeInsertion.Valeur.ModeInsertion == EnumModeInsertion.MiseAJourLigneInsertion)
				{
					// The model-specific preparation runs only in MiseAJourLigneInsertion mode,
					// after the general preparation succeeded.
					calcul.Preparer(this.RefModele);
				}

				// The source reports progress through the iterator's NotifierProgression, so all
				// progress goes through one path.
				source.Initialiser(calcul, new Action<string, int, EnumEtatProgression>(_WorkItemATraiter.NotifierProgression));

				// Only writers deriving from SortieETLDatawarehouseBase expose OnError and
				// OnProgression; with any other writer these events are not wired.
				SortieETLDatawarehouseBase sortie = processus as SortieETLDatawarehouseBase;

				if (sortie != null)
				{
					sortie.OnError += new EventHandler<ErreurETLEventArgs>(_WorkItemATraiter.TraiterErreur);
					sortie.OnProgression += new EventHandler<MessageRessource>(_WorkItemATraiter.TraiterProgression);
				}

				// The job subscribes to the iterator's messages, errors, execution date and
				// termination, so those handlers receive what the iterator raises.
				_WorkItemATraiter.Abonner(new EventHandler<MessageProgressEventArgs>(this.OnMessageProgression));
				_WorkItemATraiter.Abonner(new EventHandler<ErreurETLEventArgs>(this.OnErreur));
				_WorkItemATraiter.Abonner(new EventHandler<EventArgs<DateTime>>(this.OnDateExecution));
				_WorkItemATraiter.Abonner(new EventHandler(this.OnTermine));

				// The table name is read only for DW destinations; for any other destination an
				// empty name is passed to the load.
				string nomdestination = this.RefModele.IsDestinationDW ? ((DestinationETLDW)this.RefModele.ConfigurationETL.DestinationETL).NomTableSQL.Valeur : string.Empty;

				IdentifiantConnexion identifiantConnexion = null;

				if (this.RefModele.IsFichier)
				{
					var accesLocal = ((ModeleFichier)this.RefModele).Configuration.AccesFichier as AccesLocal;

					if (accesLocal != null)
					{
						bool isFichierRelatif = accesLocal.IsCheminFichierRelatif();

						// Example: a file model with local access and a relative path that loads
						// into a non-DW destination keeps identifiantConnexion null; an absolute
						// path, or a DW destination, takes the process's identity.
						if ((!isFichierRelatif) || this.RefModele.ConfigurationETL.DestinationETL.DestinationType == EnumDestinationType.DW)
						{
							identifiantConnexion = this._Processus.GetIdentifiantConnexion();
						}
					}
				}

				// Wrapping the load in a delegate lets the same call run either impersonated or
				// directly.
				Func<IRetourAvecErreur<CompteurContainer>> call = () => ExecuterChargement(action, connexion, nomdestination, identifiantConnexion);

				CompteurContainer _Bilan;

				//lancer le processus d'etl
				if (this.RefModele.ConfigurationETL.DestinationETL.DestinationType == EnumDestinationType.DW)
				{
					// For non-file models identifiantConnexion is still null at this point.
					_Bilan = call.Impersonner(identifiantConnexion).Invoke().Retour;
				}
				else
				{
					_Bilan = call.Invoke().Retour;
				}

				// When the load returns no result the counters stay as they were, but the CSV log
				// below is still written.
				if (_Bilan != null)
				{
					_Requete.NombreLigneImporte = _Bilan.NombreLigneImporte;
					_Requete.NombreLigneMisAJour = _Bilan.NombreLigneMisAJour;
					_Requete.NombreLigneSupprimees = _Bilan.NombreLigneSupprimees;
					_Requete.NombreLigneIgnorees = _Bilan.NombreLigneIgnorees;
					_Requete.NombreLigneEnErreur = _Bilan.NombreLigneEnErreur;

					// The summary message is handed over as a delegate rather than as a built
					// string.
					EnumLogHelper.Ecrire(EnumJournalDiagnostic.Information, () => GetMessageBilan(action, connexion));

					this.NotifierBilan(_Processus.GetIdEtl(), this.RefModele.Identifiant, MessageRessource.Vide, _Requete.NombreLigneImporte, _Requete.NombreLigneMisAJour, _Requete.NombreLigneSupprimees, _Requete.NombreLigneIgnorees, _Requete.NombreLigneEnErreur);

					// Only imported, updated and deleted counts are stored on the model; ignored
					// and failed rows are reported but not kept there.
					this.RefModele.DetailsDernierETL.AffecterChangementNbrLigne(_Bilan.NombreLigneImporte, _Bilan.NombreLigneMisAJour, _Bilan.NombreLigneSupprimees);
				}

				this._Processus.EcrireLogEtlCsv(this.RefModele, _Requete, this.Chronometre, _NomProjet, this.DefinirEtatExecution());
			}
		}
		catch (Exception ex)
		{
			Exception a = ex;
			EnumLogHelper.Ecrire(EnumJournalDiagnostic.Information, () =>
			{
				return "\r\n" + MessageHelper.GetMessageExceptionPourInterface(this, ex, this.NomEtape, null, null);
			});
			// Wrapping the exception gives its DetailErreur text for the log entry.
			RetourAvecErreur rt = new RetourAvecErreur(a, true, null);

			LogDetailErreur logdetailErreur = new LogDetailErreur(Editeur.VersionComplete, _DateLog, Editeur.GetLibelle(_Processus.GetJeton().Produit), _NomProjet,
						RefModele.NomComplet, DocumentNomHelper.ETLNomDocument, null, rt.DetailErreur, EtatETLHelper.GetLibelle(EnumEtatProgression.Erreur),
						debutEtl.ToString(AppelantETLHelper.GetFormatDateTimeAffichage()), nomMTE, identifiantConnection, etlIdentifiant, connectionServeur,
						nomSession, nomConnection, nomApp, finEtl.ToString(AppelantETLHelper.GetFormatDateTimeAffichage()));

			this.DefinirEtatExecution(EnumEtatProgression.TermineAvecErreur, logdetailErreur);

			this._Processus.EcrireLogEtlCsv(this.RefModele, _Requete, this.Chronometre, _NomProjet, this.DefinirEtatExecution());
			this._Processus.EcrireLogErreur(logdetailErreur);

			// The exception also goes to the general journal, tagged with the model's full name.
			Journal.EcrireException(a, this.RefModele.NomComplet);
		}
	}
}
