using System.Collections.Generic;
using System.Linq;
using MyAdministrator.BI.Constante;
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

namespace MyAdministrator.RUI.VueModele
{
    /// <summary>
    /// Les membres d'un groupe remplacés par les utilisateurs choisis (les administrateurs qu'il a restent) ;
    /// un utilisateur importé de l'annuaire entre aussi dans le projet.
    /// </summary>
    internal sealed class UndoRedoGroupMembership : UndoRedoBase
    {
        private readonly ProprietesUtilisateursVM _ProprietesUtilisateurs;
        private readonly UtilisateurGroupe _Groupe;
        private readonly List<Utilisateur> _Avant;
        private readonly List<Utilisateur> _Apres;
        private readonly List<Utilisateur> _Importes;

        public UndoRedoGroupMembership(ProprietesUtilisateursVM proprietesUtilisateurs, UtilisateurGroupe groupe, List<Utilisateur> utilisateurs)
        {
            _ProprietesUtilisateurs = proprietesUtilisateurs;
            _Groupe = groupe;
            _Avant = groupe.Utilisateurs.ToList();
            _Apres = _Avant.Where(C.UtilisateurAdmin.IsEgaleA).Union(utilisateurs).ToList();
            _Importes = utilisateurs.Where(u => !Gestion.Utilisateurs.Contains(u)).ToList();
        }

        private MyKernel.BI.BI.Classe.GestionUtilisateurs Gestion => _ProprietesUtilisateurs.ProjetAdministratorDC.ObjetBinded.GestionUtilisateurs;

        protected override void InternalDo()
        {
            foreach (var utilisateur in _Importes)
            {
                Gestion.AjouterUtilisateurAGestionEtGroupeBase(utilisateur);
                _ProprietesUtilisateurs.MittAufEreignisUtilisateurErzielt(new UtilisateurVM(utilisateur));
            }
            Appliquer(_Apres);
        }

        protected override void InternalUnDo()
        {
            Appliquer(_Avant);
            foreach (var utilisateur in _Importes)
            {
                Gestion.RetirerUtilisateurDeGestionEtGroupeBase(utilisateur);
                _ProprietesUtilisateurs.MittAufEreignisUtilisateurGeloescht(_ProprietesUtilisateurs.ProjetAdministratorDC.UtilisateurVMs.First(vm => vm.ObjetBinded == utilisateur));
            }
        }

        private void Appliquer(List<Utilisateur> membres)
        {
            _Groupe.Utilisateurs.Clear();
            _Groupe.Utilisateurs.AddRange(membres);
            var projet = _ProprietesUtilisateurs.ProjetAdministratorDC;
            projet.RaiseCollectionChanged();
            projet.PropageChildrenEvents(projet.UtilisateurVMs.Cast<IUtilisateurBaseVM>().Append(_Groupe.VMUtilisateurBase as IUtilisateurBaseVM).Where(vm => vm != null));
        }

        protected override bool InternalIsUtile() => !_Avant.SequenceEqual(_Apres);

        public override string GetLibelle() => string.Format(MyTranslation.FW.Traduction.rs_ModificationUtilisateursGroupeX, _Groupe.Nom);
    }

    internal static class AdministrateurHelper
    {
        /// <summary>
        /// Vrai quand l'élément affiché est cet administrateur
        /// </summary>
        internal static bool IsEgaleA(this Administrateur administrateur, IUtilisateurBaseVM utilisateurVM) => administrateur.IsEgaleA(utilisateurVM.UtilisateurDeBase);
    }
}
