/*
 * Wraps another datawarehouse writer and stands in for it without writing anything. Record reads,
 * support checks for row deletion, update and table renaming, table coherence, update
 * initialization and the primary-key comparer are passed to the wrapped writer. Table, key, index
 * and record operations do nothing and report success or zero. Bulk copy, primary keys and indexes
 * are reported as unsupported. Error tolerance comes from the constructor flag, not from the
 * wrapped writer.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MyETL.Engine.MyEnum;
using MyETL.Engine.Processus;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Events;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution.Classe;

internal sealed class DelegatingTableAccess : IDatawarehouseWriter, IDisposable
{
    private readonly IDatawarehouseWriter _ecrivain;
    /// <summary>
    /// Returned as is by IsToleredErreurs.
    /// </summary>
    private readonly bool _tolererErreurs;

    internal DelegatingTableAccess(IDatawarehouseWriter ecrivain, bool tolererErreurs)
    {
        _ecrivain = ecrivain;
        _tolererErreurs = tolererErreurs;
    }

    /// <summary>
    /// The wrapped writer is not disposed here, so whoever passed it in keeps ownership of it.
    /// </summary>
    public void Dispose()
    {
    }

    public IEnumerable<RetourAvecListErreur<Enregistrement>> GetEnregistrements()
    {
        return _ecrivain.GetEnregistrements();
    }

    public bool IsSupporteModeSuppressionLigne()
    {
        return _ecrivain.IsSupporteModeSuppressionLigne();
    }

    public bool IsSupporteModeUpdate()
    {
        return _ecrivain.IsSupporteModeUpdate();
    }

    public bool IsSupporteRenommerTable()
    {
        return _ecrivain.IsSupporteRenommerTable();
    }

    /// <summary>
    /// Reports no bulk copy support, which keeps callers that check it off that path;
    /// IsBulkCopyRowsCopiedParIncrement throws for the same case.
    /// </summary>
    public bool IsSupporteBulkCopy()
    {
        return false;
    }

    public bool IsBulkCopyRowsCopiedParIncrement()
    {
        throw new NotSupportedException();
    }

    public bool IsToleredErreurs()
    {
        return _tolererErreurs;
    }

    /// <summary>
    /// Only yields once: the records are never enumerated and progress is never raised.
    /// </summary>
    public async Task BulkCopyAsync(IEnumerable<Enregistrement> enregistrements, string nomTable, EventHandler<EventArgs<(int, bool)>> progression)
    {
        await Task.Yield();
    }

    public void SupprimerTable(string nomTable, bool siExiste)
    {
    }

    public IRetourAvecErreur CreerTable(string nomTable)
    {
        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// No table is created; a successful result wrapping string.Empty is returned as the name.
    /// </summary>
    public RetourAvecErreur<string> CreerTableTemporaire()
    {
        return RetourAvecErreurHelper.Create<string>(string.Empty);
    }

    public void AlterTable(string nomTable)
    {
    }

    public void RenommerTable(string ancienNom, string nouveauNom)
    {
    }

    /// <summary>
    /// Nothing is deleted, so the count returned is zero.
    /// </summary>
    public RetourAvecErreur<int> SupprimerEnregistrements(string nomTable, List<Enregistrement> enregistrements)
    {
        return RetourAvecErreurHelper.Create<int>(0);
    }

    public EnumCoherenceTable IsTableCoherente(string nomTable)
    {
        return _ecrivain.IsTableCoherente(nomTable);
    }

    /// <summary>
    /// The bool is turned into a RetourAvecErreur&lt;bool&gt; by an implicit conversion, so the key
    /// always reports as coherent.
    /// </summary>
    public RetourAvecErreur<bool> IsClePrimaireCoherente(string nomTable)
    {
        return true;
    }

    /// <summary>
    /// Forwarded, so the wrapped writer decides whether an update can start.
    /// </summary>
    public bool InitialiserUpdate(string nomTable, string nomTableTemporaire)
    {
        return _ecrivain.InitialiserUpdate(nomTable, nomTableTemporaire);
    }

    public IRetourAvecErreur ModifierClePrimaire(string nomTable)
    {
        return RetourAvecErreur.OperationReussie;
    }

    public IRetourAvecErreur SupprimerClePrimaire(string nomTable)
    {
        return RetourAvecErreur.OperationReussie;
    }

    public IRetourAvecErreur SupprimerIndexs(string nomTable)
    {
        return RetourAvecErreur.OperationReussie;
    }

    public IRetourAvecErreur AjouterEnregistrement(string nomTable, Enregistrement enregistrement)
    {
        return RetourAvecErreur.OperationReussie;
    }

    public RetourAvecErreur SupprimerEnregistrement(string nomTable, Enregistrement enregistrement)
    {
        return RetourAvecErreur.OperationReussie;
    }

    public RetourAvecErreur ModifierEnregistrement(string nomTable, Enregistrement enregistrement)
    {
        return RetourAvecErreur.OperationReussie;
    }

    public void SupprimerEnregistrementsDatabaseNamesInexistants(string nomTable, IEnumerable<string> databaseNames, bool avecCumul)
    {
    }

    public RetourAvecErreur<int> SupprimerEnregistrementsCumul(string nomTable)
    {
        return RetourAvecErreurHelper.Create<int>(0);
    }

    /// <summary>
    /// This and IsSupporteIndex both return false, which matches the no-op key and index methods
    /// below.
    /// </summary>
    public bool IsSupporteClePrimaire()
    {
        return false;
    }

    public bool HasChampAvecClePrimaire()
    {
        return false;
    }

    /// <summary>
    /// Throws because primary keys are reported as unsupported.
    /// </summary>
    public IReadOnlyList<IMyIndex<IChampSQL>> IndexClePrimaire
    {
        get => throw new NotSupportedException();
    }

    public RetourAvecErreur CreerClePrimaire(string nomTable)
    {
        return RetourAvecErreur.OperationReussie;
    }

    public bool IsSupporteIndex()
    {
        return false;
    }

    public RetourAvecErreur CreerIndex(string nomTable)
    {
        return RetourAvecErreur.OperationReussie;
    }

    public ComparateurClePrimaire GetComparateurClePrimaire()
    {
        return _ecrivain.GetComparateurClePrimaire();
    }

    public RetourAvecErreur Finaliser()
    {
        return RetourAvecErreur.OperationReussie;
    }

    public void RollBack()
    {
    }

    /// <summary>
    /// The value is returned unchanged through an implicit conversion, and the position is ignored.
    /// </summary>
    public RetourAvecErreur<object> TraiterValeurPourDW(object valeur, int position)
    {
        return valeur;
    }
}
