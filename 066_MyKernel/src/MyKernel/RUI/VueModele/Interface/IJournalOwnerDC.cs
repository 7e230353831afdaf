/*
 * Log-view contract: a single-item selector over an observable list of launch-history entries,
 * commands to clear each journal, and read-only flags for ETL mode, history loading and empty
 * history.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace MyKernel.RUI.VueModele.Interface;

public interface IJournalOwnerDC
{
    SelecteurUnique<LogHistoriqueLancementVM> SelecteurHistorique { get; }

    ObservableCollection<LogHistoriqueLancementVM> HistoriqueLancements { get; }

    ICommand ViderJournalBordCommand { get; }
    ICommand ViderJournalErreurCommand { get; }

    bool IsLogEtl { get; }

    bool IsHistoriqueLancementChargementEnCours { get; }

    bool HasNoHistoriqueLancement { get; }
}
