/*
 * Describes, as an immutable value, one user who is to receive a license: login, last and first
 * name, optional email, whether the license is rental, its EnumLicence type, and an inside flag
 * with its editor key. EntreeTraitementLicence sends a list of these under "assignments".
 * SortieAttributionLicence returns the outcome for each login, with the assigned license id in
 * place of the name and email.
 */
namespace MyIdentity.BI.Service
{
    using System.Runtime.Serialization;
    using MyIdentity.BI.MyEnum;

    [DataContract(Name = "EntreeAttributionLicence", Namespace = "TelbeZa.DataContract")]
    public readonly struct EntreeAttributionLicence
    {
        [DataMember(Name = "login")]
        private readonly string m_Login;

        [DataMember(Name = "last_name")]
        private readonly string m_Nom;

        [DataMember(Name = "first_name")]
        private readonly string m_Prenom;

        /// <summary>
        /// IsRequired = false only restates the DataMember default; the members without it are
        /// optional for the serializer as well.
        /// </summary>
        [DataMember(Name = "email", IsRequired = false)]
        private readonly string m_Email;

        [DataMember(Name = "is_locative")]
        private readonly bool m_IsLocatif;

        [DataMember(Name = "type")]
        private readonly EnumLicence m_Type;

        [DataMember(Name = "is_inside")]
        private readonly bool m_IsInside;

        /// <summary>
        /// Sent alongside is_inside. Nothing here ties the two together, so a key may be present
        /// while IsInside is false.
        /// </summary>
        [DataMember(Name = "inside_editor_key")]
        private readonly string m_InsideEditorKey;

        /// <summary>
        /// Stores every argument as given, with no validation; null strings are kept and serialized
        /// as null.
        /// </summary>
        public EntreeAttributionLicence(
            string login,
            string nom,
            string prenom,
            string email,
            bool isLocatif,
            EnumLicence typeLicence,
            bool isInside,
            string insideEditorKey)
        {
            this.m_Login = login;
            this.m_Nom = nom;
            this.m_Prenom = prenom;
            this.m_Email = email;
            this.m_IsLocatif = isLocatif;
            this.m_Type = typeLicence;
            this.m_IsInside = isInside;
            this.m_InsideEditorKey = insideEditorKey;
        }

        public string Login
        {
            get
            {
                return this.m_Login;
            }
        }

        public string Nom
        {
            get
            {
                return this.m_Nom;
            }
        }

        public string Prenom
        {
            get
            {
                return this.m_Prenom;
            }
        }

        public string Email
        {
            get
            {
                return this.m_Email;
            }
        }

        public bool IsLocatif
        {
            get
            {
                return this.m_IsLocatif;
            }
        }

        public EnumLicence Type
        {
            get
            {
                return this.m_Type;
            }
        }

        public bool IsInside
        {
            get
            {
                return this.m_IsInside;
            }
        }

        public string InsideEditorKey
        {
            get
            {
                return this.m_InsideEditorKey;
            }
        }
    }
}
