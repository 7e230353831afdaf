/*
 * A connection type with a read-only table of SQL syntax text keyed by EnumSyntaxeSQL, plus its
 * join type.
 */
using MyKernel.BI.BI.MyEnum;
using System.Collections.Generic;

namespace MyKernel.BI.BI.Interface
{
    public interface ISyntaxeSQLOwner : IConnexionType
    {
        IReadOnlyDictionary<EnumSyntaxeSQL, string> ReadOnlySyntaxeSQL { get; }
        bool IsTraductionFonctionSQL { get; }
        EnumTypeJointure GetTypeJointure { get; }
    }
}
