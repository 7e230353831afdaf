using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.Moteur;
using MyBuilder.Engine.Moteur.Helper;
using MyBuilder.Engine.MyEnum;
using MyBuilder.Engine.Service;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Helper;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Classe;
using MyKernel.BI.Exceptions;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Execution.MyEnum;
using MyKernel.BI.Execution.MyException;
using MyKernel.BI.Moteur.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.Engine.Moteur.Classe;
using MyPersistance.FW.FW.MyException;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Helper;
using MyTableur.FW.FW.MyEnum;
using MyTableur.FW.MyException;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MyBuilder.Engine.Processus
{
	public partial class ProcessusTableau
	{
		#region Déclaration de variables

		private readonly ReportExecutableBase _Report;
		private readonly Utilisateur _Utilisateur;
		private readonly GestionUtilisateurs _GestionUtilisateurs;
		private readonly IdentifiantConnexion _IdentifiantConnexion;
		protected readonly FiltreGroupe _FiltreWherePourExecution;
		private readonly FiltreGroupe _FiltreWhereEnregistrementPourExecution;
		private readonly Audit _Audit;
		private readonly AuditParametres _AuditParametresComplementaires;
		private int _MaxAllowedMemory;
		private volatile bool _IsAnnule = false;

		#endregion

		#region Constructeurs

		public ProcessusTableau(ReportExecutableBase report, Utilisateur utilisateur, GestionUtilisateurs gestionUtilisateurs, IdentifiantConnexion identifiantConnexion,
								int maxAllowedMemory, Audit audit, AuditParametres parametresComplementairesAudit)
		{
			// Valeurs depuis le constructeur
			_Report = report;
			_Utilisateur = utilisateur;
			_GestionUtilisateurs = gestionUtilisateurs;
			_IdentifiantConnexion = identifiantConnexion;
			_MaxAllowedMemory = maxAllowedMemory;
			_Audit = audit;
			_AuditParametresComplementaires = parametresComplementairesAudit;

			// Suppression des valeurs invalides
			_SupprimerValeursInvalides(_Report);

			// Si les paramètres complémentaires d'audit ne sont pas connus ou valides, on doit désactiver l'audit.
			if (_AuditParametresComplementaires == null && _Audit != null)
				_Audit = null;

			// Calcul filtre où pour l'exécution
			_FiltreWherePourExecution = FiltreDelegates.GetFiltreWherePourExecution(_Report, _GestionUtilisateurs, _Utilisateur);
			_FiltreWhereEnregistrementPourExecution = FiltreDelegates.GetFiltreWherePourExecution(_Report);
		}

		#endregion

		#region Events

		public event EventHandler<ProgressionExecution> ProgressionEvent;
		public event EventHandler<Jeton> AnnulationEvent;

		#endregion

		/// <summary>
		/// Fields with IdChampModele 0 are removed from the report and every sub-report before the
		/// filters are computed. The report is changed in place.
		/// </summary>
		private void _SupprimerValeursInvalides(ReportExecutableBase x)
		{
#if AUTRE_VERSION_REPORT
			foreach (ReportExecutableBase reportExecutableBase in x.GetReportEtSousReports())
			{
				reportExecutableBase.ChampLignes.RemoveAll(y => y.IdChampModele == 0);
				reportExecutableBase.ChampColonnes.RemoveAll(y => y.IdChampModele == 0);
				reportExecutableBase.ChampIndicateurs.RemoveAll(y => y.IdChampModele == 0);
				reportExecutableBase.ChampSegments.RemoveAll(y => y.IdChampModele == 0);
				reportExecutableBase.ChampListings.RemoveAll(y => y.IdChampModele == 0);
				reportExecutableBase.ChampCellules.RemoveAll(y => y.IdChampModele == 0);
				reportExecutableBase.ChampSeuilBas.RemoveAll(y => y.IdChampModele == 0);
				reportExecutableBase.ChampSeuilHaut.RemoveAll(y => y.IdChampModele == 0);
				reportExecutableBase.ChampListeDeroulantes.RemoveAll(y => y.IdChampModele == 0);
				reportExecutableBase.ChampInvites.RemoveAll(y => y.IdChampModele == 0);
				reportExecutableBase.ChampRuptures.RemoveAll(y => y.IdChampModele == 0);
			}
#endif
		}

		private void _EnregistrerAuditUtilisationChampsModeles()
		{
			// Si désactivée ou pas de paramètres complémentaires
			if (_Audit == null || _AuditParametresComplementaires == null)
				return;

			// Cas multireport
			if (_Report.IsMultiReport)
				return;

			// On sauvegarde les infos en mode mono thread.
#if AUTRE_VERSION_REPORT
			List<Champ> champsModelesUtilises = _Report.GetChampsModeleUtilised(_GestionUtilisateurs, _Utilisateur);
			_Audit.EnregistrerAuditChampModele(_Report.Modele, champsModelesUtilises, _AuditParametresComplementaires);
#endif
		}

		/// <summary>
		/// Generates the formulas, logs field usage, then builds the tables. Any exception is
		/// logged and returned as a failed result instead of being thrown.
		/// </summary>
		public RetourAvecErreur<List<Tableau>> CreerSousTableau(bool isViderReport, RecuperateurValeurs recuperateur, bool isZoom, bool isAutoriserTableur, bool isZoneVideDonneAll, bool isFromCenter = false, bool isMAJReport = false)
		{
			try
			{
				// Field formulas are regenerated first only when the report is being updated,
				// since the general formula generation depends on them.
				if (isMAJReport)
				{
					// Recalcul des formules champs.
					IRetourAvecErreur retourGenerationIndicateursChamps = MyBuilder.Engine.Moteur.Helper.GenerateurFormuleReportHelper.GenererToutesLesFormulesChampsModeles(recuperateur, false, _Report);
					if (!retourGenerationIndicateursChamps.IsOperationReussie)
						return retourGenerationIndicateursChamps.ToRetour<List<Tableau>>();
				}

				// Génération des formules comme on avait au départ
				IRetourAvecErreur retourGeneration = GenerateurFormuleReportHelper.GenererToutesLesFormules_SansRemplirRecuperateur(_Report, recuperateur, _GestionUtilisateurs, _Utilisateur, _FiltreWherePourExecution, _FiltreWhereEnregistrementPourExecution, isAutoriserTableur, isZoneVideDonneAll, isFromCenter);
				if (!retourGeneration.IsOperationReussie)
					return new RetourAvecErreur<List<Tableau>>(retourGeneration);

				// Audit
				_EnregistrerAuditUtilisationChampsModeles();

				// Calcul des véritables valeurs
				return _CreerSousTableau(isViderReport, recuperateur, isZoom, isZoneVideDonneAll, isAutoriserTableur);
			}
			catch (Exception x)
			{
				Journal.EcrireException(x);
				return new RetourAvecErreur<List<Tableau>>(x);
			}
		}

		internal RetourAvecListErreurEtWarnings<IEnumerable<object[]>> GetZoomRows(EnumTableur enumTableur, DateTime? heure, RecuperateurValeurs recuperateur, IEnumerable<Tuple<int, int>> positionsSouris, IReadOnlyCollection<string> valeursRuptures, bool isZoomEnCours = false)
		{
			// Récupération du tableau (positions indices tableaux).
			RetourAvecListErreurEtWarnings<RetourTableauTableur> retourRecupProprieteCalculTableur = GetPropriete_Tableaux(enumTableur, false, heure, recuperateur, true, isZoomEnCours, false);
			if (!retourRecupProprieteCalculTableur.IsOperationReussie)
				return new RetourAvecListErreurEtWarnings<IEnumerable<object[]>>(retourRecupProprieteCalculTableur);

			// Calcul valeur.
			IReadOnlyList<TableauTableurAvecRupture> listeTableaux = retourRecupProprieteCalculTableur.Retour.GetTableaux();
			TableauTableurAvecRupture tableauValue = null;
			if (valeursRuptures.Any())
			{
				foreach (TableauTableurAvecRupture tableauPotentiel in listeTableaux)
				{
					var valeurRupturePotentielle = tableauPotentiel.ValeurRupture.GetValeursSecureString();
					// A table matches when every requested break value appears among its own
					// values. The first match wins, so the order of the tables decides between
					// ambiguous candidates.
					if (valeursRuptures.All(x => valeurRupturePotentielle.Contains(x)))
					{
						tableauValue = tableauPotentiel;
						break;
					}
				}
			}
			else
			{
				// With no break values the first table is used. First() throws if the table list
				// is empty.
				tableauValue = listeTableaux.First();
			}

			if (tableauValue == null)
				return new RetourAvecListErreurEtWarnings<IEnumerable<object[]>>(new RetourAvecErreur(false, Traduction.rs_ImpossibleRetrouverReportSelection));

			// Calcul zoom sous total (non autorisé).
			int left;
			int top;
			List<object[]> resultat = new List<object[]>();
			foreach (Tuple<int, int> positionSouris in positionsSouris)
			{
				// Mouse positions are relative to the visible area. The table's offsets turn them
				// into cell indices, and points falling outside the table are skipped, not
				// rejected.
				left = positionSouris.Item1 + tableauValue.DecallageLargeur;
				top = positionSouris.Item2 + tableauValue.DecallageHauteur;

				if (left >= 0 && top >= 0 && left < tableauValue.Largeur && top < tableauValue.Hauteur)
				{
					CelluleTableur celluleTableur = tableauValue[left, top];
					IReadOnlyEnregistrement data = celluleTableur.EnregistrementPourZoom;

					// Impossible d'identifier la ligne
					if (data == null)
						return new RetourAvecListErreurEtWarnings<IEnumerable<object[]>>(new RetourAvecErreur(false, Traduction.rs_ZoomSelectionInsuffisante));

					// Vérification que c'est un zoom de listing et non pas une formule sous total.
#if AUTRE_VERSION_REPORT
					if (_Report.TypeReport == EnumTypeReport.Listing && celluleTableur.Disposition.IsIn(EnumDisposition.A_SousTotalSeul))
					{
						// Si l'un des champs agrégé (soustotal) exist.
						if (_Report.GetChampsReport(true, false, true).Any(x => x.NatureAgregat == EnumNatureAgregatCube.DistinctCount))
						{
							return new RetourAvecListErreurEtWarnings<IEnumerable<object[]>>(new RetourAvecErreur(false, Traduction.rs_IlPasPossibleFaireZoomSsTotalListingPossedantChampAgregeTrie));
						}
					}
#endif

					// Cas groupé
					if (data.DetailGroupeAutre != null)
					{
						resultat.AddRange(data.DetailGroupeAutre.Select(x => x.Concat(valeursRuptures).ToArray()));
					}
					else
					{
						resultat.Add(data.Concat(valeursRuptures).ToArray());
					}
				}
			}

			// Aucune valeure, probablement à cause du fait d'avoir cliqué à côté
			if (resultat.Count == 0)
				return new RetourAvecListErreurEtWarnings<IEnumerable<object[]>>(new RetourAvecErreur(false, Traduction.rs_ZoomSelectionInsuffisante));

			return new RetourAvecListErreurEtWarnings<IEnumerable<object[]>>(resultat, false);
		}

		private RetourAvecErreur<List<Tableau>> _CreerSousTableau(bool isViderReport, RecuperateurValeurs recuperateur, bool isZoom, bool isZoneVideDonneAll, bool isAutoriserTableur)
		{
			#region Récupération champs report

			IReadOnlyCollection<ChampReport> champsReport = _Report.GetChampsReport(true, true, true);

			#endregion 

			#region Lancement de la recherche

			IReadOnlyList<RuptureGroup> table;

			// Construction semi manuelle d'une table avec une seule ligne
			if (isViderReport)
			{
				// The empty report still needs one break value per Group field, all null, so later
				// steps find the expected number of break columns.
#if AUTRE_VERSION_REPORT
				int size = _Report.ChampRuptures.Count(x => x.NatureAgregat == EnumNatureAgregatCube.Group);
#else
				int size = _Report.ChampRuptures.Count;
#endif
				object[] champs = Enumerable.Repeat<object>(null, size).ToArray();

				// A single empty record sized to the report fields stands in for the data, so the
				// normal table-building path still runs.
				table = new List<RuptureGroup>() { new RuptureGroup(new List<Enregistrement> { new Enregistrement(champsReport.Count) }, ValeurRupture.Create(champs), true) };
			}
			else
			{
				RetourAvecErreur<IReadOnlyList<RuptureGroup>> retourEffectuerRequetes = RequeteHelper.EffectuerRequetes(_Report, _FiltreWherePourExecution, _FiltreWhereEnregistrementPourExecution, recuperateur, _GestionUtilisateurs, _Utilisateur, _IdentifiantConnexion, () => _IsAnnule, _MaxAllowedMemory, isZoneVideDonneAll, _Audit, _AuditParametresComplementaires, isAutoriserTableur);

				// Erreur.
				if (retourEffectuerRequetes.IsAnnuled)
					return RetourAvecErreurHelper.CreateAnnuled<List<Tableau>>();
				if (!retourEffectuerRequetes.IsOperationReussie)
					return retourEffectuerRequetes.ToRetour<List<Tableau>>();

				// On cherche le résultat
				table = retourEffectuerRequetes.Retour;
			}

			// Progress is reported at 40 once the query results are available.
#if AUTRE_VERSION_REPORT
			OnProgressionEvent(new ProgressionExecution(new MessageRessource(EnumMessageRessource.RechercheValeursChamps), 40));
#endif

			#endregion

			#region Annulation utilisateur

			// A ce stade l'utilisateur a cliqué sur annuler : le résultat n'est plus nécessaire.
			if (_IsAnnule)
				return new RetourAvecErreur<List<Tableau>>(null, false, true);

			#endregion

			#region Remplissage des ruptures

			// Each break field's name is replaced by its computed value. Running this twice would
			// compute from the already replaced name.
#if AUTRE_VERSION_REPORT
			foreach (ChampReport champRupture in champsReport.Where(x => x.NatureAgregat == EnumNatureAgregatCube.Rupture))
			{
				object valeurRupture = champRupture.LibelleFormule.CalculerValeur(champRupture.Nom);
				champRupture.Nom = valeurRupture.ToSecureString(Traduction.rs_Erreur);
			}
#endif

			#endregion

			#region Création des tableaux

			List<Tableau> listeTableaux = new List<Tableau>();

			int nbValeurs = 0;
			// The constructor keeps -1 as given, so the default is only applied here, when tables
			// are about to be built.
			if (_MaxAllowedMemory == -1)
			{
				// Si la valeur n'a pu être retrouvée, on met une valeur par défaut.
				_MaxAllowedMemory = 2;
			}

			// Caps are counted in cells, not bytes: the memory setting times one million, so the
			// default of 2 allows fewer than 2,000,000 cells. With a value of 2200 or more the
			// product exceeds int.MaxValue and wraps.
			int tailleMaxCellule = _MaxAllowedMemory * 1000000;
			int tailleMaxListing = _MaxAllowedMemory * 1000000;

			foreach (RuptureGroup ligne in table)
			{
				#region Annulation utilisateur

				// L'utilisateur a annulé : le résultat n'est plus nécessaire.
				if (_IsAnnule)
					return new RetourAvecErreur<List<Tableau>>(null, false, true);

				#endregion

				// Once an empty break value is met, isViderReport stays true for every break value
				// after it, not only for this one.
				if (ligne.IsVide())
				{
					isViderReport = true;
				}

				Tableau leTableau = null;
				switch (_Report.TypeReport)
				{
					case EnumTypeReport.TableauCroise:
					case EnumTypeReport.Waterfall:
#if AUTRE_VERSION_REPORT
					case EnumTypeReport.Radar:
					case EnumTypeReport.BarreProgression:
#endif
					case EnumTypeReport.Jauge:
						RetourAvecErreur<(List<MyGroupe>, List<MyGroupe>)> retourSommeGroupeParLigne = GroupRecords.GetGroupe(_Report, ligne.EnregistrementsPourPresentation, isViderReport, () => _IsAnnule);
						if (!retourSommeGroupeParLigne.IsOperationReussie)
							return retourSommeGroupeParLigne.ToRetour<List<Tableau>>();
						(List<MyGroupe> groupesLigne, List<MyGroupe> groupesColonne) = retourSommeGroupeParLigne.Retour;

						// Est-ce que le nombre de valeurs à récupérer est supérieur au maximum autorisé
						nbValeurs += ((groupesLigne == null) ? 1 : groupesLigne.Sum(x => 1)) * ((groupesColonne == null) ? 1 : groupesColonne.Sum(x => 1));
						if (nbValeurs < tailleMaxCellule)
						{
							RetourAvecErreur<Tableau> retourTableau = GroupRecords.GetTableauTableur(groupesLigne, groupesColonne, _Report, (IRowSource)ligne, () => _IsAnnule, isZoom, recuperateur);
							// Cancellation is checked first; any other failure is returned as is.
							if (retourTableau.IsAnnuled)
								return RetourAvecErreurHelper.CreateAnnuled<List<Tableau>>();
							if (!retourTableau.IsOperationReussie)
								return retourTableau.ToRetour<List<Tableau>>();
							leTableau = retourTableau.Retour;
						}
						else
						{
							string messagePreference = string.Format(Traduction.rs_LesPreferencesDuX, Editeur.GetNomProduit(EnumProduit.Builder, true));
							string messageParametre = string.Format(Traduction.rs_LesParametresDuX, Editeur.GetNomProduit(EnumProduit.Server, true));
							return new RetourAvecErreur<List<Tableau>>((Exception)null, false, string.Format(Traduction.rs_NbCellulesTropGrand, nbValeurs, tailleMaxCellule, (MyApplication.IsServeur ? messageParametre : messagePreference)));
						}

						// The waterfall table is built from the regular grouped table, so it must
						// come after the cell-cap check and after grouping.
						if (_Report.TypeReport == EnumTypeReport.Waterfall)
						{
							leTableau = MoteurWaterfall.BuildWaterfallTable(leTableau, _Report);
						}

						break;

					case EnumTypeReport.Listing:
					case EnumTypeReport.Liste:
#if AUTRE_VERSION_REPORT
					case EnumTypeReport.ConnecteurExcel:
					case EnumTypeReport.ConnecteurPowerPoint:
#endif
						// A listing's size is estimated as the width of its first record times its
						// record count. First() throws if a break group has no records.
						nbValeurs += ligne.EnregistrementsPourPresentation.First().Taille * ligne.EnregistrementsPourPresentation.Count;
						if (nbValeurs < tailleMaxListing)
						{
							RetourAvecErreur<Tableau> retourTableau = GroupRecords.GetTableauTableur(_Report, (IRowSource)ligne, isViderReport, () => _IsAnnule, isZoom, recuperateur);
							if (!retourTableau.IsOperationReussie)
								return retourTableau.ToRetour<List<Tableau>>();
							leTableau = retourTableau.Retour;
						}
						else
						{
							string messagePreference = string.Format(Traduction.rs_LesPreferencesDuX, Editeur.GetNomProduit(EnumProduit.Builder, true));
							string messageParametre = string.Format(Traduction.rs_LesParametresDuX, Editeur.GetNomProduit(EnumProduit.Server, true));
							return new RetourAvecErreur<List<Tableau>>((Exception)null, false, string.Format(Traduction.rs_NbCellulesListing, nbValeurs, tailleMaxListing, (MyApplication.IsServeur ? messageParametre : messagePreference)));
						}

						break;

					case EnumTypeReport.Carte:
#if AUTRE_VERSION_REPORT
					case EnumTypeReport.Compteur:
#endif
						RetourAvecErreur<Tableau> retourTableauCarte = GroupRecords.GetTableauTableur(_Report, (IRowSource)ligne, _Report.ProprieteJauge, () => _IsAnnule);
						if (!retourTableauCarte.IsOperationReussie)
							return retourTableauCarte.ToRetour<List<Tableau>>();
						leTableau = retourTableauCarte.Retour;
						break;

#if AUTRE_VERSION_REPORT
					case EnumTypeReport.Top:
					case EnumTypeReport.Radialuminaire:
					case EnumTypeReport.Heatmap:
					case EnumTypeReport.ScatterPlot:
						RetourAvecErreur<Tableau> retourTableauPointage = GroupRecords.GetTableauTableur(_Report, (IRowSource)ligne, () => _IsAnnule);
						if (!retourTableauPointage.IsOperationReussie)
							return retourTableauPointage.ToRetour<List<Tableau>>();
						leTableau = retourTableauPointage.Retour;
						break;
#endif
				}
				if (_IsAnnule)
				{
					return RetourAvecErreurHelper.CreateAnnuled<List<Tableau>>();
				}
				// A report type with no case in this switch produces no table, and nothing signals
				// it.
				if (leTableau != null)
				{
					listeTableaux.Add(leTableau);
				}
			}

			#endregion

			return listeTableaux;
		}

		#region Internal

		/// <summary>
		/// The flag is volatile because the running build reads it through the cancellation
		/// delegates while another thread sets it. Setting it back to false does not raise an
		/// event.
		/// </summary>
		internal void SetCancelled(bool value, Jeton jeton)
		{
			// Annule la requête en cours (le résultat est déjà inutile même s'il est en cours de rendu)
			_IsAnnule = value;
			if (_IsAnnule)
			{
				OnAnnulationEvent(jeton);
			}
		}

		#endregion

		#region Private

		private void OnProgressionEvent(ProgressionExecution e)
		{
			ProgressionEvent?.Invoke(this, e);
		}

		private void OnAnnulationEvent(Jeton e)
		{
			AnnulationEvent?.Invoke(this, e);
		}

		#endregion
	}
}
