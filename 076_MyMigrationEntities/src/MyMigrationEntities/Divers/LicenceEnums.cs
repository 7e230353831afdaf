/*
 * Enumerations for licence options, which are serialized by their EnumMember names rather than by
 * their member names.
 */
using System.Runtime.Serialization;

namespace MyMigrationEntities.Divers
{

    public enum EnumInside
    {
        Non,
        Inside,
        InsidePlus,
    }

    public enum EnumLicence
    {
        Manager,
        Viewer,
        Center,
        Embedded,
    }

    [DataContract(Namespace = "TelbeZa.DataContract", Name = "Edition")]
    public enum EnumEditionProduit
    {
        /// <summary>
        /// Starter takes the implicit value 0 and is serialized as Connect.
        /// </summary>
        [EnumMember(Value = "Connect")] Starter,
        /// <summary>
        /// Its explicit value skips 1, so it is stored as 2 and serialized as Premium.
        /// </summary>
        [EnumMember(Value = "Premium")] BusinessEvolution = 2,
    }

}
