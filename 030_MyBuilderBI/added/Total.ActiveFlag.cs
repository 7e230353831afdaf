using MyKernel.BI.BI.MyEnum;

namespace MyBuilder.BI.BI.Classe
{
    public sealed partial class Total
    {
        /// <summary>
        /// A total with no aggregation is not computed.
        /// </summary>
        public bool IsActif => AgregationGenerale != EnumAgregation.Aucune;
    }
}
