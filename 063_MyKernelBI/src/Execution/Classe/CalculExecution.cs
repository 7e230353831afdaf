/*
 * Immutable holder of one calculation kind, field type and aggregation behind ICalculExecution,
 * fixed at construction and read back unchanged.
 */
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Interface;

namespace MyKernel.BI.Execution.Classe
{
    public sealed class CalculExecution : ICalculExecution
    {
        private readonly EnumCalcul _calcul;
        private readonly EnumChamp _type;
        private readonly EnumAgregation _agregation;

        public CalculExecution(EnumCalcul calcul, EnumChamp type, EnumAgregation agregation)
        {
            _calcul = calcul;
            _type = type;
            _agregation = agregation;

        }
        public EnumCalcul Calcul => _calcul;
        public EnumChamp Type => _type;
        public EnumAgregation Agregation => _agregation;
    }
}
