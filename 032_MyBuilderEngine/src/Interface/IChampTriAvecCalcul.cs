/*
 * A hierarchical sort field with an identity that can also expose a sort based on an indicator.
 */
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Interface;

namespace MyBuilder.Engine.Interface;

public interface IChampTriAvecCalcul : IReadOnlyChampTriHierarchique, IIdentifiable
{
    ITriSurIndicateur GetTriSurIndicateur();
}
