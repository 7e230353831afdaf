/*
 * Edits one Drive inside its owner's list, tracking a pending rename and whether anything changed.
 * The constructor copies name, encrypted key, service resource and description from the Drive into
 * fields; the setters shown update these fields, not the Drive. A rename is typed into
 * NomEnCoursRenommage and only becomes Nom through AppliquerRenommage, which checks uniqueness
 * against the owner's other drives, non-emptiness and file-name validity, then refreshes the
 * owner's collection view.
 */
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Constante;
using GalroVik.FW.Helper;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.Commun.Regle;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace App.Views
{
    internal sealed partial class DriveRenameVM : MyKernel.RUI.VueModele.SelectedBaseVM<Drive>, INom
    {
        private bool _isModified;

        internal DriveRenameVM(DriveOwnerVM parent, Drive drive, bool isNew, ISelecteur selecteur) : base(drive, selecteur)
        {
            this.parent = parent;
            this.isNew = isNew;

            // A new drive starts marked as modified, so it counts as a change before any edit.
            IsModified = isNew;

            nom = drive.Nom;
            // The pending name starts equal to the current name, so applying without editing
            // changes nothing.
            nomEnCoursRenommage = nom;
            cleOneDriveProCrypted = drive.CleOneDriveProCrypted;
            serviceResource = drive.ServiceResource;
            description = drive.Description;
        }

        #region Propriétés
        /// <summary>
        /// Returns the construction-time flag, not the current IsModified value.
        /// </summary>
        internal bool IsInitiallyModified()
        {
            return isNew;
        }

        public bool IsModified
        {
            get => _isModified;
            set
            {
                _isModified = value;
                OnPropertyChanged(MonIsModifiedPourNotifyChanged);
            }
        }

        public string Nom
        {
            get => nom;
            set
            {
                // Assigning the same value returns early, so a binding that pushes back identical
                // text does not mark the drive modified.
                if (value == nom)
                    return;

                nom = value;

                // Souvent déclenche appeler "Appliquer"
                IsModified = true;

                OnPropertyChanged(MonNomPourNotifyChanged);
            }
        }

        public bool IsInEdition
        {
            get => isInEdition;
            set
            {
                isInEdition = value;
                OnPropertyChanged(MonIsInEditionPourNotifyChanged);
            }
        }

        /// <summary>
        /// No equality guard and no IsModified here: typing a pending name is not yet a change.
        /// </summary>
        public string NomEnCoursRenommage
        {
            get => nomEnCoursRenommage;
            set
            {
                nomEnCoursRenommage = value;
                OnPropertyChanged(MonNomEnCoursRenommagePourNotifyChanged);
            }
        }

        public string CleOneDriveProCrypted
        {
            get => cleOneDriveProCrypted;
            set
            {
                if (value == cleOneDriveProCrypted)
                    return;

                cleOneDriveProCrypted = value;

                // Souvent déclenche appeler "Appliquer"
                IsModified = true;

                OnPropertyChanged(MaCleOneDriveProCryptedPourNotifyChanged);
            }
        }

        public string ServiceResource
        {
            get => serviceResource;
            set
            {
                if (value == serviceResource)
                    return;

                serviceResource = value;

                // Souvent déclenche appeler "Appliquer"
                IsModified = true;

                OnPropertyChanged(MonServiceResourcePourNotifyChanged);
            }
        }

        public string Description
        {
            get => description;
            set
            {
                if (value == description)
                    return;

                description = value;

                // Souvent déclenche appeler "Appliquer"
                IsModified = true;

                OnPropertyChanged(MaDescriptionPourNotifyChanged);
            }
        }

        public ICommand AppliquerRenommageCommand => _appliquerRenommageCommand ?? (_appliquerRenommageCommand = new DelegateCommand(AppliquerRenommage));

        private void AppliquerRenommage()
        {
            // When the pending name equals the current one, all checks are skipped but the view is
            // still refreshed.
            if (nomEnCoursRenommage != nom)
            {
                // Compares against the committed Nom of every other drive, ignoring case, so a
                // pending "Work" collides with an existing "work".
                if (parent.OneDrives.Sauf(this).Any(IsNomAlreadyExist))
                {
                    Prompt.ShowInformation(MyTranslation.FW.Traduction.rs_NomOneDriveDoitEtreUnique);
                }
                else
                {
                    // Emptiness is tested only after uniqueness, so an empty pending name is
                    // reported as a duplicate if another drive's Nom is empty.
                    if (string.IsNullOrEmpty(nomEnCoursRenommage))
                    {
                        Prompt.ShowInformation(MyTranslation.FW.Traduction.rs_ServeurDoitAvoirNom);
                    }
                    else
                    {
                        // The second argument is passed as false and the third as null.
                        RetourAvecErreur retour = (RetourAvecErreur)NomFichierValide.VerifierNom(nomEnCoursRenommage, false, null);

                        if (retour.IsOperationReussie == false)
                            Prompt.ShowRetourAvecErreur(retour);
                        else
                            Nom = nomEnCoursRenommage;
                    }
                }
            }

            // Runs on every path, including after a rejected name, so sorting and filtering
            // reflect the latest values.
            parent.GetCollectionView().Refresh();
        }

        public ICommand AideCommand => _aideCommand ?? (_aideCommand = new DelegateCommand(Aide));

        private void Aide()
        {
            // Opens the help page with the system's default handler.
            ProcessHelper.Start("https://syteren.com/geodocument/connexion-onedrive", string.Empty, utiliserShellExecute: true);
        }

        #endregion

        #region Méthodes privées

        private bool IsNomAlreadyExist(DriveRenameVM od)
        {
            // Case-insensitive ordinal comparison of another drive's name with this drive's
            // pending name.
            return String.Equals(od.Nom, this.nomEnCoursRenommage, StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        #region Variables privées

        private readonly DriveOwnerVM parent;

        private readonly bool isNew;

        private readonly static string MonIsModifiedPourNotifyChanged = ReflexionHelper<DriveRenameVM>.GetNomMembreAvecAjout(t => t.IsModified);

        #region Pour Binding
        private string nom;

        private bool isInEdition;

        private string nomEnCoursRenommage;

        private string cleOneDriveProCrypted;

        private string serviceResource;

        private string description;

        private readonly static string MonNomPourNotifyChanged = ReflexionHelper<DriveRenameVM>.GetNomMembreAvecAjout(t => t.Nom);

        private readonly static string MonIsInEditionPourNotifyChanged = ReflexionHelper<DriveRenameVM>.GetNomMembreAvecAjout(t => t.IsInEdition);

        private readonly static string MonNomEnCoursRenommagePourNotifyChanged = ReflexionHelper<DriveRenameVM>.GetNomMembreAvecAjout(t => t.NomEnCoursRenommage);

        private readonly static string MaCleOneDriveProCryptedPourNotifyChanged = ReflexionHelper<DriveRenameVM>.GetNomMembreAvecAjout(t => t.CleOneDriveProCrypted);

        private readonly static string MonServiceResourcePourNotifyChanged = ReflexionHelper<DriveRenameVM>.GetNomMembreAvecAjout(t => t.ServiceResource);

        private readonly static string MaDescriptionPourNotifyChanged = ReflexionHelper<DriveRenameVM>.GetNomMembreAvecAjout(t => t.Description);

        #endregion

        #region Commande
        private ICommand _appliquerRenommageCommand;
        private ICommand _aideCommand;
        #endregion

        #endregion
    }
}
