/*
 * Describes one item hit by an impact and dependency analysis: its type, id and name, with lists
 * of owners and readers. The fields are public, readonly and serialized as a data contract.
 */
using System.Runtime.Serialization;
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.BI.Classe
{
    [DataContract(Name = "ImpactEtDependanceItemImpacted", Namespace = "TelbeZa.DataContract")]
    public sealed class ImpactEtDependanceItemImpacted
    {
        [DataMember(Name = "Type")]          public readonly EnumImpactEtDependanceTypeItemImpacted  Type;
        [DataMember(Name = "Identifiant")]   public readonly string                                  Identifiant;
        [DataMember(Name = "Nom")]           public readonly string                                  Nom;
        [DataMember(Name = "Proprietaires")] public readonly List<AuditUtilisateur>                  Proprietaires;
        /// <summary>
        /// This field is serialized under the name "LoginsLecteurs" and not "Lecteurs", so
        /// consumers of the contract see that name.
        /// </summary>
        [DataMember(Name = "LoginsLecteurs")]public readonly List<AuditUtilisateur>                  Lecteurs;

        /// <summary>
        /// Takes nom before identifiant, which is not the order the fields are declared in. Both
        /// are strings, so swapping them at a call site still compiles.
        /// </summary>
        public ImpactEtDependanceItemImpacted(EnumImpactEtDependanceTypeItemImpacted type, string nom, string identifiant, List<AuditUtilisateur> proprietaires, List<AuditUtilisateur> lecteurs)
        {
            Type          = type;
            Nom           = nom;
            Identifiant   = identifiant;
            Proprietaires = proprietaires;
            Lecteurs      = lecteurs;
        }
    }
}
