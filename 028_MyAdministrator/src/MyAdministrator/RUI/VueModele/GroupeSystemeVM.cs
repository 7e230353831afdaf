/*
 * Backs one system group row in the licence screen. Nom and three licence flags (Manager, Viewer
 * and Center) read and write the wrapped GroupeSysteme. Setting a flag builds a CategorieSysteme
 * from the licence type selected in SerialisationDC and asks the user to confirm.
 * ActiverDesactiverLicenceAsync then registers the group on the server if the account lacks it,
 * records the assignment through UpdateGroupeSystemeAffectedAD, refreshes or collects the group's
 * users and saves SerialisationDC to disk. The account's Groupes, the group's Categories and
 * SerialisationDC.Utilisateurs are shared state changed along the way, and the outcome is shown as
 * a toaster, an information dialog or an error dialog.
 */
using MyAdministrator.BI.MyEnum;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using MyIdentity.BI.Classe;
using MyIdentity.BI.MyEnum;
using MyKernel.RUI.VueModele;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MyAdministrator.RUI.VueModele
{
    public sealed class GroupeSystemeVM : VueModeleBase<GroupeSysteme>, ILicenceRoles
    {
        /// <summary>
        /// The server client, server configuration, account and shared SerialisationDC come from
        /// the constructor and are used by every licence change. The account's Groupes list decides
        /// whether the group must first be created on the server.
        /// </summary>
        private readonly MyAdministrator.BI.Classe.ServiceSerialisationClient _serialisationClient;
        private readonly MyKernel.BI.BI.Classe.ConfigurationServeur _configurationServeur;
        private readonly MyAdministrator.BI.Classe.CompteSysteme _compte;
        private readonly SerialisationDC _serialisationDC;

        /// <summary>
        /// Property name strings are computed once per type through ReflexionHelper and reused for
        /// each change notification.
        /// </summary>
        internal static readonly string NomPropertyName = ReflexionHelper<GroupeSystemeVM>.GetNomMembreAvecAjout(obj => obj.Nom);
        public string Nom { get => ObjetBinded.Nom; internal set { ObjetBinded.Nom = value; OnPropertyChanged(NomPropertyName); } }

        internal GroupeSystemeVM(GroupeSysteme groupe, MyAdministrator.BI.Classe.ServiceSerialisationClient client, MyKernel.BI.BI.Classe.ConfigurationServeur serveur, MyAdministrator.BI.Classe.CompteSysteme compte, SerialisationDC serialisationDC) : base(groupe)
        {
            _serialisationClient = client;
            _configurationServeur = serveur;
            _compte = compte;
            _serialisationDC = serialisationDC;
        }

        /// <summary>
        /// Returns null when SerialisationDC or its selected licence type item is absent. Otherwise
        /// it combines the item's IsRent, Inside and InsideEditorKey with the requested licence, so
        /// the same checkbox targets a different category when the selected item changes.
        /// </summary>
        private CategorieSysteme GetTypeLicenceAffected(EnumLicence licence) => _serialisationDC?.SelectedTypeLicenceItemGroupesAD == null ? null : new CategorieSysteme(_serialisationDC.SelectedTypeLicenceItemGroupesAD.Valeur.IsRent, licence, _serialisationDC.SelectedTypeLicenceItemGroupesAD.Valeur.Inside, _serialisationDC.SelectedTypeLicenceItemGroupesAD.Valeur.InsideEditorKey);


        private static readonly string NomMembreIsLicenceManager = ReflexionHelper<GroupeSystemeVM>.GetNomMembreAvecAjout(obj => obj.IsLicenceManager);
        /// <summary>
        /// The setter stores no value directly. It starts ActiverDesactiverLicence, which is async
        /// void and returns at its first incomplete await, then raises this property and the
        /// dependent notifications. The binding therefore re-reads the getter from the group's
        /// categories, including after a cancelled confirmation.
        /// </summary>
        public bool IsLicenceManager { get => ObjetBinded.IsGroupeOf(GetTypeLicenceAffected(EnumLicence.Manager)); set { ActiverDesactiverLicence(value, GetTypeLicenceAffected(EnumLicence.Manager)); OnPropertyChanged(NomMembreIsLicenceManager); DestroyLicenceDependante(); } }

        private static readonly string NomMembreIsLicenceManagerEnabled = ReflexionHelper<GroupeSystemeVM>.GetNomMembreAvecAjout(obj => obj.IsLicenceManagerEnabled);
        /// <summary>
        /// Enabled and tooltip values are computed by LicenceRuleHelper from this whole view model;
        /// the call with true supplies the tooltip text.
        /// </summary>
        public bool IsLicenceManagerEnabled => LicenceRuleHelper.LicenceManager(this);

        private static readonly string NomMembreLicenceManagerTooltip = ReflexionHelper<GroupeSystemeVM>.GetNomMembreAvecAjout(obj => obj.LicenceManagerTooltip);
        public string LicenceManagerTooltip => LicenceRuleHelper.LicenceManager(this, true);

        private static readonly string NomMembreIsLicenceViewer = ReflexionHelper<GroupeSystemeVM>.GetNomMembreAvecAjout(obj => obj.IsLicenceViewer);
        public bool IsLicenceViewer { get => ObjetBinded.IsGroupeOf(GetTypeLicenceAffected(EnumLicence.Viewer)); set { ActiverDesactiverLicence(value, GetTypeLicenceAffected(EnumLicence.Viewer)); OnPropertyChanged(NomMembreIsLicenceViewer); DestroyLicenceDependante(); } }

        private static readonly string NomMembreIsLicenceViewerEnable = ReflexionHelper<GroupeSystemeVM>.GetNomMembreAvecAjout(obj => obj.IsLicenceViewerEnabled);
        public bool IsLicenceViewerEnabled => LicenceRuleHelper.LicenceViewer(this);

        private static readonly string NomMembreLicenceViewerTooltip = ReflexionHelper<GroupeSystemeVM>.GetNomMembreAvecAjout(obj => obj.LicenceViewerTooltip);
        public string LicenceViewerTooltip => LicenceRuleHelper.LicenceViewer(this, true);

        private static readonly string NomMembreIsLicenceCenter = ReflexionHelper<GroupeSystemeVM>.GetNomMembreAvecAjout(obj => obj.IsLicenceCenter);
        public bool IsLicenceCenter { get => ObjetBinded.IsGroupeOf(GetTypeLicenceAffected(EnumLicence.Center)); set { ActiverDesactiverLicence(value, GetTypeLicenceAffected(EnumLicence.Center)); OnPropertyChanged(NomMembreIsLicenceCenter); DestroyLicenceDependante(); } }

        private static readonly string NomMembreIsLicenceCenterEnable = ReflexionHelper<GroupeSystemeVM>.GetNomMembreAvecAjout(obj => obj.IsLicenceCenterEnabled);
        public bool IsLicenceCenterEnabled => LicenceRuleHelper.LicenceCenter(this);

        private static readonly string NomMembreLicenceCenterTooltip = ReflexionHelper<GroupeSystemeVM>.GetNomMembreAvecAjout(obj => obj.LicenceCenterTooltip);
        public string LicenceCenterTooltip => LicenceRuleHelper.LicenceCenter(this, true);

        /// <summary>
        /// Raises enabled and tooltip notifications for all three licences after any one changes,
        /// since each is derived from this view model as a whole.
        /// </summary>
        private void DestroyLicenceDependante()
        {
            OnPropertyChanged(NomMembreIsLicenceManagerEnabled);
            OnPropertyChanged(NomMembreLicenceManagerTooltip);

            OnPropertyChanged(NomMembreIsLicenceViewerEnable);
            OnPropertyChanged(NomMembreLicenceViewerTooltip);

            OnPropertyChanged(NomMembreIsLicenceCenterEnable);
            OnPropertyChanged(NomMembreLicenceCenterTooltip);
        }

        // Activation/Désactivation d'une licence et modification de l'utilisateur
        private async Task<RetourAvecErreur<int>> ActiverDesactiverLicenceAsync(bool isAffecte, CategorieSysteme typeLicence)
        {
            // Number of users in the group with a matching GroupeSid. It becomes Retour and
            // decides between a toaster and an information dialog in ActiverDesactiverLicence.
            int countUtilisateurs;
            if (isAffecte)
            {
                // modification du groupeAD si le groupe n'est pas lié au serveur. Le faire avant l'enregistrement du groupe car il faut l'Id du groupe
                if (!_compte.Groupes.Any((x) => MyIdentity.BI.Classe.GroupeSysteme.SidEquals(x, this.ObjetBinded)))
                {
                    // Creates the group on the server under the account. The returned Id is
                    // written to ObjetBinded before UpdateGroupeSystemeAffectedAD sends
                    // ObjetBinded.Id.
                    var retourIdGroupe = _serialisationClient.AjouterGroupe(ObjetBinded, _compte.Id);
                    if (!retourIdGroupe.IsOperationReussie)
                        return new RetourAvecErreur<int>(0, retourIdGroupe);

                    ObjetBinded.Id = retourIdGroupe.Retour;
                    _compte.Groupes.Add(ObjetBinded);
                }

                // A failure here returns 0 users with the server error and skips saving to disk.
                var retourEnregistrement = this.UpdateGroupeSystemeAffectedAD(true, typeLicence);
                if (!retourEnregistrement.IsOperationReussie)
                    return new RetourAvecErreur<int>(0, retourEnregistrement);

                // Libérer ou récupérer les licences des utilisateurs du groupe.
                var retoursUtilisateurs = await MyAdministrator.BI.Classe.ImportGroupeLicenceHelper.RecupererUtilisateurs<UtilisateurLicenceVM>(_serialisationDC, _configurationServeur, _compte, _serialisationClient, ObjetBinded);

                // Counted before user failures are checked, so a partial failure still reports how
                // many users were affected. For example, 5 matching users with 1 failed import
                // returns 5, failure and the joined messages, and the caller shows both the
                // toaster and the error.
                countUtilisateurs = ObjetBinded.Utilisateurs.Count((x) => ObjetBinded.Sid.Equals(x.GroupeSid));
                if (retoursUtilisateurs.Any((x) => !x.IsOperationReussie))
                    return new RetourAvecErreur<int>(
                        countUtilisateurs,
                        false,
                        string.Format(MyTranslation.FW.Traduction.rs_CertainsUtilisateursGroupeXPasPuEtreAjouted, Nom),
                        string.Join(Environment.NewLine, retoursUtilisateurs.Where((x) => !x.IsOperationReussie).Select((x) => x.Message)));
            }
            else
            {
                var listeUtilisateursModifiees = _serialisationDC.Utilisateurs.Where((x) => ObjetBinded.Sid.Equals(x.GroupeSid)).ToList(); // copier la liste car elle est susceptible de changer

                // Eviter mise a jour doublon des utilisateurs. Enregistrer les groupes apres pour eviter les flags UnConcurrent. Faire apres la collecte de utilisateursModifiees si le groupeAD n'est pas lié au serveur
                var retourModif = this.UpdateGroupeSystemeAffectedAD(false, typeLicence);
                if (!retourModif.IsOperationReussie)
                    return new RetourAvecErreur<int>(0, retourModif);

                if (!ObjetBinded.Categories.Any()) // si tous les types de licence sont désaffectés, supprimer le groupe utilisateur de la base de données
                {
                    var retourSuppression = _compte.RemoveGroupeAD(ObjetBinded.Sid, _serialisationClient);
                    if (!retourSuppression.IsOperationReussie)
                        return new RetourAvecErreur<int>(0, retourSuppression);

                    // Id 0 leaves the object without the deleted server Id.
                    ObjetBinded.Id = 0;
                }

                // Counted after the categories were updated, from ObjetBinded.Utilisateurs; the
                // caller's toaster reports this number as deactivated users.
                countUtilisateurs = ObjetBinded.Utilisateurs.Count((x) => ObjetBinded.Sid.Equals(x.GroupeSid));
                // Adds each user collected before the server update back into
                // SerialisationDC.Utilisateurs.
                listeUtilisateursModifiees.ForEach((x) => _serialisationDC.Utilisateurs.Add(x));
            }

            // Reached only when no step failed; every early return leaves the disk copy unchanged.
            _serialisationDC.SaveOnDisk();

            return new RetourAvecErreur<int>(countUtilisateurs, true, null);
        }

        /// <summary>
        /// Confirms with the user, runs the change and reports it. Because it is async void, its
        /// result reaches the user only through dialogs and never goes back to the setter.
        /// </summary>
        private async void ActiverDesactiverLicence(bool isAffecte, CategorieSysteme typeLicence)
        {
            // Faire des verifications
            var typeLicenceLibelle = EnumDroitsLicenceHelper.GetFormattedLibelle(typeLicence.Type);

            // Any answer other than Oui returns before any server call, leaving the categories
            // unchanged.
            if (isAffecte)
            {
                if (Prompt.ShowMessage(string.Format(MyTranslation.FW.Traduction.rs_ActiverLicenceXSurGroupeY, typeLicenceLibelle, this.Nom), EnumCustomDialogIcons.Question, EnumBoutonsDialog.OuiNon, MyTranslation.FW.Traduction.rs_ActiverSynchronisationGroupe, null, false, false, null, MyTranslation.FW.Traduction.rs_Activer) != EnumDialogResult.Oui) return;
            }
            else
            {
                if (Prompt.ShowMessage(string.Format(MyTranslation.FW.Traduction.rs_DesactiverLicenceXSurGroupeY, typeLicenceLibelle, this.Nom), EnumCustomDialogIcons.Warning, EnumBoutonsDialog.OuiNon, MyTranslation.FW.Traduction.rs_DesactiverSynchronisation, null, false, false, null, MyTranslation.FW.Traduction.rs_Desactiver) != EnumDialogResult.Oui) return;
            }

            var retour = await ActiverDesactiverLicenceAsync(isAffecte, typeLicence);
            // For example, activating for a group with 3 matching users gives Retour 3 and a
            // pending-activation toaster, while 0 users with success gives an information dialog
            // instead.
            if (retour.Retour > 0)
            {
                if (isAffecte)
                    _serialisationDC.MainVM.Toasters.AddToaster(string.Format(MyTranslation.FW.Traduction.rs_XUtilisateursYSontEnAttenteActivation, retour.Retour, typeLicenceLibelle), MyTranslation.FW.Traduction.rs_AttribuerLicencesNouveauxUtilisateursPublierModificationsServeur);
                else
                    _serialisationDC.MainVM.Toasters.AddToaster(string.Format(MyTranslation.FW.Traduction.rs_XUtilisateursYOntEteDesactived, retour.Retour, typeLicenceLibelle), MyTranslation.FW.Traduction.rs_AfinLibererLicencesPourNouveauxUtilisateursPublierModifications);
            }
            else if (retour.IsOperationReussie) 
            {
                Prompt.ShowInformation(string.Format(MyTranslation.FW.Traduction.rs_LeGroupeXNeContientAucunUtilisateurAffecteParChangement, this.ObjetBinded.Nom));
            }

            // Checked independently of the count, so a partial failure with users counted shows
            // both a toaster and the error.
            if (!retour.IsOperationReussie) 
                Prompt.ShowRetourAvecErreur(retour, string.Empty);
        }

        // Enregistrer l'affectation du type de licence au groupe sur le serveur, puis mettre à jour les catégories locales
        private RetourAvecErreur UpdateGroupeSystemeAffectedAD(bool isAffecte, CategorieSysteme typeLicence)
        {
            // The server is updated first, and local Categories change only if it succeeds, which
            // keeps them in step with the server.
            var retourModification = _serialisationClient.ModifierLicenceGroupe(_compte.Id, ObjetBinded.Id, typeLicence.Type, typeLicence.IsRent, isAffecte, typeLicence.Inside, typeLicence.InsideEditorKey);
            if (!retourModification.IsOperationReussie)
                return retourModification;

            if (isAffecte)
            {
                // Adds the category without checking for an existing equal one.
                ObjetBinded.Categories.Add(new CategorieGroupeSysteme() { Categorie = typeLicence });
            }
            else
            {
                // Removes only the first category equal to typeLicence. If none matches, nothing
                // is removed and success is still returned.
                var categorieGroupe = ObjetBinded.Categories.FirstOrDefault((x) => typeLicence.Equals(x.Categorie));
                if (categorieGroupe != null)
                    ObjetBinded.Categories.Remove(categorieGroupe);
            }

            return RetourAvecErreur.OperationReussie;
        }
    }
}
