/*
 * A treatment's state. Its data contract serializes it as TreatmentState with English member
 * names, so renaming the C# members leaves the serialized form unchanged.
 */
using System.Runtime.Serialization;

namespace MyKernel.BI.BI.MyEnum
{
    [DataContract(Name = "TreatmentState", Namespace = "TelbeZa.DataContract")]
    public enum EnumEtatTraitement
    {
        [EnumMember(Value = "NotLaunched")]
        PasLanced,
        [EnumMember(Value = "Running")]
        EnCours,
        [EnumMember(Value = "Pause")]
        EnPause,
        [EnumMember(Value = "Pending")]
        EnAttente
    }
}
