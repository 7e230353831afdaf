/*
 * Holds the dependencies and run state shared by the insertion methods of this partial class: a
 * source repository, the target writer, an optional mirror writer, the insertion mode and the
 * counters container that the insert methods update and return. The flags, the row index, the
 * progress state and the event delegates are fields, so they persist across the calls made during
 * one run.
 */
using System;
using MyETL.Engine.Moteur.Event;
using MyKernel.BI.BI.MyEnum;

internal sealed partial class DatabaseIterators
{
    private readonly ITimestamped repository;
    private readonly IDatawarehouseWriter targetWriter;
    private readonly IDatawarehouseWriter mirrorWriter;
    private readonly EnumModeInsertion insertMode;
    private readonly CompteurContainer statistics;

    private string tableName;
    private string childTableName;
    private bool isInitialized;
    private bool isRunning;
    private bool hasErrors;
    private bool isFirstBatch;
    private bool isDrained;
    private bool isAborted;
    private int rowIndex;
    private bool stopRequested;
    private ProgressionState status;
    private EventHandler<MessageProgressEventArgs> ProgressChanged;
    private EventHandler<ErreurETLEventArgs> ErrorRaised;
    private EventHandler<GalroVik.FW.Events.EventArgs<DateTime>> RecordsWritten;
    private EventHandler Finished;

    internal DatabaseIterators(ITimestamped repository, IDatawarehouseWriter targetWriter, EnumModeInsertion insertMode, CompteurContainer statistics)
    {
        this.repository = repository;
        this.targetWriter = targetWriter;
        // No mirror writer is supplied here, and the copy loop reaches it only through a
        // null-conditional call.
        this.mirrorWriter = null;
        this.insertMode = insertMode;
        this.statistics = statistics;
    }
}
