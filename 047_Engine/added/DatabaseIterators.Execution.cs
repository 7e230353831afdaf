using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyETL.Engine.Moteur.Event;
using MyETL.Engine.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur.MyEnum;

/// <summary>
/// What the insertion run (MoteurInsertion.MoteursInsertion.cs) asks of the source it reads: the members it calls on
/// its repository, which the interface's piece of the snapshot does not declare.
/// </summary>
internal partial interface ITimestamped
{
    /// <summary>The source can be read from the given database of the connection.</summary>
    Task<IRetourAvecErreur> VerifierConnexionAsync(IReadOnlyBaseDeDonnee baseDeDonnee, IdentifiantConnexion identifiantConnexion);

    /// <summary>The source's records read from the given database (null: a source that is not a database).</summary>
    RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> GetItemEnregistrement(IReadOnlyBaseDeDonnee baseDeDonnee, IdentifiantConnexion identifiantConnexion);

    /// <summary>Reads the records that the run will replace in the destination (getTableDestinationCumul).</summary>
    RetourAvecErreur PreparerSuppression(IReadOnlyBaseDeDonnee baseDeDonnee, IdentifiantConnexion identifiantConnexion);

    List<Enregistrement> getTableDestinationCumul();
}

/// <summary>
/// The run's counters that the insertion run reads and adds to (the rest of the class is not in the snapshot): sp the
/// rows processed, sq the rows deleted, ss the rows in error.
/// </summary>
internal sealed partial class CompteurContainer
{
    private int nombreLigneImporte;
    private int nombreLigneSupprimees;
    private int nombreLigneEnErreur;

    internal int sp() => nombreLigneImporte;

    internal void sp(int valeur) => nombreLigneImporte = valeur;

    internal int sq() => nombreLigneSupprimees;

    internal void sq(int valeur) => nombreLigneSupprimees = valeur;

    internal int ss() => nombreLigneEnErreur;

    internal void ss(int valeur) => nombreLigneEnErreur = valeur;
}

/// <summary>
/// The members of the insertion run that its piece calls and that are not in the snapshot:
/// the preparation of the destination table, the end of the run, the cancellation test, the databases of a
/// connection, the progress and error notifications, the records read and the in-place update of the main table.
/// </summary>
internal sealed partial class DatabaseIterators
{
    private sealed partial class InsertLogContext
    {
        internal string GetLibelleInsertion() => "ETL : insertion dans " + TableName;
    }

    private sealed partial class BulkCopyContext
    {
        internal string GetLibelleCopie() => "ETL : copie des enregistrements dans " + TargetTable;

        internal string GetLibelleCopieEnMasse() => "ETL : copie en masse dans " + TargetTable;
    }

    private sealed partial class BulkCopyState
    {
        /// <summary>
        /// Progress of a bulk copy: the rows copied so far, counted from the total at its start. The warehouse writers
        /// (SortieETLDatawarehouseBase and the connectors' BulkCopy) report the running count of the rows copied, and a
        /// last tick with the total, marked as the end (the flag of the tuple), which counts no row in error.
        /// </summary>
        internal void OnBulkCopyProgression(object sender, GalroVik.FW.Events.EventArgs<(int index, bool isEnErreur)> e)
        {
            Context.Parent.statistics.sp(ProcessedCount + e.Propriete.index);
        }
    }

    private string GetLibelleSuppressionInsertion() => "ETL : suppression puis insertion dans " + tableName;

    /// <summary>
    /// Prepares the destination table: in SuppressionTable mode, or when the table is missing or no longer matches
    /// the fields, the rows go into a new table (a temporary one that replaces the destination at the end where the
    /// writer can rename, else the destination dropped and created again); otherwise into the destination itself.
    /// False when the new table cannot be made (the error is reported).
    /// </summary>
    private bool PreparerTableDestination(string nomTable)
    {
        tableName = nomTable;
        childTableName = nomTable;
        isRunning = true;
        rowIndex = 0;
        isAborted = insertMode == EnumModeInsertion.SuppressionTable || targetWriter.IsTableCoherente(nomTable) != EnumCoherenceTable.TableCoherente;
        if (!isAborted)
        {
            return true;
        }

        IRetourAvecErreur creation;
        if (targetWriter.IsSupporteRenommerTable())
        {
            RetourAvecErreur<string> temporaire = targetWriter.CreerTableTemporaire();
            childTableName = temporaire.Retour;
            creation = temporaire;
        }
        else
        {
            // The table may be missing: its drop raises no error.
            targetWriter.SupprimerTable(nomTable, false);
            creation = targetWriter.CreerTable(nomTable);
        }

        if (!creation.IsOperationReussie)
        {
            SignalerErreur(new RetourAvecListErreur(creation), 0, EnumEtatProgression.Erreur, false);
            return false;
        }

        return true;
    }

    /// <summary>The end of the run (also of one stopped before any database): it no longer runs, its subscribers are told.</summary>
    private void TerminerExecution()
    {
        isRunning = false;
        Finished?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// The end of every run: a new table that received the rows replaces the destination (dropped, then the new table
    /// renamed), unless the run was cancelled or asked to stop.
    /// </summary>
    private void FinaliserExecution()
    {
        if (isAborted && childTableName != tableName && !stopRequested && status != ProgressionState.Annuler)
        {
            // The destination gives way to the new table (a database does not rename over an existing table).
            targetWriter.SupprimerTable(tableName, false);
            targetWriter.RenommerTable(childTableName, tableName);
        }

        TerminerExecution();
    }

    /// <summary>The run was cancelled.</summary>
    private bool IsAnnule() => status == ProgressionState.Annuler;

    /// <summary>The databases of a connection, in their order.</summary>
    private IEnumerable<IReadOnlyBaseDeDonnee> GetBasesDeDonnees(ConnexionBaseDeDonnee connexion) => connexion.BaseDeDonnees;

    /// <summary>Progress of a step.</summary>
    private void SignalerProgression(MessageRessource message, bool isParLigne = false)
    {
        ProgressChanged?.Invoke(this, new MessageProgressEventArgs(message, isParLigne ? rowIndex : 0, 0, 0, statistics.sp(), statistics.ss()));
    }

    /// <summary>Progress of a step begun or ended (the rows processed so far).</summary>
    private void SignalerProgressionParLigne(MessageRessource message) => SignalerProgression(message, true);

    /// <summary>
    /// Reports an error at a row; an error that the destination does not tolerate asks the run to stop.
    /// </summary>
    private void SignalerErreur(RetourAvecListErreur retour, int position, EnumEtatProgression etat, bool isTolere)
    {
        hasErrors = true;
        ErrorRaised?.Invoke(this, new ErreurETLEventArgs(retour, position, etat));
        if (!isTolere)
        {
            stopRequested = true;
        }
    }

    /// <summary>
    /// The records read that can be written: a read in error is reported and counted, and its row skipped; with a
    /// database name (a consolidation), the name the row comes from is added as its last value.
    /// </summary>
    private IEnumerable<Enregistrement> FiltrerEnregistrementsLus(IEnumerable<RetourAvecListErreur<Enregistrement>> lus, string nomBaseDeDonnee)
    {
        foreach (RetourAvecListErreur<Enregistrement> lu in lus)
        {
            if (!lu.IsOperationReussie)
            {
                SignalerErreur(lu, rowIndex, EnumEtatProgression.Erreur, targetWriter.IsToleredErreurs());
                statistics.ss(statistics.ss() + 1);
                continue;
            }

            yield return nomBaseDeDonnee == null
                ? lu.Retour
                : new Enregistrement(lu.Retour.GetTableau().Append(nomBaseDeDonnee));
        }
    }

    /// <summary>
    /// The in-place update of the main table (InsertUpdate): each row read is inserted, and a row the destination
    /// already holds is updated; a row that neither can write is reported as an error.
    /// </summary>
    private IRetourAvecErreur MettreAJourTablePrincipale(string nomTable, IReadOnlyBaseDeDonnee baseDeDonnee, IdentifiantConnexion identifiantConnexion)
    {
        RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> lecture = repository.GetItemEnregistrement(baseDeDonnee, identifiantConnexion);
        if (!lecture.IsOperationReussie)
        {
            return lecture;
        }

        foreach (Enregistrement enregistrement in FiltrerEnregistrementsLus(lecture.Retour, null))
        {
            IRetourAvecErreur ecriture = targetWriter.AjouterEnregistrement(nomTable, enregistrement);
            if (!ecriture.IsOperationReussie)
            {
                ecriture = targetWriter.ModifierEnregistrement(nomTable, enregistrement);
            }

            if (!ecriture.IsOperationReussie)
            {
                SignalerErreur(new RetourAvecListErreur(ecriture), rowIndex, EnumEtatProgression.Erreur, targetWriter.IsToleredErreurs());
                statistics.ss(statistics.ss() + 1);
            }

            rowIndex++;
            statistics.sp(statistics.sp() + 1);
            if (IsAnnule())
            {
                return new RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_AnnulerETL, (string)null, false, (string)null);
            }
        }

        return RetourAvecErreur.OperationReussie;
    }
}
