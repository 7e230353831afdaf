/*
 * Tracks a per-connection batch as a BatchState stored under "CurrentBatchFile" and acts on the
 * Verb input. BEGIN, or SETAUTOCOMMIT with AutoCommit false, stores a fresh batch. COMMIT and
 * INTERNAL_COMMIT count commits, and COMMIT also flushes the pending writer and starts a new
 * batch. ROLLBACK deletes the batch file or truncates or removes the written file, then starts a
 * new batch.
 */
using EvdeFen.Sql;
using MelmeTro;
using System;

namespace OAuthClient
{
    // Summary:
    //     Implements transaction handling (begin, commit and rollback).
    internal class TransactionOperation : CsvOperationBase, MelmeTro.MIRORELOperation
    {
        // Retrieve the current batch state for a given connection - volatile batch state is stored in the connection's context
        public static BatchState GetCurrentBatch(IConnection connection)
        {
            // Returns null when nothing is stored under the key; the state is read here through
            // connection.gH(), while Clear writes it through ProviderUtilities.GetConnectionState.
            BatchState batch = null;
            StateStore ctxt = connection.gH();
            if (ctxt.nmz("CurrentBatchFile") != null)
            {
                batch = (BatchState)ProviderUtilities.GetStoredValue(ctxt, "CurrentBatchFile");
            }
            return batch;
        }

        public void Exec(MelmeTro.MIRORELContext rsbcontext)
        {
            Initialize(rsbcontext);
            LocalFileTarget tableDefinition = new LocalFileTarget(Uri, StringUtil2.kq(Item.GetAttr("InsertMode"), "SingleFile"), Connection);

            String verb = rsbcontext.GetInput("Verb");

            // Default to auto-commit mode
            bool autoCommit = StringUtil2.kd(rsbcontext.GetInput("AutoCommit"), true);

            // GETAUTOCOMMIT always answers false, whatever the stored batch says, and then falls
            // through; no later branch matches it.
            if (StringUtil2.kC(verb, "GETAUTOCOMMIT"))
            {
                rsbcontext.SetOutput("AutoCommit", "false");
                rsbcontext.PushItem();
            }

            if (StringUtil2.kC(verb, "BEGIN") || (StringUtil2.kC(verb, "SETAUTOCOMMIT") && !autoCommit))
            {
                Clear(rsbcontext, autoCommit);
                return;
            }

            BatchState batch = GetCurrentBatch(Connection);
            // With no stored batch, both commit verbs do nothing. INTERNAL_COMMIT only raises
            // CommitCount and keeps the current batch.
            if (StringUtil2.kC(verb, "COMMIT") || StringUtil2.kC(verb, "INTERNAL_COMMIT"))
            {
                if (batch != null)
                {
                    batch.CommitCount++;

                    // If this commit needs to also flush buffers to disk do that and then re-initialize batch state so next operation runs in a fresh batch
                    if (StringUtil2.kC(verb, "COMMIT"))
                    {
                        // Clear runs in finally, so a fresh batch replaces the old one even when
                        // the flush throws; the exception still propagates.
                        try
                        {
                            batch.Transaction.FlushWriter(rsbcontext);
                        }
                        finally
                        {
                            Clear(rsbcontext, autoCommit);
                        }
                    }
                }
            }
            else if (StringUtil2.kC(verb, "ROLLBACK"))
            {
                // Rollback needs a stored batch and a CurrentFile for which Tk does not hold. Any
                // failure is rethrown with the rollback message, and the batch is reset either
                // way.
                if (batch != null && !StringUtil2.Tk(batch.CurrentFile))
                {
                    try
                    {
                        if (StringUtil2.kC(batch.BatchMode, "FilePerBatch"))
                        {
                            // In FilePerBatch mode the current batch file is appended to the
                            // target path and the files there are deleted.
                            tableDefinition.AppendPath(batch.CurrentFile);
                            tableDefinition.DeleteFiles();
                        }
                        else
                        {
                            RevertToLastKnownGood(rsbcontext, batch);
                        }
                    }
                    catch (Exception e)
                    {
                        throw new MelmeTro.MIRORELException("", "Couldn't rollback the transaction, error : " + StringUtil2.wZ(e));
                    }
                    finally
                    {
                        Clear(rsbcontext, autoCommit);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the stored batch with a new one. FilePath and BatchMode are left null and
        /// ExpectedLength is -1, which matches neither branch of RevertToLastKnownGood.
        /// </summary>
        private static void Clear(MelmeTro.MIRORELContext rsbcontext, bool autoCommit)
        {
            StateStore context = ProviderUtilities.GetConnectionState(rsbcontext);
            BatchState state = new BatchState();
            state.Schema = DateParser.E();
            state.CommitCount = 0;
            state.CurrentFile = "";
            state.Transaction = new SqlWriteOperation();
            state.ExpectedLength = -1;
            state.AutoCommit = autoCommit;

            ProviderUtilities.SetStoredValue(context, "CurrentBatchFile", state);
        }

        /// <summary>
        /// Flushes pending writes first, then restores the file. A positive ExpectedLength opens
        /// FilePath with "rw" and calls M with that length before q(); for example, 1024 gives
        /// M(1024). Zero hands the path to ch, and a negative length leaves the file alone.
        /// </summary>
        private void RevertToLastKnownGood(MelmeTro.MIRORELContext rsbcontext, BatchState batchState)
        {
            batchState.Transaction.FlushWriter(rsbcontext);

            if (!StringUtil2.Tk(batchState.FilePath))
            {
                // Rollback updates if any were done to a write-able copy of the file
                if (batchState.ExpectedLength > 0)
                {
                    FileHandle output = new FileHandle(batchState.FilePath, "rw");
                    output.M(batchState.ExpectedLength);
                    output.q();
                }
                // Delete command file if it was created as part of the batch to cleanup
                else if (batchState.ExpectedLength == 0)
                {
                    StringUtil2.ch(batchState.FilePath);
                }
            }
        }

        // No informational string is returned by this class.
        public String Info()
        {
            return null;
        }

        /// <summary>
        /// Fields are public and set directly. Clear resets Schema, CommitCount, CurrentFile,
        /// Transaction, ExpectedLength and AutoCommit, while FilePath and BatchMode are read during
        /// rollback.
        /// </summary>
        public sealed class BatchState
        {
            public DateParser Schema;
            public int CommitCount;
            public String CurrentFile;
            public SqlWriteOperation Transaction;
            public long ExpectedLength;
            public String FilePath;
            public String BatchMode;
            public bool AutoCommit;
        }
    }
}
