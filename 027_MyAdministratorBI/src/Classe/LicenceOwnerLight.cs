/*
 * Holds six licence flags for an owner as an immutable value. The constructor copies each argument
 * into a read-only field and each property returns its field unchanged, so an instance keeps the
 * same flags from construction on.
 */
using MyIdentity.BI.MyLicence.Abstraction.Interface;

namespace MyAdministrator.BI.Classe
{
    /// <summary>
    /// Being a readonly struct, it is copied by value. The flags form three licence kinds, each
    /// with a plain flag and a rent flag, and nothing here ties a rent flag to its plain one.
    /// </summary>
    public readonly struct LicenceOwnerLight : ILicenceOwner
    {
        #region Fields

        private readonly bool _isLicenceManager;
        private readonly bool _isLicenceViewer;
        private readonly bool _isLicenceCenter;
        private readonly bool _isLicenceManagerRent;
        private readonly bool _isLicenceViewerRent;
        private readonly bool _isLicenceCenterRent;

        #endregion Fields

        #region constructors

        /// <summary>
        /// All six parameters are bool, so only their order tells them apart: the three plain flags
        /// come first, then the three rent flags, both in manager, viewer, center order.
        /// </summary>
        public LicenceOwnerLight(bool isLicenceManager,
                                 bool isLicenceViewer,
                                 bool isLicenceCenter,
                                 bool isLicenceManagerRent,
                                 bool isLicenceViewerRent,
                                 bool isLicenceCenterRent)
        {
            this._isLicenceManager = isLicenceManager;
            this._isLicenceViewer = isLicenceViewer;
            this._isLicenceCenter = isLicenceCenter;
            this._isLicenceManagerRent = isLicenceManagerRent;
            this._isLicenceViewerRent = isLicenceViewerRent;
            this._isLicenceCenterRent = isLicenceCenterRent;
        }

        #endregion constructors

        #region Properties

        public bool IsLicenceManager => this._isLicenceManager;

        public bool IsLicenceViewer => this._isLicenceViewer;

        public bool IsLicenceCenter => this._isLicenceCenter;

        public bool IsLicenceManagerRent => this._isLicenceManagerRent;

        public bool IsLicenceViewerRent => this._isLicenceViewerRent;

        public bool IsLicenceCenterRent => this._isLicenceCenterRent;

        #endregion Properties
    }
}
