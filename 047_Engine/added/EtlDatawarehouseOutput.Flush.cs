using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using MyException.FW.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;

/// <summary>
/// The flushes of the pending rows (pieces of EtlDatawarehouseOutput not in the snapshot): the
/// inserts copied in bulk where the connection copies in bulk, else inserted row by row; the updates and deletes row by
/// row, by the primary key. A row-by-row flush runs in one transaction, its values as parameters.
/// </summary>
internal sealed partial class EtlDatawarehouseOutput
{
    private RetourAvecErreur BulkCopy()
    {
        List<Enregistrement> lignes = _enregistrements.ToList();
        _enregistrements.Clear();
        if (IsSupporteBulkCopy())
        {
            BulkCopyAsync(lignes, _nomTable, null).GetAwaiter().GetResult();
            return RetourAvecErreur.OperationReussie;
        }

        return ExecuterParLigne(_MoteurSQL.Generer_INSERT_MonoLigne(_nomTable), lignes, _Champs.Select(x => x.TypeAvecAgregation), x => Enumerable.Range(0, _Champs.Count).Select(i => x[i]));
    }

    private RetourAvecErreur SupprimerEnregistrements()
    {
        List<Enregistrement> lignes = _enregistrementsASupprimer.ToList();
        _enregistrementsASupprimer.Clear();
        return ExecuterParLigne(_MoteurSQL.Generer_DELETE_MonoLigne(_nomTable), lignes, _IndexClePrimaire.Select(x => x.Element.TypeAvecAgregation), x => _IndexClePrimaire.Select(k => x[k.Index]));
    }

    private RetourAvecErreur ModifierEnregistrements()
    {
        List<Enregistrement> lignes = _enregistrementsAModifier.ToList();
        _enregistrementsAModifier.Clear();
        return ExecuterParLigne(_MoteurSQL.Generer_UPDATE_MonoLigne(_nomTable), lignes, _Champs.Select(x => x.TypeAvecAgregation), x => Enumerable.Range(0, _Champs.Count).Select(i => x[i]));
    }

    private RetourAvecErreur ExecuterParLigne(string requete, List<Enregistrement> lignes, IEnumerable<EnumChamp> types, Func<Enregistrement, IEnumerable<object>> valeurs)
    {
        if (lignes.Count == 0)
        {
            return RetourAvecErreur.OperationReussie;
        }

        try
        {
            RetourAvecErreurDisposable<DbCommand> retourCommande = _Connecteur.CreerDbCommand(_dbConnection, requete);
            if (!retourCommande.IsOperationReussie)
            {
                return retourCommande.ToRetourAvecErreur();
            }

            _dbCommand = retourCommande.Retour;
            AjouterParametreCommande(_dbCommand, types);
            RetourAvecErreur transaction = _Connecteur.OuvrirTransaction(_dbConnection, _dbCommand);
            if (!transaction.IsOperationReussie)
            {
                return transaction;
            }

            foreach (Enregistrement ligne in lignes)
            {
                int i = 0;
                foreach (object valeur in valeurs(ligne))
                {
                    _dbCommand.Parameters[i++].Value = valeur ?? DBNull.Value;
                }

                _dbCommand.ExecuteNonQuery();
            }

            _dbCommand.Transaction.Commit();
            _dbCommand.Transaction = null;
            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            _dbCommand?.Transaction?.Rollback();
            return new RetourAvecErreur(ex, false);
        }
        finally
        {
            _dbCommand?.Dispose();
            _dbCommand = null;
        }
    }
}
