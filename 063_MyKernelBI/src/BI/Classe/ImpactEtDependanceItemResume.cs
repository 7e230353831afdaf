/*
 * Pairs a summary item type with a delegate that works out its count on each call, so no number is
 * ever stored.
 */
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.BI.Classe
{
    public sealed class ImpactEtDependanceItemResume
    {
        public readonly EnumImpactEtDependanceTypeItemResume  Type;
        /// <summary>
        /// Runs each time it is read, so two reads can return different counts.
        /// </summary>
        public readonly Func<int>                             GetNombre;
        public ImpactEtDependanceItemResume(EnumImpactEtDependanceTypeItemResume type, Func<int> getNombre)
        {
            Type           = type;
            GetNombre      = getNombre;
        }

    }
}
