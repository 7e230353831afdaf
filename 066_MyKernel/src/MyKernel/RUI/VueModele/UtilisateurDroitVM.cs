using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyIdentityProvider.Service.Abstraction.Modele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Helper;
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// VM de la liste des <see cref="Utilisateur"/> ayant accès à un partage.
    /// </summary>
    public sealed class UtilisateurDroitVM : UtilisateurBaseVM<UtilisateurBase>
    {
        /// <summary>
        /// Le détail du partage
        /// </summary>
        private readonly PartageItemDC partage;
        /// <summary>
        /// Le niveau d'héritage de l'<see cref="UtilisateurBase"/>
        /// </summary>
        public readonly Heritage Heritage;

        /// <summary>
        /// Liste des droits disponibles par l'administrateur
        /// </summary>
        private readonly ObservableCollection<NommableValeurTraduisibleVM<EnumDroit>> _listeDroits;
        /// <summary>
        /// La droit sélectionnée par l'administrateur
        /// </summary>
        private NommableValeurTraduisibleVM<EnumDroit> _selectedDroit;
        /// <summary>
        /// Le nom en cache de la propriété <see cref="SelectedDroit"/>
        /// </summary>
        private static readonly string _SelectedDroitName = MyCore.FW.Helper.ReflexionHelper<UtilisateurDroitVM>.GetNomMembreAvecAjout<NommableValeurTraduisibleVM<EnumDroit>>(e => e.SelectedDroit);
        /// <summary>
        /// La commande de suppression en cache
        /// </summary>
        private ICommand _supprimerUtilisateurCommand;

        internal UtilisateurDroitVM(PartageItemDC partage, UtilisateurBase utilisateur, EnumDroit droit, bool isAdUtilisable, Heritage heritage) : base(utilisateur)
        {
            // The available rights depend on whether Active Directory is usable, so the initial
            // right must be one of them, otherwise First throws.
            _listeDroits = new ObservableCollection<NommableValeurTraduisibleVM<EnumDroit>>(EnumDroitHelper.GetDroitsUtilisateurs(isAdUtilisable).Select(e => new NommableValeurTraduisibleVM<EnumDroit>(e)));
            this.partage = partage;
            Heritage = heritage;
            _selectedDroit = _listeDroits.First(e => e.Valeur == droit);
        }

        /// <summary>
        /// Liste des droits disponibles par l'administrateur
        /// </summary>
        public ObservableCollection<NommableValeurTraduisibleVM<EnumDroit>> ListeDroits => _listeDroits;
        /// <summary>
        /// La droit sélectionnée par l'administrateur
        /// </summary>
        public NommableValeurTraduisibleVM<EnumDroit> SelectedDroit
        {
            get => _selectedDroit;
            set
            {
                // The new right is stored and notified without checking that it belongs to
                // ListeDroits.
                _selectedDroit = value;
                OnPropertyChanged(_SelectedDroitName);
            }
        }
        /// <summary>
        /// Le status de l'<see cref="UtilisateurBase"/>
        /// </summary>
        /// <returns>Le status de l'item VM associée à cette vue</returns>
        public string Status => ObjetBinded is Utilisateur ? Traduction.rs_Utilisateur : Traduction.rs_Groupe;

        /// <summary>
        /// Indique si l'<see cref="UtilisateurBase"/> peut être supprimé
        /// </summary>
        public bool IsModifiable => Heritage.IsItemModifiable;


        #region Commandes

        /// <summary>
        /// La commande pour supprimer un 'ObjetBinded' de la liste
        /// </summary>
        public ICommand SupprimerUtilisateurCommand => _supprimerUtilisateurCommand ??= new DelegateCommand(delegate
        {
            // The question differs for a group and a user, and the display name is inserted into
            // it.
            GalroVik.FW.MyEnum.EnumDialogResult res = GalroVik.FW.Classe.Prompt.ShowQuestion(ObjetBinded is UtilisateurGroupe ? string.Format(Traduction.rs_EtesVousSurVouloirSupprimerGroupeX, Nom) : string.Format(Traduction.rs_EtesVousSurVouloirSupprimerUtilisateurX, Nom), null);

            // Only an explicit Yes removes the entry; any other answer leaves the share unchanged.
            if (res == GalroVik.FW.MyEnum.EnumDialogResult.Yes)
            {
                // Removing this view model from the share's list is the whole deletion; the list
                // owner handles any follow-up.
                partage.ListeUtilisateursUtilised.Remove(this);
            }
        }, CanSupprimerUtilisateur);
        /// <summary>
        /// Indique si la commande <see cref="SupprimerUtilisateurCommand"/> est visible
        /// </summary>
        private bool CanSupprimerUtilisateur() => IsModifiable;
        #endregion
    }
}
