/*
 * Runs one insertion pass of an import into the warehouse. InsertConnectionAsync logs, checks for
 * cancellation and prepares the destination table. When ETL insertion is enabled and not skipped,
 * it calls DeleteAndInsertAsync once per database of a database connection, or once with no
 * database otherwise. DeleteAndInsertAsync clears old rows according to the insertion mode, then
 * either copies records through CopyRecordsAsync or updates the main table, and ends with the
 * writer's Finaliser. Errors go through SignalerErreur, and the stopRequested flag is re-read
 * after each report so the run can end with null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur.MyEnum;
using MyTranslation.FW;

internal sealed partial class DatabaseIterators
{
    /// <summary>
    /// Returns the shared statistics container, or null when the run is cancelled, the destination
    /// is not prepared, stopRequested is set after an error, or every enumerated database fails in
    /// a counted way. RecordCallback is passed down and invoked with each database before its
    /// delete and insert.
    /// </summary>
    internal async Task<CompteurContainer> InsertConnectionAsync(string ImportName, bool SkipInsert, ConnexionBase Connection, IdentifiantConnexion ConnectionId, Action<IReadOnlyBaseDeDonnee> RecordCallback)
    {
        InsertLogContext logContext = new InsertLogContext();
        logContext.TableName = ImportName;
        logContext.Owner = this;
        // The label is passed as a delegate rather than a string, so its text is built only when
        // the logger invokes it.
        EnumLogHelper.Ecrire(EnumJournalDiagnostic.ETLEngine, new Func<string>(logContext.GetLibelleInsertion));
        // This return and the one after preparation happen outside the try, so FinaliserExecution
        // is not run for them.
        if (status == ProgressionState.Annuler)
        {
            return null;
        }
        // A name rejected by this check ends the call through TerminerExecution() and returns null, so no
        // database is touched.
        if (!PreparerTableDestination(logContext.TableName))
        {
            TerminerExecution();
            return null;
        }
        if (IsAnnule())
        {
            return null;
        }
        try
        {
            try
            {
                // When the diagnostic switch is off or SkipInsert is true, nothing is written;
                // control falls through to FinaliserExecution and the statistics are returned
                // unchanged.
                if (GalroVik.FW.Diagnostics.Diagnostics.IsInsererValeurDansETL && !SkipInsert)
                {
                    // tableIndex advances only for databases that reached DeleteAndInsertAsync,
                    // because a failed verification skips it with continue.
                    int tableIndex = 0;
                    // errorCount counts failed verifications and failed insertions on
                    // BaseDeDonneeCDataBase entries; failed insertions on other databases are
                    // reported but not counted. databaseCount counts every enumerated database.
                    int errorCount = 0;
                    int databaseCount = 0;
                    if (Connection != null && Connection.IsConnexionDatabase)
                    {
                        foreach (IReadOnlyBaseDeDonnee currentDatabase in GetBasesDeDonnees((ConnexionBaseDeDonnee)Connection))
                        {
                            databaseCount++;
                            SignalerProgressionParLigne(new MessageRessource(EnumMessageRessource.InsertionDonnee, (string[])null));
                            // BaseDeDonneeCDataBase entries skip the connection check and go
                            // straight to insertion.
                            if (!(currentDatabase is BaseDeDonneeCDataBase))
                            {
                                IRetourAvecErreur verification = await repository.VerifierConnexionAsync(currentDatabase, ConnectionId);
                                if (!verification.IsOperationReussie)
                                {
                                    // When the database is known, its name is placed on a line
                                    // above the error text.
                                    string message = currentDatabase == null
                                        ? verification.MessageErreur
                                        : currentDatabase.Nom + Environment.NewLine + verification.MessageErreur;
                                    // The error is reported as tolerated only for consolidation
                                    // connections whose writer also tolerates errors.
                                    bool tolerated = ((ConnexionBaseDeDonnee)Connection).IsConsolidationDeConnexion && targetWriter.IsToleredErreurs();
                                    SignalerErreur(new RetourAvecListErreur(new RetourAvecErreur(false, message, verification.DetailErreur, false, (string)null)), 0, EnumEtatProgression.Erreur, tolerated);
                                    if (stopRequested)
                                    {
                                        return null;
                                    }
                                    if (IsAnnule())
                                    {
                                        return null;
                                    }
                                    errorCount++;
                                    continue;
                                }
                            }
                            // Only the first database to reach this call gets IsCumulative true;
                            // with three verified databases the flags are true, false, false, so
                            // the cumulative delete happens once per connection.
                            IRetourAvecErreur insertion = await DeleteAndInsertAsync(RecordCallback, currentDatabase, ConnectionId, tableIndex == 0);
                            if (!insertion.IsOperationReussie)
                            {
                                SignalerErreur(new RetourAvecListErreur(RetourAvecErreurHelper.ToRetourAvecErreur(insertion)), 0, EnumEtatProgression.Erreur, targetWriter.IsToleredErreurs());
                                if (stopRequested)
                                {
                                    return null;
                                }
                                if (currentDatabase is BaseDeDonneeCDataBase)
                                {
                                    errorCount++;
                                }
                            }
                            if (IsAnnule())
                            {
                                return null;
                            }
                            tableIndex++;
                        }
                        // The whole run fails only when every database failed in a counted way: 2
                        // failures out of 3 still return the statistics. With no databases both
                        // counts are 0, and the errorCount > 0 test keeps this from firing.
                        // FinaliserExecution still runs through the finally.
                        if (errorCount > 0 && errorCount == databaseCount)
                        {
                            stopRequested = true;
                            return null;
                        }
                    }
                    else
                    {
                        // A null or non-database connection gets one pass with no database and
                        // IsCumulative true.
                        IRetourAvecErreur insertion = await DeleteAndInsertAsync(RecordCallback, null, ConnectionId, true);
                        if (!insertion.IsOperationReussie)
                        {
                            SignalerErreur(new RetourAvecListErreur(RetourAvecErreurHelper.ToRetourAvecErreur(insertion)), 0, EnumEtatProgression.Erreur, targetWriter.IsToleredErreurs());
                            if (stopRequested)
                            {
                                return null;
                            }
                        }
                        if (IsAnnule())
                        {
                            return null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception from the pass is logged and reported like other errors; unless
                // stopRequested is then set, the method still returns the statistics.
                Journal.EcrireException(ex, (string)null);
                SignalerErreur(new RetourAvecListErreur(ex, true, (string)null), 0, EnumEtatProgression.Erreur, targetWriter.IsToleredErreurs());
                if (stopRequested)
                {
                    return null;
                }
            }
        }
        finally
        {
            // Runs on every exit from the outer try, including the null returns inside it.
            FinaliserExecution();
        }
        return statistics;
    }

    /// <summary>
    /// Reads one database's records from the repository and writes them to SourceName, in bulk when
    /// the writer supports it and row by row otherwise. Returns success, the read error, a
    /// cancellation result or the caught exception.
    /// </summary>
    private async Task<IRetourAvecErreur> CopyRecordsAsync(string SourceName, IReadOnlyBaseDeDonnee Database, IdentifiantConnexion ConnectionId)
    {
        BulkCopyContext context = new BulkCopyContext();
        context.TargetTable = SourceName;
        context.Parent = this;
        try
        {
            EnumLogHelper.Ecrire(EnumJournalDiagnostic.ETLEngine, new Func<string>(context.GetLibelleCopie));
            RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> lecture = repository.GetItemEnregistrement(Database, ConnectionId);
            if (!lecture.IsOperationReussie)
            {
                // Adds the database name above the read error when a database is given; otherwise
                // the repository's result is returned as it is.
                if (Database != null)
                {
                    return new RetourAvecErreur(false, Database.Nom + Environment.NewLine + lecture.MessageErreur, lecture.DetailErreur, false, (string)null);
                }
                return lecture;
            }
            // The database name is passed to the filter only when the repository reports
            // IsExpired; otherwise null is passed.
            IEnumerable<Enregistrement> enregistrements = FiltrerEnregistrementsLus(lecture.Retour, repository.IsExpired() ? Database?.Nom : null);
            if (targetWriter.IsSupporteBulkCopy())
            {
                BulkCopyState state = new BulkCopyState();
                state.Context = context;
                EnumLogHelper.Ecrire(EnumJournalDiagnostic.ETLEngine, new Func<string>(state.Context.GetLibelleCopieEnMasse));
                // The state carries the current sp count and the context into the progress
                // callback passed to BulkCopyAsync.
                state.ProcessedCount = statistics.sp();
                await targetWriter.BulkCopyAsync(enregistrements, state.Context.TargetTable, new EventHandler<GalroVik.FW.Events.EventArgs<(int, bool)>>(state.OnBulkCopyProgression));
            }
            else
            {
                // A failed row is reported, counted in ss and passed to the mirror writer when one
                // is set, and the loop moves on. Every row, failed or not, advances rowIndex and
                // sp.
                foreach (Enregistrement enregistrement in enregistrements)
                {
                    IRetourAvecErreur ajout = targetWriter.AjouterEnregistrement(context.TargetTable, enregistrement);
                    if (!ajout.IsOperationReussie)
                    {
                        // rowIndex is a field that is not reset here, so the row numbers in error
                        // reports keep rising across databases within a run.
                        SignalerErreur(new RetourAvecListErreur(RetourAvecErreurHelper.ToRetourAvecErreur(ajout)), rowIndex, EnumEtatProgression.Erreur, targetWriter.IsToleredErreurs());
                        statistics.ss(statistics.ss() + 1);
                        mirrorWriter?.AjouterEnregistrement(context.TargetTable, enregistrement);
                    }
                    rowIndex++;
                    statistics.sp(statistics.sp() + 1);
                    SignalerProgression(new MessageRessource(EnumMessageRessource.InsertionDonnee, (string[])null), true);
                    // Cancellation is checked after every row and returns the rs_AnnulerETL
                    // result, leaving the remaining rows unwritten.
                    if (IsAnnule())
                    {
                        return new RetourAvecErreur(false, Traduction.rs_AnnulerETL, (string)null, false, (string)null);
                    }
                }
                // One per-line progress report follows the loop; the bulk path skips it.
                SignalerProgressionParLigne(new MessageRessource(EnumMessageRessource.InsertionDonnee, (string[])null));
            }
            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            // An exception raised once the run is cancelled becomes the cancellation result and is
            // not logged.
            if (IsAnnule())
            {
                return new RetourAvecErreur(false, Traduction.rs_AnnulerETL, (string)null, false, (string)null);
            }
            Journal.EcrireException(ex, (string)null);
            return new RetourAvecErreur(ex, true, (string)null);
        }
    }

    private sealed class DeleteContext
    {
        public DatabaseIterators Owner;
        public string Criteria;
    }

    /// <summary>
    /// Runs Callback with the database, which may be null, then clears old rows unless isAborted is
    /// set. MiseAJourLigneInsertion deletes after the repository prepares the deletion, and Cumul
    /// deletes cumulative rows only when IsCumulative. Deleted counts are added to sq.
    /// </summary>
    private async Task<IRetourAvecErreur> DeleteAndInsertAsync(Action<IReadOnlyBaseDeDonnee> Callback, IReadOnlyBaseDeDonnee Database, IdentifiantConnexion ConnectionId, bool IsCumulative)
    {
        EnumLogHelper.Ecrire(EnumJournalDiagnostic.ETLEngine, new Func<string>(GetLibelleSuppressionInsertion));
        Callback?.Invoke(Database);
        if (!isAborted)
        {
            if (insertMode == EnumModeInsertion.MiseAJourLigneInsertion)
            {
                SignalerProgression(new MessageRessource(EnumMessageRessource.SuppressionAncienEnregistrements, new string[] { tableName }));
                RetourAvecErreur preparation = repository.PreparerSuppression(Database, ConnectionId);
                if (!preparation.IsOperationReussie)
                {
                    return preparation;
                }
                // The deletion criteria come from the repository's getTableDestinationCumul.
                RetourAvecErreur<int> suppression = targetWriter.SupprimerEnregistrements(tableName, repository.getTableDestinationCumul());
                if (!suppression.IsOperationReussie)
                {
                    return suppression;
                }
                statistics.sq(statistics.sq() + suppression.Retour);
            }
            else if (insertMode == EnumModeInsertion.Cumul & IsCumulative)
            {
                SignalerProgression(new MessageRessource(EnumMessageRessource.SuppressionAncienEnregistrements, new string[] { tableName }));
                RetourAvecErreur<int> suppressionCumul = targetWriter.SupprimerEnregistrementsCumul(tableName);
                if (!suppressionCumul.IsOperationReussie)
                {
                    return suppressionCumul;
                }
                statistics.sq(statistics.sq() + suppressionCumul.Retour);
            }
        }

        // When isAborted is set, no delete ran above but records are still copied into
        // childTableName. Any mode other than the two listed updates the main table in place
        // instead.
        if (isAborted || insertMode.IsIn(new EnumModeInsertion[] { EnumModeInsertion.MiseAJourLigneInsertion, EnumModeInsertion.Cumul }))
        {
            IRetourAvecErreur copie = await CopyRecordsAsync(childTableName, Database, ConnectionId);
            if (!copie.IsOperationReussie)
            {
                return copie;
            }
        }
        else
        {
            // The writer is set up for an update on tableName and the database name before the
            // main table is updated.
            targetWriter.InitialiserUpdate(tableName, Database?.Nom);
            IRetourAvecErreur miseAJour = MettreAJourTablePrincipale(tableName, Database, ConnectionId);
            if (!miseAJour.IsOperationReussie)
            {
                return miseAJour;
            }
        }
        // Any failure above returns before this point, so Finaliser is reached only after the
        // delete and write succeed, and its result becomes the method's result.
        SignalerProgression(new MessageRessource(EnumMessageRessource.ValidationTransaction, (string[])null));
        return targetWriter.Finaliser();
    }
}
