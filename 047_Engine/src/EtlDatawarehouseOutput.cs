/*
 * Buffers inserts, deletes and updates for an external database target in three lists, and flushes
 * each list once its count reaches the batch size. Inserts go through BulkCopy, deletes through
 * SupprimerEnregistrements and updates through ModifierEnregistrements. The first table name
 * received is kept for every later call. Finaliser flushes whatever is left, in the order delete,
 * update, insert. Rollback clears all buffers and rolls back the command's transaction. Dispose
 * releases the command and the connection opened in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using MyETL.Engine.Moteur;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Moteur;

/// <summary>
/// Sortie ETL pour BDD externes
/// </summary>
internal sealed partial class EtlDatawarehouseOutput : SortieETLDatawarehouseBase
{
    /// <summary>
    /// A flush happens when a list's count equals this value; with 1000, the 1000th record added
    /// triggers it. Zero or a negative value never matches after an add, so records wait for
    /// Finaliser.
    /// </summary>
    private readonly int _nbEnregistrementsPourModeBulkCopy;

    private readonly DbConnection _dbConnection;
    private DbCommand _dbCommand;
    /// <summary>
    /// Set by the first add, delete or update call; later table names passed to these methods are
    /// ignored.
    /// </summary>
    private string _nomTable;

    private readonly List<Enregistrement> _enregistrements = new();
    private readonly List<Enregistrement> _enregistrementsASupprimer = new();
    private readonly List<Enregistrement> _enregistrementsAModifier = new();

    /// <summary>
    /// Sortie ETL pour BDD externes
    /// </summary>
    internal EtlDatawarehouseOutput(ConnexionBaseDeDonnee connexionBaseDeDonnee, IReadOnlyList<Champ> listeChampImportSynchro, IFiltreGroupeExecution filtreGroupeExecution,
        int iNbEnregistrementPourModeBulkCopy, bool blnCreerColonneDsTableCible, bool blnAvecUpdate)
        : base(connexionBaseDeDonnee, listeChampImportSynchro, filtreGroupeExecution, blnCreerColonneDsTableCible, blnAvecUpdate)
    {
        _nbEnregistrementsPourModeBulkCopy = iNbEnregistrementPourModeBulkCopy;
        var resOpenConnection = _Connecteur.OuvrirConnexion();
        // The connection is opened once here and kept for the object's lifetime.
        _dbConnection = resOpenConnection.Retour!;
    }

    public override IRetourAvecErreur AjouterEnregistrement(string strNomTable, Enregistrement enregistrement)
    {
        try
        {
            if (string.IsNullOrEmpty(_nomTable))
            {
                _nomTable = strNomTable;
            }

            for (int i = 0; i < enregistrement.Taille; i++)
            {
                enregistrement[i] = enregistrement[i];
            }

            _enregistrements.Add(enregistrement);

            // The flush result is returned to the caller in place of plain success.
            if (_enregistrements.Count == _nbEnregistrementsPourModeBulkCopy)
            {
                return BulkCopy();
            }

            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            // An exception while buffering or flushing is returned as a RetourAvecErreur instead
            // of being thrown.
            return new RetourAvecErreur(ex, false);
        }
    }

    public override RetourAvecErreur SupprimerEnregistrement(string strNomTable, Enregistrement enregistrement)
    {
        if (string.IsNullOrEmpty(_nomTable))
        {
            _nomTable = strNomTable;
        }

        for (int i = 0; i < enregistrement.Taille; i++)
        {
            // Each value is converted for the target by its column position before the record is
            // buffered.
            enregistrement[i] = TraiterValeurPourDW(enregistrement[i], i).Retour;
        }

        _enregistrementsASupprimer.Add(enregistrement);

        if (_enregistrementsASupprimer.Count == _nbEnregistrementsPourModeBulkCopy)
        {
            // The result of the delete flush is returned, like the update and insert flushes.
            return SupprimerEnregistrements();
        }

        return RetourAvecErreur.OperationReussie;
    }

    public override RetourAvecErreur ModifierEnregistrement(string strNomTable, Enregistrement enregistrement)
    {
        if (string.IsNullOrEmpty(_nomTable))
        {
            _nomTable = strNomTable;
        }

        for (int i = 0; i < enregistrement.Taille; i++)
        {
            enregistrement[i] = TraiterValeurPourDW(enregistrement[i], i).Retour;
        }

        _enregistrementsAModifier.Add(enregistrement);

        if (_enregistrementsAModifier.Count == _nbEnregistrementsPourModeBulkCopy)
        {
            return ModifierEnregistrements();
        }

        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Deletes and updates are flushed before inserts. The flush results are not inspected, and
    /// success is returned.
    /// </summary>
    public override RetourAvecErreur Finaliser()
    {
        if (_enregistrementsASupprimer.Count != 0)
        {
            SupprimerEnregistrements();
        }

        if (_enregistrementsAModifier.Count != 0)
        {
            ModifierEnregistrements();
        }

        if (_enregistrements.Count != 0)
        {
            BulkCopy();
        }

        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// The buffers are cleared first, so a later Finaliser has nothing pending to flush. The
    /// transaction is then rolled back and detached from the command.
    /// </summary>
    protected override void InterneRollBack()
    {
        _enregistrementsASupprimer.Clear();
        _enregistrementsAModifier.Clear();
        _enregistrements.Clear();

        if (_dbCommand != null)
        {
            _dbCommand.Transaction?.Rollback();
            _dbCommand.Transaction = null;
        }
    }

    public override void Dispose()
    {
        // The log text is built lazily through the lambda.
        EnumLogHelper.Ecrire(GalroVik.FW.Helper.EnumJournalDiagnostic.DispositionDeDonnees, () => "Dispose BDD");

        _dbCommand?.Dispose();

        if (_dbConnection != null)
        {
            _dbConnection.Dispose();
        }

        base.Dispose();
    }

    protected override bool IsTraiterNullDW() => false;
}
