using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GalroVik.FW.Events;
using MyCore.FW.Classe;
using MyETL.Engine.Moteur;
using MyETL.Engine.Moteur.Event;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.BI;
using MyKernel.BI.Execution.Helper;
using MyTranslation.FW;

/// <summary>
/// The rest of one model's ETL step, as ETL and TraiterAsync call it: its model, state, timer and
/// predecessors, the start of its load (Initialiser), pause, resume and cancel, the index update, the writer chosen
/// from the model's destination, the load itself and the notifications of its progress.
/// </summary>
internal sealed partial class EtlJob
{
	private bool _IsAnnule;

	internal Modele RefModele => _RefModele;

	internal Chronometre Chronometre => _Chronometre;

	internal List<EtlJob> ListePrecedents => _Precedent;

	/// <summary>Name of the step in the messages of an exception.</summary>
	internal string NomEtape => RefModele.NomComplet;

	internal Modele GetModele() => RefModele;

	internal EnumEtatProgression GetEtatExecution() => _EtatExecution;

	internal List<EtlJob> GetPrecedents() => ListePrecedents;

	internal Chronometre GetChronometre() => Chronometre;

	internal void ChangerEtat(EnumEtatProgression etat, LogDetailErreur? logDetailErreur) => DefinirEtatExecution(etat, logDetailErreur);

	internal void ChangerEtat(EnumEtatProgression etat) => DefinirEtatExecution(etat, null);

	internal EnumEtatProgression DefinirEtatExecution() => _EtatExecution;

	/// <summary>The step's state changes and the run is told of it (the model's state, then the run's own).</summary>
	internal void DefinirEtatExecution(EnumEtatProgression etat, LogDetailErreur? logDetailErreur)
	{
		_EtatPrecedent = _EtatExecution;
		_EtatExecution = etat;
		if (etat.IsErreur() || (etat.IsProbleme() && !_EtatFinal.IsErreur()))
		{
			_EtatFinal = etat;
		}
		_Processus.NotifierEtatEtl(RefModele.Identifiant, etat, logDetailErreur);
	}

	/// <summary>Pause (false) or resume (true) of the step.</summary>
	internal void PauseOuReprise(bool isReprendre)
	{
		if (isReprendre)
		{
			_WorkItemATraiter?.Reprendre();
			if (_EtatExecution == EnumEtatProgression.EnPause)
			{
				DefinirEtatExecution(_EtatPrecedent, null);
			}
		}
		else if (_EtatExecution != EnumEtatProgression.EnPause)
		{
			_WorkItemATraiter?.Pause();
			DefinirEtatExecution(EnumEtatProgression.EnPause, null);
		}
	}

	/// <summary>Cancel: the load stops at its next row and the step ends cancelled.</summary>
	internal void Annuler()
	{
		_IsAnnule = true;
		_WorkItemATraiter?.Annuler();
	}

	/// <summary>
	/// Loads the model into the warehouse: the launch is notified, the step runs (TraiterAsync) and its end state,
	/// the worst state met during the load, is notified; a step cancelled before its turn ends cancelled.
	/// </summary>
	internal async Task Initialiser(ConnexionBaseDeDonnee datawarehouse, ConnexionBase connexionParent)
	{
		if (_IsAnnule)
		{
			// Cancelled before its turn: nothing is read or written.
			DefinirEtatExecution(EnumEtatProgression.Annule, null);
			_Processus.NotifierModeleTermine(EnumEtatProgression.Annule, RefModele.Identifiant);
			return;
		}

		DateTime debut = DateTime.Now;
		_EtatFinal = EnumEtatProgression.EnCours;
		_Processus.NotifierLancementModele(RefModele.Nom, debut, RefModele.Identifiant);
		var jeton = _Processus.GetJeton();
		await TraiterAsync(null, connexionParent, debut, jeton?.Machine, jeton?.NomUtilisateur, _Processus.GetIdEtl().ToString(), datawarehouse.Nom,
			jeton?.NomProjet, datawarehouse.Nom, _Processus.GetProjet().Nom, DateTime.Now, debut.ToString(Constante.FormatDateTimeCsv), _Processus.GetConfiguration(), datawarehouse);

		EnumEtatProgression fin = _IsAnnule ? EnumEtatProgression.Annule
			: _EtatFinal.IsErreur() ? EnumEtatProgression.TermineAvecErreur
			: _EtatFinal.IsProbleme() ? EnumEtatProgression.TermineAvecProbleme
			: EnumEtatProgression.Termine;
		if (_EtatExecution != fin)
		{
			DefinirEtatExecution(fin, null);
		}
		_Processus.NotifierModeleTermine(fin, RefModele.Identifiant);
	}

	/// <summary>The indexes of the model's warehouse table are dropped and made again from its fields.</summary>
	internal void RecreerIndex(ConnexionBaseDeDonnee datawarehouse)
	{
		_Processus.NotifierMiseAJourIndex(RefModele.Nom);
		string nomTable = ((DestinationETLDW)RefModele.ConfigurationETL.DestinationETL).NomTableSQL.Valeur;
		IRetourAvecErreur retour;
		using (var sortie = new SortieETLParLigne(datawarehouse, RefModele.GetChampDestinationPourCreerDW(), null, false, false))
		{
			retour = sortie.SupprimerIndexs(nomTable);
			if (retour.IsOperationReussie)
			{
				retour = sortie.CreerIndex(nomTable);
			}
		}
		_Processus.NotifierMiseAJourIndexTerminee(retour.IsOperationReussie ? EnumEtatProgression.Termine : EnumEtatProgression.TermineAvecErreur,
			RefModele.Identifiant, retour.MessageErreur, retour.DetailErreur);
	}

	/// <summary>The source of a local file model must be there before anything is read.</summary>
	private RetourAvecErreur GetCheminFichierSource()
	{
		if (RefModele.IsFichier && ((ModeleFichier)RefModele).Configuration.AccesFichier is AccesLocal { IsDrive: false, IsConsoFichiers: false } acces
			&& !acces.IsCheminFichierRelatif() && acces.CheminFichier?.ToString() is { Length: > 0 } chemin && !File.Exists(chemin))
		{
			return new RetourAvecErreur(false, Traduction.rs_ImpossibleAccederFichierLogErreur, chemin);
		}
		return RetourAvecErreur.OperationReussie;
	}

	/// <summary>The writer of the model's destination: a warehouse table, or a CSV file (relative to the export folder).</summary>
	private static IDatawarehouseWriter GetProcessusValide(Modele modele, FiltreGroupe filtreSource, ConnexionBaseDeDonnee datawarehouse, bool isSimulation, string path,
		string pathErreur, bool isCsvBom, bool isMergeAllFiles, IdentifiantConnexion identifiantConnexion, string dossierDestinationServeur)
	{
		bool isTolere = modele.ConfigurationETL.IsTolererdErreurETL.Valeur;
		switch (modele.ConfigurationETL.DestinationETL)
		{
			case DestinationETLDW dw:
				return new SortieETLParLigne(datawarehouse, modele.GetChampDestinationPourCreerDW(), filtreSource, dw.IsConserverIndex.Valeur, isTolere);
			case DestinationETLCSV csv:
				string dossier = string.IsNullOrEmpty(dossierDestinationServeur) ? path : dossierDestinationServeur;
				string chemin = Path.IsPathRooted(csv.CheminDestinationCSV) ? csv.CheminDestinationCSV : Path.Combine(dossier, csv.CheminDestinationCSV);
				return new FileTableWriter(isSimulation ? Path.Combine(pathErreur, Path.GetFileName(chemin)) : chemin, true, csv.DelimiteurCSV, csv.DelimiteurTexte, csv.OptionRegionale,
					modele.GetChampDestinationPourCreerDW(), isMergeAllFiles, null, isCsvBom, isTolere, pathErreur);
			default:
				throw new ArgumentOutOfRangeException(nameof(modele), modele.ConfigurationETL.DestinationETL?.DestinationType.ToString());
		}
	}

	/// <summary>The load of the step's rows into its destination table (nomDestination), with its counters.</summary>
	private IRetourAvecErreur<CompteurContainer> ExecuterChargement(Action<IReadOnlyBaseDeDonnee> action, ConnexionBase connexion, string nomDestination, IdentifiantConnexion identifiantConnexion)
	{
		try
		{
			CompteurContainer bilan = _WorkItemATraiter.InsertConnectionAsync(nomDestination, _Processus.GetIsSimulation(), connexion, identifiantConnexion, action).GetAwaiter().GetResult();
			return new RetourAvecErreur<CompteurContainer>(bilan);
		}
		catch (Exception ex)
		{
			return new RetourAvecErreur<CompteurContainer>(ex, true);
		}
	}

	private string GetMessageBilan(Action<IReadOnlyBaseDeDonnee> action, ConnexionBase connexion) =>
		$"ETL {RefModele.NomComplet} ({connexion?.Nom}) : {_Requete.NombreLigneImporte} / {_Requete.NombreLigneMisAJour} / {_Requete.NombreLigneSupprimees} / {_Requete.NombreLigneIgnorees} / {_Requete.NombreLigneEnErreur}";

	private void NotifierBilan(int idEtl, string idModele, MessageRessource message, int nbAjoute, int nbModifie, int nbSupprime, int nbIgnore, int nbErreur) =>
		_Processus.GetCallBack().CallBack_MettreAJourNombreLigne(idEtl, _Processus.GetProgramId(), idModele, message, nbAjoute, nbModifie, nbSupprime, nbErreur, nbIgnore,
			_Processus.GetSchedulesId(), _Processus.GetJeton());

	private void OnMessageProgression(object sender, MessageProgressEventArgs e) =>
		NotifierBilan(_Processus.GetIdEtl(), RefModele.Identifiant, e.Message, e.NbTotal, 0, _Requete.NombreLigneSupprimees, 0, e.NbErreurs);

	private void OnErreur(object sender, ErreurETLEventArgs e) => DefinirEtatExecution(e.GetEtatProgression(), null);

	private void OnDateExecution(object sender, EventArgs<DateTime> e) => RefModele.DetailsDernierETL.DateDernierETL = e.Propriete;

	private void OnTermine(object sender, EventArgs e) => Chronometre.Stop();
}

/// <summary>The counters of a step as TraiterAsync and the run's CSV log read them.</summary>
internal sealed partial class CompteurContainer
{
	private int nombreLigneMisAJour;
	private int nombreLigneIgnorees;

	internal int NombreLigneImporte { get => nombreLigneImporte; set => nombreLigneImporte = value; }

	internal int NombreLigneSupprimees { get => nombreLigneSupprimees; set => nombreLigneSupprimees = value; }

	internal int NombreLigneEnErreur { get => nombreLigneEnErreur; set => nombreLigneEnErreur = value; }

	internal int NombreLigneMisAJour { get => nombreLigneMisAJour; set => nombreLigneMisAJour = value; }

	internal int NombreLigneIgnorees { get => nombreLigneIgnorees; set => nombreLigneIgnorees = value; }

	internal int sr() => nombreLigneMisAJour;

	internal int st() => nombreLigneIgnorees;
}

/// <summary>The subscriptions of a step to its load, and the load's pause, resume and cancel.</summary>
internal sealed partial class DatabaseIterators
{
	internal void Abonner(EventHandler<MessageProgressEventArgs> handler) => ProgressChanged += handler;

	internal void Abonner(EventHandler<ErreurETLEventArgs> handler) => ErrorRaised += handler;

	internal void Abonner(EventHandler<EventArgs<DateTime>> handler) => RecordsWritten += handler;

	internal void Abonner(EventHandler handler) => Finished += handler;

	internal void Pause() => status = ProgressionState.Pause;

	internal void Reprendre() => status = ProgressionState.EnCours;

	internal void Annuler() => status = ProgressionState.Annuler;

	/// <summary>Progress of the source's reading, passed on to the subscribers.</summary>
	internal void NotifierProgression(string message, int position, EnumEtatProgression etat) =>
		ProgressChanged?.Invoke(this, new MessageProgressEventArgs(new MessageRessource(EnumMessageRessource.Vide, new[] { message }), position, 0, 0, statistics.sp(), statistics.ss()));

	/// <summary>An error of the warehouse writer is counted and passed on.</summary>
	internal void TraiterErreur(object sender, ErreurETLEventArgs e)
	{
		hasErrors = true;
		ErrorRaised?.Invoke(this, e);
	}

	internal void TraiterProgression(object sender, MessageRessource message) => SignalerProgression(message);
}

internal sealed partial class MessageProgressEventArgs
{
	internal MessageRessource Message => _message;

	internal int NbTotal => _nbTotal;

	internal int NbErreurs => _nbErreurs;
}

internal sealed partial class SourceQueryRunner
{
	/// <summary>The calculation of the read rows and where the reading's progress goes.</summary>
	internal void Initialiser(CalculationPipeline calcul, Action<string, int, EnumEtatProgression> progression)
	{
		etat = calcul;
		actionProgression = progression;
	}
}

internal sealed partial class CalculationPipeline
{
	/// <summary>Each calculated field must have its formula before a row is read.</summary>
	internal RetourAvecListErreur Preparer()
	{
		var retour = new RetourAvecListErreur();
		if (hasCalculatedFields)
		{
			foreach (Champ champ in fields.Where(c => IsChampCalcule(c) && c.FormuleTelbeZa == null))
			{
				retour.Add(new RetourAvecErreur(false, Traduction.rs_FormuleInvalide, champ.Nom));
			}
		}
		return retour;
	}

	/// <summary>The model's formulas (fields and filters) generated for the load.</summary>
	internal void Preparer(Modele modele) => ExecutionHelper.GenererFormuleChampsDestinationEtFiltre(modele);
}
