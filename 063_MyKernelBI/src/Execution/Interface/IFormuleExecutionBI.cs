/*
 * An executable formula tied to its BI formula of covariant type T, with a name.
 */
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Interface;

namespace MyKernel.BI.Execution.Interface
{
    public interface IFormuleExecutionBI<out T> : IFormuleExecution where T : IFormuleBI
    {
        T FormuleBI { get; }
        string Name { get; }
    }

}
