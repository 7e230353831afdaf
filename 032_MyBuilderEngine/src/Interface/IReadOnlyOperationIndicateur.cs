/*
 * Read-only calculation on an indicator: GetOperation returns an EnumOperation, and the members
 * expose optional row, column and indicator references plus flags.
 */
using MyBuilder.Engine.MyEnum;

namespace MyBuilder.Engine.Interface;

public interface IReadOnlyOperationIndicateur
{
    bool IsReferenceLigne { get; }
    bool IsReferenceColonne { get; }
    IChampSousTotal   ReferenceLigne { get; }
    IChampSousTotal   ReferenceColonne { get; }
    IChampIndicateur  ReferenceIndicateur { get; }
    bool IsPrecedent { get; }
    bool IsCumulInverted { get; }
    EnumOperation GetOperation();
}
