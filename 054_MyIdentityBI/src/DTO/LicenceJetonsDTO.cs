/*
 * Groups the tokens of one user with that user's id, names and email. Three constructors fill the
 * same fields: from an AuthUserDTO with one token, from an AuthUserDTO with a sequence, or from
 * raw values with a sequence.
 */
using MyKernel.BI.Classe;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace MyIdentity.BI.DTO
{
    [DataContract(Name = "LicenseTokens", Namespace = "TelbeZa.DataContract")]
    public sealed class LicenceJetonsDTO
    {
        [DataMember(Name = "IdUser")]
        private readonly int _idUser;

        [DataMember(Name = "LastNameUser")]
        private readonly string _lastNameUser;

        [DataMember(Name = "FirstNameUser")]
        private readonly string _firstNameUser;

        [DataMember(Name = "EmailUser")]
        private readonly string _emailUser;

        [DataMember(Name = "Tokens")]
        private readonly List<Jeton> _jetons;

        public LicenceJetonsDTO(AuthUserDTO licence, Jeton jeton)
        {
            _idUser = licence.Id;
            _lastNameUser = licence.LastName;
            _firstNameUser = licence.FirstName;
            _emailUser = licence.Email;
            // A single token becomes a one-element list, even when it is null.
            _jetons = new List<Jeton> { jeton };
        }
        public LicenceJetonsDTO(AuthUserDTO licence, IEnumerable<Jeton> jetons)
        {
            _idUser = licence.Id;
            _lastNameUser = licence.LastName;
            _firstNameUser = licence.FirstName;
            _emailUser = licence.Email;
            // ToList runs the sequence once here, so a lazy query is evaluated at construction; a
            // null sequence throws ArgumentNullException.
            _jetons = jetons.ToList();
        }
        public LicenceJetonsDTO(int idUser, string lastNameUser, string firstNameUser, string emailUser, IEnumerable<Jeton> jetons)
        {
            _idUser = idUser;
            _lastNameUser = lastNameUser;
            _firstNameUser = firstNameUser;
            _emailUser = emailUser;
            _jetons = jetons.ToList();
        }

        public int IdUser => _idUser;

        public string LastNameUser => _lastNameUser;

        public string FirstNameUser => _firstNameUser;

        public string EmailUser => _emailUser;

        /// <summary>
        /// Returns the stored list itself, so callers can add or remove tokens despite the readonly
        /// field.
        /// </summary>
        public List<Jeton> Jetons => _jetons;
    }
}
