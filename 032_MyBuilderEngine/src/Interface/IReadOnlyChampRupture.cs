/*
 * Read-only rupture field that adds an EnumRupture value to its hierarchical sort, type and
 * activation members.
 */
using MyBuilder.Engine.MyEnum;
using MyKernel.BI.BI.Interface;

namespace MyBuilder.Engine.Interface;

public interface IReadOnlyChampRupture: IReadOnlyChampTriHierarchique, IReadOnlyChampType, IReadOnlyActivable
{
    EnumRupture Rupture { get; }
}
