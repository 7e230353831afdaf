using GalroVik.FW.Interface;
using MyKernel.BI.Execution.Formule;

namespace MyKernel.BI.BI.Interface
{
    /// <summary>
    /// Un élément portant une formule TelbeZa calculable.
    /// </summary>
    public interface IFormuleBI : ICalculBI, IFormuleOnlyBI, IIdentifiable
    {
        /// <summary>
        /// La formule dont on lit les tables de correspondance (null sans formule).
        /// </summary>
        FormuleBase FormuleWithCorrespondances => FormuleTelbeZa;
    }
}
