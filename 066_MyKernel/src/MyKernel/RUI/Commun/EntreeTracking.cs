/*
 * Serializable tracking record whose wire names are fixed by the DataContract and DataMember
 * names. Renaming the class or its properties leaves the format unchanged, but changing the Name
 * strings does not. Six members are marked IsRequired and three are optional.
 */
#region using

using System.Runtime.Serialization;
#endregion

namespace MyKernel.RUI.Commun
{
    /// <summary>
    /// The contract is identified by this Name and Namespace. A receiver expecting EntreeTracking
    /// in TelbeZa.DataContract must see both unchanged.
    /// </summary>
    [DataContract(Name = "EntreeTracking", Namespace = "TelbeZa.DataContract")]
    public sealed class EntreeTracking
    {
        #region Membres

        /// <summary>
        /// With IsRequired set, DataContractSerializer throws during deserialization when this
        /// element is absent.
        /// </summary>
        [DataMember(Name = "solution", IsRequired = true)]
        public string Solution { get; set; }

        [DataMember(Name = "range", IsRequired = true)]
        public string Range { get; set; }

        [DataMember(Name = "product", IsRequired = true)]
        public string Product { get; set; }

        [DataMember(Name = "machine", IsRequired = true)]
        public string Machine { get; set; }

        [DataMember(Name = "session", IsRequired = true)]
        public string Session { get; set; }

        /// <summary>
        /// This is required like the string members above, so a missing isfreemium element fails
        /// deserialization.
        /// </summary>
        [DataMember(Name = "isfreemium", IsRequired = true)]
        public bool IsFreemium { get; set; }

        /// <summary>
        /// This and the two members below are optional and may be missing from incoming data.
        /// </summary>
        [DataMember(Name = "codeFreemium", IsRequired = false)]
        public string CodeFreemium { get; set; }

        [DataMember(Name = "email", IsRequired = false)]
        public string Email { get; set; }

        [DataMember(Name = "version", IsRequired = false)]
        public string Version { get; set; }

        #endregion Membres
    }
}
