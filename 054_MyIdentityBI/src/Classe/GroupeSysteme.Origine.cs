using System;
using MyIdentity.BI.DTO;
using MyIdentityProvider.Abstraction.Classe;

namespace MyIdentity.BI.Classe
{
    /// <summary>
    /// L'origine d'un groupe de licences (écrite d'après l'import des groupes de MyAdministrator.BI) : créé dans le compte
    /// (Interne) ou reflet d'un groupe du fournisseur d'identité (Groupe, IsAD).
    /// </summary>
    public enum EnumOrigineGroupe
    {
        Interne,
        Groupe
    }

    /// <summary>
    /// Le rapprochement d'un groupe de licences, de son groupe du fournisseur d'identité et de sa ligne importée (écrit
    /// d'après l'import des groupes de MyAdministrator.BI) : un groupe du fournisseur se reconnaît à son Sid, une ligne
    /// importée à son nom, sans tenir compte de la casse, comme l'import compare les noms.
    /// </summary>
    public static class GroupeSystemeVelmerexHelper
    {
        public static EnumOrigineGroupe GetOrigin(this GroupeSysteme groupe) => groupe.IsAD ? EnumOrigineGroupe.Groupe : EnumOrigineGroupe.Interne;

        public static bool IsGroupe(this EnumOrigineGroupe origine) => origine == EnumOrigineGroupe.Groupe;

        public static bool IsGroupeOf(this GroupeSysteme groupe, InfoGroupeIdentityProvider groupeIdentityProvider)
            => groupe.IsAD && string.Equals(groupe.Sid, groupeIdentityProvider.Sid, StringComparison.OrdinalIgnoreCase);

        public static bool IsGroupeOf(this GroupeLicenceDTO groupeLicence, GroupeSysteme groupe)
            => string.Equals(groupeLicence.Nom, groupe.Nom, StringComparison.OrdinalIgnoreCase);

        /// <summary>Le groupe de licences d'un groupe du fournisseur, pas encore créé dans le compte (Id 0) ni doté de licence.</summary>
        public static GroupeSysteme ToGroupeSysteme(this InfoGroupeIdentityProvider groupeIdentityProvider)
            => new GroupeSysteme { Nom = groupeIdentityProvider.Nom, Sid = groupeIdentityProvider.Sid, IsAD = true };
    }
}
