/*
 * Keeps an in-memory copy of a spreadsheet's active zone, zone list, internal zones and sheet
 * names, and refreshes it on demand. RecupererZonesEtFeuillesTableurTaskAsync cancels any analysis
 * in flight, flags loading and runs AnalyserFichierSource on a worker thread. That method takes a
 * lock shared by every instance, reads a ZonesSnapshot through GetDataTableur, and copies each
 * part into the exposed lists only when it differs. An ElementsChanged event then reports which
 * parts changed, bracketed by EtatChargementChanged true and false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MyException.FW.Classe;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.Commun;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Struct;
using MyTableur.FW.FW.Helper;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;

namespace MyKernel.RUI.VueModele;

public sealed class ElementsTableur : VueModeleBase
{
    #region Fields

    /// <summary>
    /// Static, so analyses of all instances run one at a time, not only the analyses of one
    /// instance.
    /// </summary>
    private static readonly object s_verrou = new();
    /// <summary>
    /// Null for Vide. When no tableur is assigned, a null or empty path makes GetTableurPourLecture
    /// connect instead of opening a workbook.
    /// </summary>
    private readonly string _cheminFichier;
    private readonly bool _isVide;
    /// <summary>
    /// Once assigned through AffecterTableur, it takes priority over the path for every later
    /// analysis.
    /// </summary>
    private TableurBase _tableur;
    private bool _isChargement;
    private bool _isActif;
    private string _zoneActive;

    /// <summary>
    /// These list instances live as long as the object; updates clear and refill them, so
    /// references obtained through Zones, ZonesInternesAuReportSelectionned and Feuilles see the
    /// new contents.
    /// </summary>
    private readonly List<Zone> _zones;
    private readonly List<string> _zonesInternesAuReportSelectionned;
    private readonly List<string> _feuilles;

    /// <summary>
    /// Holds a value only while an analysis holds the lock and is reset to null afterwards, so a
    /// new request cancels the analysis that is running, not one still waiting for the lock.
    /// </summary>
    private CancellationTokenSource _cancellationTokenSourceAnalyse;
    #endregion
    #region Constructeur

    public ElementsTableur(string cheminFichier, bool isVide = false)
    {
        _zones = new List<Zone>();
        _zonesInternesAuReportSelectionned = new List<string>();
        _feuilles = new List<string>();

        IsActif = true;
        _isVide = isVide;
        _cheminFichier = cheminFichier;
    }

    #endregion
    #region Properties

    /// <summary>
    /// Shared empty instance: its analysis never reads anything and returns a result with every
    /// flag false.
    /// </summary>
    public static readonly ElementsTableur Vide = new(null, true);
    #endregion
    #region Events

    public event EventHandler<ElementsTableurEventArgs> ElementsChanged;

    public event EventHandler<bool> EtatChargementChanged;
    #endregion
    #region Propriete

    public bool IsChargement
    {
        get => _isChargement;
        private set => _isChargement = value;
    }

    /// <summary>
    /// Writable from outside but read only here: when false, refresh requests return at once and
    /// raise no events.
    /// </summary>
    public bool IsActif
    {
        private get => _isActif;
        set => _isActif = value;
    }

    public string ZoneActive
    {
        get => _zoneActive;
        private set => _zoneActive = value;
    }

    public List<Zone> Zones => _zones;

    public List<string> ZonesInternesAuReportSelectionned => _zonesInternesAuReportSelectionned;

    public List<string> Feuilles => _feuilles;

    #endregion
    #region Fonctions public

    public void AffecterTableur(TableurBase tableur)
    {
        _tableur = tableur;
    }

    /// <summary>
    /// Searches by name and current sheet in the zone list kept from the last successful analysis.
    /// </summary>
    public Zone? GetZone(string nomZone, string nomFeuilleEnCours)
    {
        return TableurHelper.GetZonePerName(nomZone, nomFeuilleEnCours, Zones);
    }
    #endregion
    #region Fonctions private

    /// <summary>
    /// Returns null when the spreadsheet can't be obtained, when cancellation is seen between
    /// steps, or when any step throws. The caller treats all three cases the same way and keeps its
    /// current state.
    /// </summary>
    private static ZonesSnapshot? GetDataTableur(
        CancellationTokenSource cancellationTokenSourceAnalyse,
        string cheminFichier,
        ICommentaireReader commentaireReader,
        TableurBase tableur)
    {
        try
        {
            using RetourAvecErreurDisposable<TableurBase> objRetour = GetTableurPourLecture(tableur, cheminFichier);
            // The using declaration disposes objRetour on every exit below, early returns
            // included.
            if (!objRetour.IsOperationReussie)
            {
                return default;
            }

            // Cancellation is checked between reads. Only GetZonesReportEnCours also receives the
            // source, so a cancel during the other reads takes effect only at the next check.
            if (cancellationTokenSourceAnalyse.IsCancellationRequested)
            {
                return default;
            }

            (string zoneActive, List<string> zonesInternesAuReportSelectionned) = objRetour.Retour.GetZonesReportEnCours(commentaireReader, cancellationTokenSourceAnalyse);

            if (cancellationTokenSourceAnalyse.IsCancellationRequested)
            {
                return default;
            }

            List<Zone> zones = objRetour.Retour.GetZones().ToList();

            if (cancellationTokenSourceAnalyse.IsCancellationRequested)
            {
                return default;
            }

            // Cached sheets are left out and empty sheets are kept.
            List<string> feuilles = objRetour.Retour.GetFeuilles(inclureFeuilleCached: false, inclureFeuillesVides: true).ToList();

            if (cancellationTokenSourceAnalyse.IsCancellationRequested)
            {
                return default;
            }

            return new ZonesSnapshot(zoneActive, zonesInternesAuReportSelectionned, zones, feuilles);
        }
        catch
        {
            return default;
        }
    }

    /// <summary>
    /// Mettre à jour la liste des zones de la source de données avec les zones Excel s'il y a changement.
    /// </summary>
    /// <param name="commentaireReader"></param>
    /// <returns>Génère un événement s'il y a une ou plusieurs modification(s) sur la base des zones/feuilles Excel.</returns>
    public async Task RecupererZonesEtFeuillesTableurTaskAsync(ICommentaireReader commentaireReader)
    {
        if (!IsActif)
        {
            return;
        }

        // Cancels whichever analysis currently holds the lock. The cancelled analysis yields null
        // args and raises no ElementsChanged, and this call then runs its own full analysis.
        _cancellationTokenSourceAnalyse?.Cancel();
        EtatChargementChanged?.Invoke(this, true);
        IsChargement = true;

        // Runs on the thread pool. args is null when nothing changed or when the read failed or
        // was cancelled.
        ElementsTableurEventArgs args = await Task.Run(() => AnalyserFichierSource(commentaireReader));
        if (args is not null)
        {
            ElementsChanged?.Invoke(this, args);
            CommandHelper.MettreAJourCanExecute();
        }

        // Reset when this call ends, cancelled or not, so IsChargement can read false while a
        // later call's analysis is still running.
        IsChargement = false;
        EtatChargementChanged?.Invoke(this, false);
    }

    private ElementsTableurEventArgs AnalyserFichierSource(ICommentaireReader commentaireReader)
    {
        if (_isVide)
        {
            // Not null, so the caller still raises ElementsChanged, with every flag false.
            return new ElementsTableurEventArgs(false, false, false, false);
        }

        ElementsTableurEventArgs args = null;
        lock (s_verrou)
        {
            _cancellationTokenSourceAnalyse = new CancellationTokenSource();

            ZonesSnapshot? donnees = GetDataTableur(_cancellationTokenSourceAnalyse, _cheminFichier, commentaireReader, _tableur);

            if (donnees.HasValue)
            {
                string zoneActive = donnees.Value.ZoneActive;
                // Plain string equality: going from null to "Zone1" counts as a change.
                bool isZoneActiveChanged = _zoneActive != zoneActive;
                if (isZoneActiveChanged)
                {
                    _zoneActive = zoneActive;
                }

                List<Zone> zones = donnees.Value.Zones;
                // Set comparison through ZoneEqualityComparer, so a reordering alone is not a change. The
                // count test catches added duplicates that Except would hide.
                bool isZonesChanged = _zones.Count != zones.Count ||
                                      zones
                                          .Except(_zones, new ZoneEqualityComparer())
                                          .Any() ||
                                      _zones
                                          .Except(zones, new ZoneEqualityComparer())
                                          .Any();

                if (isZonesChanged)
                {
                    _zones.Clear();
                    _zones.AddRange(zones);
                }

                List<string> zonesInternesAuReportSelectionned = donnees.Value.ZonesInternesAuReportSelectionned;
                // Set comparison with default string equality plus a count check. [a, b] against
                // [b, a] is unchanged, and so is [a, a, b] against [a, b, b], because both Except
                // results are empty and the counts match.
                bool isZonesInternesChanged = _zonesInternesAuReportSelectionned.Count != zonesInternesAuReportSelectionned.Count ||
                                              zonesInternesAuReportSelectionned
                                                  .Except(_zonesInternesAuReportSelectionned)
                                                  .Any() ||
                                              _zonesInternesAuReportSelectionned
                                                  .Except(zonesInternesAuReportSelectionned)
                                                  .Any();

                if (isZonesInternesChanged)
                {
                    _zonesInternesAuReportSelectionned.Clear();
                    _zonesInternesAuReportSelectionned.AddRange(zonesInternesAuReportSelectionned);
                }

                List<string> feuilles = donnees.Value.Feuilles;
                // Unlike the zone lists, sheet order matters: [A, B] against [B, A] is a change
                // because index 0 differs. The count test short-circuits first, so _feuilles[i]
                // stays in range.
                bool isFeuillesChanged = _feuilles.Count != feuilles.Count ||
                                         feuilles.Where((x, i) => _feuilles[i] != x).Any();
                if (isFeuillesChanged)
                {
                    _feuilles.Clear();
                    _feuilles.AddRange(feuilles);
                }

                bool isAnyChanged = isZoneActiveChanged ||
                                    isZonesChanged ||
                                    isZonesInternesChanged ||
                                    isFeuillesChanged;

                // args stays null when no part changed, so the caller raises no event.
                if (isAnyChanged)
                {
                    args = new ElementsTableurEventArgs(isZoneActiveChanged, isZonesInternesChanged, isZonesChanged, isFeuillesChanged);
                }
            }

            // Cleared before the lock is released, so a cancel after this point hits null and does
            // nothing.
            _cancellationTokenSourceAnalyse = null;
        }

        return args;
    }

    /// <summary>
    /// Priority order: the assigned tableur, then the workbook at the path, then a connection when
    /// the path is null or empty. An assigned tableur is wrapped without opening anything.
    /// </summary>
    private static RetourAvecErreurDisposable<TableurBase> GetTableurPourLecture(TableurBase tableur, string cheminFichier)
    {
        if (tableur is not null)
        {
            return new RetourAvecErreurDisposable<TableurBase>(tableur, true);
        }

        return !string.IsNullOrEmpty(cheminFichier)
            ? FabriqueTableur.OuvrirClasseur(TableurRUI.TableurPourSourceExcel, cheminFichier, false, false, EnumFiger.No, false)
            : FabriqueTableur.SeConnecter(TableurRUI.TableurPourExecution, default(EnumFiger), true, false);
    }
    #endregion
    #region Types

    /// <summary>
    /// Holds the results of one read without change. Used as a nullable in GetDataTableur, so null
    /// means no usable data.
    /// </summary>
    private readonly struct ZonesSnapshot
    {
        internal ZonesSnapshot(string zoneActive, List<string> zonesInternesAuReportSelectionned, List<Zone> zones, List<string> feuilles)
        {
            ZoneActive = zoneActive;
            ZonesInternesAuReportSelectionned = zonesInternesAuReportSelectionned;
            Zones = zones;
            Feuilles = feuilles;
        }

        public string ZoneActive { get; }

        public List<string> ZonesInternesAuReportSelectionned { get; }

        public List<Zone> Zones { get; }

        public List<string> Feuilles { get; }
    }
    #endregion
}
