/*
 * Carries licence data as an immutable value that implements IAuthLicencePermissions. It holds the
 * licence ID, the EnumLicence type, the EnumInside value with CleEditeurInside and
 * NomEditeurInside, the activation and offline-start dates, and an EnumErreurLicenceLocatives
 * state. The constructor sets every field once and only getters expose them, so a different
 * licence state needs a new instance.
 */
using System;
using MyIdentity.BI.Interface;
using MyIdentity.BI.MyEnum;

namespace MyKernel.BI.BI.Classe
{
    public sealed class AuthLicenceToken : IAuthLicencePermissions
    {
        private readonly EnumErreurLicenceLocatives _ETAT_LICENCE;
        private readonly EnumInside                 _INSIDE;
        private readonly EnumLicence                _TYPE;
        private readonly string                     _CLE_EDITEUR_INSIDE;
        private readonly string                     _NOM_EDITEUR_INSIDE;
        /// <summary>
        /// Both dates are nullable and stored exactly as passed; a null stays null and is not
        /// replaced by a default date.
        /// </summary>
        private readonly DateTime?                  _DATE_ACTIVATION;
        private readonly DateTime?                  _DATE_DEBUT_OFFLINE;
        private readonly string                     _ID_LICENCE;

        /// <summary>
        /// etatLicence is optional; leaving it out stores the enum's zero value, whichever member
        /// that is. The parameter order differs from the field order, so callers must match this
        /// signature, not the field list.
        /// </summary>
        public AuthLicenceToken(string            idLicence,
                                DateTime?         dateActivation,
                                DateTime?         dateDebutOffline,
                                EnumLicence       type,
                                EnumInside        inside,
                                string            cleEditeurInside,
                                string            nomEditeurInside,
                                EnumErreurLicenceLocatives etatLicence = default)
        {
            _ID_LICENCE         = idLicence;
            _TYPE               = type;
            _INSIDE             = inside;
            _CLE_EDITEUR_INSIDE = cleEditeurInside;
            _NOM_EDITEUR_INSIDE = nomEditeurInside;
            _DATE_ACTIVATION    = dateActivation;
            _DATE_DEBUT_OFFLINE = dateDebutOffline;
            _ETAT_LICENCE       = etatLicence;
        }

        public string      IdLicence =>
                _ID_LICENCE;

        public EnumErreurLicenceLocatives EtatLicence =>
                _ETAT_LICENCE;

        public EnumLicence Type =>
                _TYPE;

        public EnumInside Inside =>
                _INSIDE;

        public string CleEditeurInside =>
                _CLE_EDITEUR_INSIDE;

        public string NomEditeurInside =>
                _NOM_EDITEUR_INSIDE;

        public DateTime? DateActivation =>
                _DATE_ACTIVATION;

        public DateTime? DateDebutOffline =>
                _DATE_DEBUT_OFFLINE;
    }
}
