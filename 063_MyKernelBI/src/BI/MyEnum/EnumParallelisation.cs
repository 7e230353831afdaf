/*
 * Whether work runs one step after another or as tasks, serialized under the data contract name
 * Parallelization.
 */
using System.Runtime.Serialization;

namespace MyKernel.BI.BI.MyEnum
{
    [DataContract(Name = "Parallelization", Namespace = "TelbeZa.DataContract")]
    public enum EnumParallelisation
    {
        [EnumMember(Value = "Sequential")]
        Sequentiel,
        [EnumMember(Value = "Task")]
        Task
    }
}
