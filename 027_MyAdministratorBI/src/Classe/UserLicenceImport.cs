/*
 * Carries one imported user licence row as an immutable value: the constructor stores fourteen
 * arguments and each getter returns one of them unchanged. Getter names differ from the parameters
 * they return, so check the mapping noted below before using one.
 */
using MyAdministrator.BI.Interface;

namespace MyAdministrator.BI.Classe
{
    public readonly struct UserLicenceImport : IElementImport
    {
        private readonly string    _User;
        private readonly string    _Identifiant;
        private readonly string    _Nom;
        private readonly string    _IdentifiantOrganisation;
        private readonly string    _NomOrganisation;
        private readonly bool      _AccesCenter;
        private readonly bool      _Modification;
        private readonly bool      _Creation;
        private readonly bool      _Administration;
        private readonly bool      _Consultation;
        private readonly bool      _DroitExtensionMessenger;
        private readonly bool      _DroitExtensionETL;
        private readonly bool      _DroitAccesPDFConfigurateur;
        private readonly bool      _DroitAccesExcelConfigurateur;

        /// <summary>
        /// A default instance holds null strings and false for every flag.
        /// </summary>
        internal UserLicenceImport(string       login,
                                   string       email,
                                   string       nom,
                                   string       identifiantOrganisation,
                                   string       nomOrganisation,
                                   bool         accesCenter,
                                   bool         modification,
                                   bool         creation,
                                   bool         administration,
                                   bool         consultation,
                                   bool         droitExtensionMessenger,
                                   bool         droitExtensionETL,
                                   bool         droitAccesPDFConfigurateur,
                                   bool         droitAccesExcelConfigurateur)
        {
            _User = login;
            _Identifiant = email;
            _Nom = nom;
            _IdentifiantOrganisation = identifiantOrganisation;
            _NomOrganisation = nomOrganisation;
            _AccesCenter = accesCenter;
            _Modification = modification;
            _Creation = creation;
            _Administration = administration;
            _Consultation = consultation;
            _DroitExtensionMessenger = droitExtensionMessenger;
            _DroitExtensionETL = droitExtensionETL;
            _DroitAccesPDFConfigurateur = droitAccesPDFConfigurateur;
            _DroitAccesExcelConfigurateur = droitAccesExcelConfigurateur;
        }

        /// <summary>
        /// Returns the login argument.
        /// </summary>
        public string Login => _User;

        /// <summary>
        /// Returns the email constructor argument.
        /// </summary>
        internal string GetNomUtilisateur()
        {
            return _Identifiant;
        }

        /// <summary>
        /// Returns the nom constructor argument.
        /// </summary>
        internal string GetPrenom()
        {
            return _Nom;
        }

        /// <summary>
        /// Returns the identifiantOrganisation constructor argument.
        /// </summary>
        internal string GetEmail()
        {
            return _IdentifiantOrganisation;
        }

        /// <summary>
        /// Returns the nomOrganisation constructor argument.
        /// </summary>
        internal string GetTelephone()
        {
            return _NomOrganisation;
        }

        /// <summary>
        /// The boolean getters return, in order, accesCenter, modification, creation,
        /// administration, consultation, droitExtensionMessenger, droitExtensionETL,
        /// droitAccesPDFConfigurateur and droitAccesExcelConfigurateur.
        /// </summary>
        internal bool IsLicenceActive()
        {
            return _AccesCenter;
        }

        internal bool IsLicenceAdmin()
        {
            return _Modification;
        }

        internal bool IsLicenceCommerciale()
        {
            return _Creation;
        }

        internal bool IsLicenceOrdinateur()
        {
            return _Administration;
        }

        internal bool IsLicenceAjout()
        {
            return _Consultation;
        }

        internal bool IsLicenceModification()
        {
            return _DroitExtensionMessenger;
        }

        internal bool IsLicenceSuppression()
        {
            return _DroitExtensionETL;
        }

        internal bool IsLicenceExport()
        {
            return _DroitAccesPDFConfigurateur;
        }

        internal bool IsLicenceImport()
        {
            return _DroitAccesExcelConfigurateur;
        }
    }
}
