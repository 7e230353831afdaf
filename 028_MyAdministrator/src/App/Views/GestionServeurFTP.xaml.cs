/*
 * Backs an editor for one FTP server entry: a WPF user control shell, plus a view model that
 * copies a ServeurFTP's values into its own fields when it is built and exposes them as bindable
 * properties. Each editable setter stores the value, sets IsModified and raises PropertyChanged
 * using a name held in a static field. Choosing a protocol cascades: certificate validation is
 * reset and, for anything but SFTP, authentication is forced to login/password, which refreshes
 * the derived IsSFTP and IsLoginPwd flags. Renaming has two steps: the UI edits
 * NomEnCoursRenommage, then the rename command validates that text against the sibling servers of
 * the owning FtpServersVM before copying it into Nom.
 */
using DevExpress.Xpf.Grid;
using VelmeRex.BI;
using MyCore.FW.Helper;
using GalroVik.FW.Classe;
using GalroVik.RUI.Classe;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyIdentity.BI;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.Commun.Inteface;
using MyKernel.RUI.VueModele;
using MyMessenger.BI;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.BI.MyEnum;
using MyMessenger.BI.BI.Service;
using MyTranslation.FW;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace App.Views
{
    /// <summary>
    /// Interaction logic for GestionServeurFTP.xaml
    /// </summary>
    internal sealed partial class FtpServerView : System.Windows.Controls.UserControl
    {
        public FtpServerView()
        {
            // Loads the XAML-defined layout; bindings in the markup resolve against whatever
            // DataContext the control receives.
            InitializeComponent();
        }
    }

    /// <summary>
    /// Edit state for one server, owned by an FtpServersVM whose Serveurs list is used to check
    /// that names are unique.
    /// </summary>
    internal sealed class FtpServerViewModel : SelectedBaseVM<ServeurFTP>, INom
    {
        #region Construction
        /// <summary>
        /// ab_IsNew seeds IsModified, so a freshly created server starts out dirty while a loaded
        /// one starts clean.
        /// </summary>
        internal FtpServerViewModel(FtpServersVM cea_Source, ServeurFTP ca_ServeurFTP, Boolean ab_IsNew, ISelecteur ai_Selecteur)
            : base(ca_ServeurFTP, ai_Selecteur)
        {
            ca_Source = cea_Source;
            mb_IsNew = ab_IsNew;
            // Going through the property raises IsModified's change notification during
            // construction.
            IsModified = ab_IsNew;

            ModesTransfert = new ObservableCollection<NommableValeurTraduisibleVM<EnumModeTransfert>>
                (EnumModeTransfertHelper.EnumModesTransfert.Select(q => new NommableValeurTraduisibleVM<EnumModeTransfert>(q)));

            Protocoles = new ObservableCollection<NommableValeurTraduisibleVM<EnumProtocolFTP>>
                (EnumProtocoleFTPtHelper.EnumProtocolesFTP.Select(q => new NommableValeurTraduisibleVM<EnumProtocolFTP>(q)));

            TypesAuthentification = new ObservableCollection<NommableValeurTraduisibleVM<EnumAuthentificationFTP>>
                 (EnumAuthentificationFTPHelper.EnumAutentificationsFTP.Select(q => new NommableValeurTraduisibleVM<EnumAuthentificationFTP>(q)));

            //Wrapping
            ms_Nom = ca_ServeurFTP.Nom;
            // The rename buffer starts equal to Nom, so AppliquerRenommage sees nothing to apply
            // until the user edits it.
            ms_NomEnCoursRenommage = ms_Nom;
            ms_Hote = ca_ServeurFTP.Hote;
            mi_Port = ca_ServeurFTP.Port;
            ms_Login = ca_ServeurFTP.Login;
            ms_MotDePasseCrypyed = ca_ServeurFTP.MotDePasseCrypyed;
            // First throws InvalidOperationException if the model's protocol is not among the
            // values the helper lists; the same holds for the transfer mode and authentication
            // lookups below.
            mv_Protocole = Protocoles.First(q => q.Valeur == ca_ServeurFTP.Protocole);




            mv_Transfert = ModesTransfert.First(q => q.Valeur == ca_ServeurFTP.ModeTransfert);

            mv_TypeAuthentification = TypesAuthentification.First(q => q.Valeur == ca_ServeurFTP.TypeAuthentification);
            ms_FichierCle = ca_ServeurFTP.FichierCle;
            // Fields are assigned directly rather than through setters, so loading neither sets
            // IsModified nor triggers the protocol cascade that would overwrite the stored
            // ValidationCertificat.
            me_ValidationCertificat = ca_ServeurFTP.ValidationCertificat;
            ms_Description = ca_ServeurFTP.Description;
        }
        #endregion

        #region Méthodes publiques
        /// <summary>
        /// Returns the flag given at construction; nothing in this class changes it afterwards.
        /// </summary>
        internal Boolean GetCreationFlag()
        {
            return mb_IsNew;
        }
        #endregion

        #region Propriétés publiques
        public String Nom
        {
            get
            {
                return ms_Nom;
            }

            set
            {
                // No equality check here, so assigning the current name still marks the entry
                // modified.
                ms_Nom = value;
                IsModified = true;
                OnPropertyChanged(ms_NomProperty);

            }
        }

        public String Hote
        {
            get
            {
                return ms_Hote;
            }

            set
            {
                ms_Hote = value;
                IsModified = true;
                // Editing the host recomputes certificate validation from the current protocol
                // (FTPS gives Refused, anything else Accepted), discarding any value the user had
                // chosen; Protocole must already be set.
                ValidationCertificat = Protocole.Valeur == EnumProtocolFTP.FTPS ? EnumValidationCertificat.Refused : EnumValidationCertificat.Accepted;
                OnPropertyChanged(ms_HoteProperty);

            }
        }

        public Int32 Port
        {
            get
            {
                return mi_Port;
            }

            set
            {
                mi_Port = value;
                IsModified = true;
                // Same reset as for Hote: changing the port also resets ValidationCertificat from
                // the protocol.
                ValidationCertificat = Protocole.Valeur == EnumProtocolFTP.FTPS ? EnumValidationCertificat.Refused : EnumValidationCertificat.Accepted;
                OnPropertyChanged(ms_PortProperty);
            }
        }

        public String Login
        {
            get
            {
                return ms_Login;
            }

            set
            {
                ms_Login = value;
                IsModified = true;
                OnPropertyChanged(ms_LoginProperty);
            }
        }

        public String MotDePasseCrypyed
        {
            get
            {
                return ms_MotDePasseCrypyed;
            }

            set
            {
                // Unlike the other setters, assigning the same password again leaves IsModified
                // untouched.
                if (ms_MotDePasseCrypyed == value)
                    return;
                ms_MotDePasseCrypyed = value;
                IsModified = true;
                OnPropertyChanged(ms_MotDePasseCrypyedProperty);
            }
        }

        /// <summary>
        /// Built once in the constructor; the selected ModeTransfert is an element of this list, so
        /// a combo box can match it by reference.
        /// </summary>
        public ObservableCollection<NommableValeurTraduisibleVM<EnumModeTransfert>> ModesTransfert { get; }

        public NommableValeurTraduisibleVM<EnumModeTransfert> ModeTransfert
        {
            get
            {
                return mv_Transfert;
            }

            set
            {
                mv_Transfert = value;
                IsModified = true;
                OnPropertyChanged(ms_ModeTransfertProperty);
            }
        }

        public ObservableCollection<NommableValeurTraduisibleVM<EnumProtocolFTP>> Protocoles { get; }

        public NommableValeurTraduisibleVM<EnumProtocolFTP> Protocole
        {
            get
            {
                return mv_Protocole;
            }

            set
            {
                mv_Protocole = value;
                IsModified = true;
                OnPropertyChanged(ms_ProtocoleProperty);
                // IsSFTP has no backing field, so its change must be raised here, where its input
                // changes.
                OnPropertyChanged(ms_IsSFTPProperty);


                // Each branch goes through the ValidationCertificat setter, which raises its own
                // notification and sets IsModified again.
                if (value.Valeur == EnumProtocolFTP.FTPS)
                    ValidationCertificat = EnumValidationCertificat.Refused;
                else
                    ValidationCertificat = EnumValidationCertificat.Accepted;

                // Example: switching from SFTP with key-file authentication to FTPS sets
                // ValidationCertificat to Refused and TypeAuthentification to LoginPassword, so
                // IsLoginPwd turns true; FichierCle keeps its value.
                if (value.Valeur != EnumProtocolFTP.SFTP)
                    TypeAuthentification = TypesAuthentification.First(q => q.Valeur == EnumAuthentificationFTP.LoginPassword);


            }
        }

        /// <summary>
        /// Derived from Protocole; the Protocole setter raises its change notification.
        /// </summary>
        public Boolean IsSFTP
        {
            get
            {
                return Protocole.Valeur == EnumProtocolFTP.SFTP;
            }
        }

        public String FichierCle
        {
            get
            {
                return ms_FichierCle;
            }

            set
            {
                ms_FichierCle = value;
                IsModified = true;
                OnPropertyChanged(ms_FichierCleProperty);
            }
        }

        public NommableValeurTraduisibleVM<EnumAuthentificationFTP> TypeAuthentification
        {
            get
            {
                return mv_TypeAuthentification;
            }

            set
            {
                mv_TypeAuthentification = value;
                IsModified = true;
                OnPropertyChanged(ms_TypeAuthentificationProperty);
                // IsLoginPwd is derived from this value and needs its own notification.
                OnPropertyChanged(ms_IsLoginPwdProperty);

            }
        }


        public ObservableCollection<NommableValeurTraduisibleVM<EnumAuthentificationFTP>> TypesAuthentification { get; }

        /// <summary>
        /// Derived from TypeAuthentification; the TypeAuthentification setter raises its change
        /// notification.
        /// </summary>
        public Boolean IsLoginPwd
        {
            get
            {
                return TypeAuthentification.Valeur == EnumAuthentificationFTP.LoginPassword;
            }
        }

        public EnumValidationCertificat ValidationCertificat
        {
            get
            {
                return me_ValidationCertificat;
            }

            set
            {
                me_ValidationCertificat = value;
                IsModified = true;
                OnPropertyChanged(ms_ValidationCertificatProperty);

            }
        }
        

        /// <summary>
        /// The constructor sets this from ab_IsNew and every editable setter except
        /// NomEnCoursRenommage and IsInEdition sets it to true; nothing in this class sets it back
        /// to false.
        /// </summary>
        public bool IsModified
        {
            get
            {
                return mb_IsModified;
            }

            set
            {
                mb_IsModified = value;
                OnPropertyChanged(ms_IsModifiedProperty);
            }
        }

        /// <summary>
        /// Pure UI state: setting it neither marks the entry modified nor affects any other
        /// property here.
        /// </summary>
        public bool IsInEdition
        {
            get
            {
                return mb_IsInEdition;
            }

            set
            {
                mb_IsInEdition = value;
                OnPropertyChanged(ms_IsInEditionProperty);
            }
        }

     

        /// <summary>
        /// Editing the buffer does not set IsModified; the entry counts as modified only once
        /// AppliquerRenommage copies the text into Nom.
        /// </summary>
        public String NomEnCoursRenommage
        {
            get
            {
                return ms_NomEnCoursRenommage;
            }

            set
            {
                ms_NomEnCoursRenommage = value;
                OnPropertyChanged(ms_NomEnCoursRenommageProperty);
            }
        }

        public String Description
        {
            get
            {
                return ms_Description;
            }

            set
            {
                ms_Description = value;
                IsModified = true;
                OnPropertyChanged(ms_DescriptionProperty);
            }
        }

        public System.Windows.Input.ICommand AppliquerRenommageCommand
        {
            get
            {
                // The command is created on first access and cached, so bindings always get the
                // same instance.
                return mc_AppliquerRenommageCommand ?? (mc_AppliquerRenommageCommand = new DelegateCommand(this.AppliquerRenommage));
            }
        }
        #endregion

        #region Méthodes
        /// <summary>
        /// Checks run in order (uniqueness, non-empty, valid file name) and the first failure shows
        /// a message, leaving Nom unchanged and the buffer as typed. Example: with a sibling named
        /// "Prod", typing "prod" reports the name must be unique.
        /// </summary>
        private void AppliquerRenommage()
        {
            if (NomEnCoursRenommage != Nom)
            {
                // The sibling list is Serveurs passed through Sauf with this instance, then tested
                // with Critere, so that the name this entry already has is not reported as a
                // duplicate of itself.
                if (EnumerableHelper.Sauf<FtpServerViewModel>(ca_Source.Serveurs, this).Any(Critere))
                {
                    Prompt.ShowInformation(Traduction.rs_NomServeurDoitEtreUnique);
                }
                else if (String.IsNullOrEmpty(NomEnCoursRenommage))
                {
                    Prompt.ShowInformation(Traduction.rs_ServeurDoitAvoirNom);
                }
                else
                {
                    // Delegates file-name rules to the shared checker; the returned object carries
                    // both the success flag and the error shown to the user.
                    MyException.FW.Classe.RetourAvecErreur lvc_Retour = MyKernel.RUI.Commun.Regle.NomFichierValide.VerifierNom(NomEnCoursRenommage, false, null);
                    if (!lvc_Retour.IsOperationReussie)
                    {
                        Prompt.ShowRetourAvecErreur(lvc_Retour, String.Empty);
                    }
                    else
                    {
                        // Goes through the Nom setter, so a successful rename sets IsModified and
                        // notifies bindings.
                        Nom = NomEnCoursRenommage;
                    }
                }
               
            }

            // Runs on every call, including when the name did not change or validation failed.
            ca_Source.GetServeursFTP().Refresh();
        }

        /// <summary>
        /// Ordinal, case-insensitive comparison: "FTP1" and "ftp1" count as the same name.
        /// </summary>
        private Boolean Critere(FtpServerViewModel q)
        {
            return String.Equals(q.Nom, NomEnCoursRenommage, System.StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region Attributs privés
        /// <summary>
        /// Owning list view model, used to reach sibling servers and to refresh the server list
        /// after a rename.
        /// </summary>
        private readonly FtpServersVM ca_Source;

        private readonly Boolean mb_IsNew;

        /// <summary>
        /// Property names are resolved once per type from lambda expressions and reused on every
        /// OnPropertyChanged call, so renaming a property keeps its notifications in step.
        /// </summary>
        private static readonly String ms_NomProperty = ReflexionHelper<FtpServerViewModel>.GetNomMembreAvecAjout(q => q.Nom);

        private String ms_Nom;

        private static readonly String ms_HoteProperty = ReflexionHelper<FtpServerViewModel>.GetNomMembreAvecAjout(q => q.Hote);

        private String ms_Hote;

        private static readonly String ms_PortProperty = ReflexionHelper<FtpServerViewModel>.GetNomMembreAvecAjout(q => q.Port);

        private Int32 mi_Port;

        private static readonly String ms_LoginProperty = ReflexionHelper<FtpServerViewModel>.GetNomMembreAvecAjout(q => q.Login);

        private String ms_Login;

        private static readonly String ms_MotDePasseCrypyedProperty = ReflexionHelper<FtpServerViewModel>.GetNomMembreAvecAjout(q => q.MotDePasseCrypyed);

        private String ms_MotDePasseCrypyed;

        private static readonly String ms_ModeTransfertProperty = ReflexionHelper<FtpServerViewModel>.GetNomMembreAvecAjout(q => q.ModeTransfert);

        private NommableValeurTraduisibleVM<EnumModeTransfert> mv_Transfert;

        private static readonly String ms_ProtocoleProperty = ReflexionHelper<FtpServerViewModel>.GetNomMembreAvecAjout(q => q.Protocole);

        private NommableValeurTraduisibleVM<EnumProtocolFTP> mv_Protocole;

        private static readonly String ms_IsSFTPProperty = ReflexionHelper<FtpServerViewModel>.GetNomMembreAvecAjout(q => q.IsSFTP);

        private static readonly String ms_TypeAuthentificationProperty = ReflexionHelper<FtpServerViewModel>.GetNomMembreAvecAjout(q => q.TypeAuthentification);

        private NommableValeurTraduisibleVM<EnumAuthentificationFTP> mv_TypeAuthentification;

        private static readonly String ms_FichierCleProperty = ReflexionHelper<FtpServerViewModel>.GetNomMembreAvecAjout(q => q.FichierCle);

        private String ms_FichierCle;

        private static readonly String ms_IsLoginPwdProperty = ReflexionHelper<FtpServerViewModel>.GetNomMembreAvecAjout(q => q.IsLoginPwd);

        private static readonly String ms_ValidationCertificatProperty = ReflexionHelper<FtpServerViewModel>.GetNomMembreAvecAjout(q => q.ValidationCertificat);

        private EnumValidationCertificat me_ValidationCertificat;

        private static readonly String ms_IsModifiedProperty = ReflexionHelper<FtpServerViewModel>.GetNomMembreAvecAjout(q => q.IsModified);

        private bool mb_IsModified;

        private static readonly String ms_IsInEditionProperty = ReflexionHelper<FtpServerViewModel>.GetNomMembreAvecAjout(q => q.IsInEdition);

        private bool mb_IsInEdition;

        private static readonly String ms_NomEnCoursRenommageProperty = ReflexionHelper<FtpServerViewModel>.GetNomMembreAvecAjout(q => q.NomEnCoursRenommage);

        private String ms_NomEnCoursRenommage;

        private static readonly String ms_DescriptionProperty = ReflexionHelper<FtpServerViewModel>.GetNomMembreAvecAjout(q => q.Description);

        private String ms_Description;

        private System.Windows.Input.ICommand mc_AppliquerRenommageCommand;
        #endregion
    }
}
