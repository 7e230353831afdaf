/*
 * Data context of a log window for one log type. Construction starts an asynchronous load of
 * launch history from the persistence client and fills an observable collection with item view
 * models that share one selector. A loading flag drives the wait cursor and the empty-history
 * state. Commands clear the stored logs after confirmation, or close the window. Communication
 * failures are written to the journal, shown to the user, and the persistence client is
 * invalidated.
 */
using System;
using System.ServiceModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;
using System.Collections.ObjectModel;

namespace MyKernel.RUI.VueModele
{
	// DC = Data Context
	public sealed class JournalOwnerGeneriqueDC : VueModeleBaseDC, IJournalOwnerDC
	{
		// 4. Getters / Setters
		public EnumTypeLog TypeLog => _typeLog;

        public bool IsLogEtl => TypeLog == EnumTypeLog.ETL;
		public SelecteurUnique<LogHistoriqueLancementVM> SelecteurHistorique => _selecteurHistorique;

		public ObservableCollection<LogHistoriqueLancementVM> HistoriqueLancements => _historiqueLancements;

		public bool IsHistoriqueLancementChargementEnCours
		{
			get
			{
				return _isHistoriqueLancementChargementEnCours;
			}
			set
			{
				_isHistoriqueLancementChargementEnCours = value;
				OnPropertyChanged(ReflexionHelper<JournalOwnerGeneriqueDC>.GetNomMembreAvecAjout<bool>((JournalOwnerGeneriqueDC item) => item.IsHistoriqueLancementChargementEnCours));
				// HasNoHistoriqueLancement depends on the flag, so it is re-announced with it.
				// Collection changes alone do not re-announce it; the reset in the finally block
				// re-evaluates it with the final count.
				OnPropertyChanged(ReflexionHelper<JournalOwnerGeneriqueDC>.GetNomMembreAvecAjout<bool>((JournalOwnerGeneriqueDC item) => item.HasNoHistoriqueLancement));
			}
		}

		/// <summary>
		/// A load returning zero entries ends with the flag false and Count 0, giving true; during
		/// loading it stays false.
		/// </summary>
		public bool HasNoHistoriqueLancement => !IsHistoriqueLancementChargementEnCours && HistoriqueLancements.Count == 0;

		// 6. Méthodes publiques
		public async void MettreAJourJournal()
		{
			try
			{
				WindowHelper.SetCursorWait();
				IsHistoriqueLancementChargementEnCours = true;
				// The list is cleared before fetching so that a reload does not duplicate entries.
				ViderVisualisationJournal();
				RetourAvecErreur<System.Collections.Generic.List<LogHistoriqueLancement>> retourAvecErreur = await _persistanceMySystemClientProgramation.GetHistoriqueLancementsFromLogAsync(TypeLog, null);
				// On a failed result the error is shown and the method returns early; the finally
				// block still restores the cursor and the flag.
				if (!((RetourAvecErreurBase)retourAvecErreur).IsOperationReussie)
				{
					Prompt.ShowRetourAvecErreur(retourAvecErreur, string.Empty);
					return;
				}
				// Each returned entry is turned into a view model through CreerItemVM.
				HistoriqueLancements.AddRange(((RetourAvecErreurBase<System.Collections.Generic.List<LogHistoriqueLancement>>)(object)retourAvecErreur).Retour.Select(CreerItemVM));
			}
			catch (CommunicationException ex)
			{
				Journal.EcrireException(ex, null);
				Prompt.ShowException(ex, true);
				((PersistanceMySystemClientLecture)_persistanceMySystemClientProgramation).Invalidate();
			}
			finally
			{
				// Runs on success, early return and caught exceptions alike, ending the loading
				// state.
				WindowHelper.SetCursorNull();
				IsHistoriqueLancementChargementEnCours = false;
			}
		}

		public void ViderVisualisationJournal()
		{
			HistoriqueLancements.Clear();
		}

		public bool IsVisualisationJournalAJour()
		{
			// True as soon as at least one entry is loaded.
			return HistoriqueLancements.Any();
		}

        // 8. Méthodes privées

		private LogHistoriqueLancementVM CreerItemVM(LogHistoriqueLancement historique)
		{
			// Every item shares this selector, the log type and the project's IsCSVBOM value.
			return new LogHistoriqueLancementVM(historique, SelecteurHistorique, TypeLog, null, _persistanceMySystemClientProgramation, false, _projet.IsCSVBOM, null);
		}

		// 10. Commandes
		public ICommand ViderJournalBordCommand => _viderJournalBordCommand ?? (_viderJournalBordCommand = new DelegateCommand(ViderLogsJournal));

		public ICommand ViderJournalErreurCommand => _viderJournalErreurCommand ?? (_viderJournalErreurCommand = new DelegateCommand(ViderLogsJournalErreur));

		public ICommand FermerCommand => _fermerCommand ?? (_fermerCommand = new DelegateCommand(Fermer));

		private void ViderLogsJournal()
		{
			try
			{
				if (Prompt.ShowQuestion(Traduction.rs_validationVidageJournal) == EnumDialogResult.Yes)
				{
					// Both stored variants are cleared, false then true, before emptying the local
					// list and clearing the selection.
					_persistanceMySystemClientProgramation.ViderJournal(TypeLog, false, _projet.IsCSVBOM);
					_persistanceMySystemClientProgramation.ViderJournal(TypeLog, true, _projet.IsCSVBOM);
					HistoriqueLancements.Clear();
					SelecteurHistorique.Deselectionner(true);
				}
			}
			catch (CommunicationException ex)
			{
				Journal.EcrireException(ex, null);
				Prompt.ShowException(ex, true);
				((PersistanceMySystemClientLecture)_persistanceMySystemClientProgramation).Invalidate();
			}
		}

		private void ViderLogsJournalErreur()
		{
			try
			{
				if (Prompt.ShowQuestion(Traduction.rs_validationVidageJournal) == EnumDialogResult.Yes)
				{
					// Only the true variant is cleared here, and the displayed list is left as is.
					_persistanceMySystemClientProgramation.ViderJournal(TypeLog,true, _projet.IsCSVBOM);
				}
			}
			catch (CommunicationException ex)
			{
				Journal.EcrireException(ex, null);
				Prompt.ShowException(ex, true);
				((PersistanceMySystemClientLecture)_persistanceMySystemClientProgramation).Invalidate();
			}
		}

		private void Fermer()
		{
			WindowManager.CloseWindow(this, false, true);
		}
        #region Champs

        private readonly Projet _projet;

        private readonly PersistanceMySystemClientProgramation _persistanceMySystemClientProgramation;
        private readonly EnumTypeLog _typeLog;
        private readonly SelecteurUnique<LogHistoriqueLancementVM> _selecteurHistorique;
        private readonly ObservableCollection<LogHistoriqueLancementVM> _historiqueLancements;

        private bool _isHistoriqueLancementChargementEnCours;

        private ICommand _viderJournalBordCommand;
        private ICommand _viderJournalErreurCommand;
        private ICommand _fermerCommand;

        #endregion
        /// <summary>
        /// The fields are assigned before MettreAJourJournal, which reads the persistence client,
        /// log type, selector, collection and project.
        /// </summary>
        public JournalOwnerGeneriqueDC(Projet projet, PersistanceMySystemClientProgramation persistanceMySystem, EnumTypeLog typeLog)
        {
            _projet = projet;
            _persistanceMySystemClientProgramation = persistanceMySystem;
            _typeLog = typeLog;
            _selecteurHistorique = new SelecteurUnique<LogHistoriqueLancementVM>(string.Empty);
            _historiqueLancements = new ObservableCollection<LogHistoriqueLancementVM>();
            MettreAJourJournal();
        }
    }
}
