using GalroVik.FW.Interface;

namespace MyKernel.BI.BI.Interface
{
    /// <summary>
    /// Un élément portant une formule TelbeZa calculable.
    /// </summary>
    public interface IFormuleBI : ICalculBI, IFormuleOnlyBI, IIdentifiable
    {
    }
}
