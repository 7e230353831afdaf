/*
 * A read-only database connection built on its SQL syntax table. It checks and formats table names
 * that hold variables, tells which database kind it targets, and exposes the dialect choices and
 * statement fragments that SQL generation reads.
 */
using MyDatabase.Interface.MyEnum;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Interface;


namespace MyKernel.BI.BI.Interface
{
    public interface IReadOnlyConnexion : ISyntaxeSQLOwner
    {
        /// <summary>
        /// The outcome of the variable check comes back as a RetourAvecErreur, which callers
        /// inspect.
        /// </summary>
        RetourAvecErreur VerificationAppelsVariables(string nomTable);
        string FormaterNomTableAvecVariables(string nomTable, IReadOnlyBaseDeDonnee baseDeDonnee, bool isUtiliserDelimiteur = true);
        IReadOnlyBaseDeDonnee GetPremiereBaseDeDonnees { get; }
        bool IsSQLServer { get; }
        bool IsOracle { get; }
        bool IsMySQL { get; }
        bool IsMariaDB { get; }
        bool IsFirebird { get; }
        bool IsInterbase { get; }

        // SyntaxeSQL
        int GetTailleNomSQL();

        bool IsConsolidationDeConnexion { get; }
        bool IsInnerJoin { get; }
        bool IsAliasChamp { get; }
        bool IsGroupByIndex { get; }
        bool IsOrderByIndex { get; }
        bool IsIndexPrefixeTable { get; }
        bool IsParentheseJoin { get; }

        string GetFormatNomParametre();
        /// <summary>
        /// The return type is nullable, so a connection can report no maximum query size.
        /// </summary>
        int? GetTailleRequeteMax();
        string GetALTER_DROP();
        /// <summary>
        /// Returns the ALTER COLUMN text for the given field name and type name.
        /// </summary>
        string GetALTER_COLUMN(string nomChamp, string nomType);
    }
}
