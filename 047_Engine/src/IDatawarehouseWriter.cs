/*
 * Declares the contract for a data-warehouse output. It covers reading records, asking which
 * features the output supports, and running table, key, index and record operations during a load.
 * The Is… capability checks let a caller choose a path before calling the matching operation, for
 * example BulkCopyAsync only when IsSupporteBulkCopy holds. Most operations report their outcome
 * through RetourAvecErreur-style return values, which carry either a result or errors. Because the
 * interface extends IDisposable, each writer must be disposed once the caller is done with it.
 */
using MyKernel.BI.Execution.Classe;
using MyETL.Engine.MyEnum;
using MyETL.Engine.Processus;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Events;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur;

internal interface IDatawarehouseWriter : IDisposable
{
    IEnumerable<RetourAvecListErreur<Enregistrement>> GetEnregistrements();

    
    bool IsSupporteModeSuppressionLigne();

    bool IsSupporteModeUpdate();

    bool IsSupporteRenommerTable();

    bool IsSupporteBulkCopy();

    bool IsBulkCopyRowsCopiedParIncrement();

    bool IsToleredErreurs();

    /// <summary>
    /// The avancee handler is raised with a tuple giving a record index and whether that record is
    /// in error.
    /// </summary>
    Task BulkCopyAsync(IEnumerable<Enregistrement> enregistrements, string connexionString,
        EventHandler<EventArgs<(int index, bool isEnErreur)>> avancee);

    void SupprimerTable(string table, bool isCreerClePrimaire);

    IRetourAvecErreur CreerTable(string nomTable);

    RetourAvecErreur<string> CreerTableTemporaire();

    void AlterTable(string table);

    void RenommerTable(string nomTableSource, string nomTableDestination);

    RetourAvecErreur<int> SupprimerEnregistrements(string nomTable, List<Enregistrement> listeEnregistrementETL);

    /// <summary>
    /// Une table peut être cohérente, incohérente ou inexistante
    /// </summary>
    EnumCoherenceTable IsTableCoherente(string tableName);

    /// <summary>
    /// The bool sits inside a RetourAvecErreur, so the check can report its own failure apart from
    /// the yes/no answer.
    /// </summary>
    RetourAvecErreur<bool> IsClePrimaireCoherente(string nomTable);

    bool InitialiserUpdate(string tableName, string nomClePrimaire);

    IRetourAvecErreur ModifierClePrimaire(string table);

    IRetourAvecErreur SupprimerClePrimaire(string table);

    IRetourAvecErreur SupprimerIndexs(string table);

    IRetourAvecErreur AjouterEnregistrement(string table, Enregistrement enregistrementETL);

    RetourAvecErreur SupprimerEnregistrement(string table, Enregistrement enreg);

    RetourAvecErreur ModifierEnregistrement(string table, Enregistrement enreg);

    void SupprimerEnregistrementsDatabaseNamesInexistants(string table, IEnumerable<string> databaseNames,
        bool isTableImportee);

    RetourAvecErreur<int> SupprimerEnregistrementsCumul(string nomTable);

    bool IsSupporteClePrimaire();

    bool HasChampAvecClePrimaire();

    IReadOnlyList<IMyIndex<IChampSQL>> IndexClePrimaire { get; }

    RetourAvecErreur CreerClePrimaire(string nomTable);

    bool IsSupporteIndex();

    RetourAvecErreur CreerIndex(string table);

    ComparateurClePrimaire GetComparateurClePrimaire();

    RetourAvecErreur Finaliser();

    void RollBack();

    /// <summary>
    /// Handles one value at the given index and returns either a possibly null value or an error.
    /// </summary>
    RetourAvecErreur<object?> TraiterValeurPourDW(object? valeur, int index);
}
