/*
 * Works out the access level a user has on an item from a public access level and a keyed
 * collection of entries for users or groups. GetDroitUtilisateur and GetItemProjetDroitUtilisateur
 * give first place to an entry for the user's own identifier. Otherwise they start from admin or
 * public access and raise the result with any higher group entry, including directory groups that
 * are resolved through the project's persistence and kept in a static cache. Loading does not
 * reset the collection: ChargerHeriter first raises the inheritance level of the entries already
 * there, then ChargerUser merges the loaded ones and keeps the lower level for each key. Saving
 * writes the public access and the entries, which are filtered by inheritance level during a data
 * export.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyException.FW.Classe;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Une classe de gestion des droits pour les nodes, les fichiers, les actions 
    /// </summary>
    [ClasseAutomatized(Cle = "Authorization", HasPostCharger = true, HasPostEnregistrer = true, HasPreCharger = true, InitialiserAuCharger = false)]
    public sealed class Droit : IEnregistrerHeritage, ICopyable, IEnregistrable
    {
        #region Variables

        private EnumDroit accesPublic;
        private MyKeyedCollection<string, ItemDroitUtilisateurBase> droitUtilisateursBase;
        /// <summary>
        /// Level that Predicate uses to filter entries during a data export; it stays -1 until
        /// SetNiveauAEnregistrer is called.
        /// </summary>
        private int niveauHeritageAEnregistrer = -1;
        /// <summary>
        /// Shared by every Droit instance and keyed by group SID and user. It maps to the group's
        /// member SIDs, or to null when the lookup failed, so a failed lookup is not tried again.
        /// Nothing in this class removes entries.
        /// </summary>
        private static Dictionary<Tuple<string, Utilisateur>, List<string>> sidUsersCache = new Dictionary<Tuple<string, Utilisateur>, List<string>>();

        #endregion

        #region Constructeur

        public Droit()
        {
            Initialiser();
        }

        #endregion

        #region Proprietes

        [ProprieteAutomatized(Cle = "PublicAccess", TypeDeCopie = EnumCasDeCopie.TypeDeBase, ValeurParDefaut = EnumDroit.Aucun)]
        public EnumDroit AccesPublic
        {
            get => accesPublic;
            set => accesPublic = value;
        }

        /// <summary>
        /// Left out of the automated load and save; ChargerUser and EnregistrerUser handle it under
        /// the key DroitUtilisateursBase.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = "$new MyKeyedCollection<string, ItemDroitUtilisateurBase>()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet, ConditionCharger = "false", ConditionEnregistrer = "false")]
        public MyKeyedCollection<string, ItemDroitUtilisateurBase> DroitUtilisateursBase
        {
            get => droitUtilisateursBase;
            set => droitUtilisateursBase = value;
        }

        public int NiveauHeritageAEnregistrer
        {
            get => niveauHeritageAEnregistrer;
            set => niveauHeritageAEnregistrer = value;
        }
        #endregion

        #region Methodes

        public void SetNiveauAEnregistrer(int niveau)
        {
            NiveauHeritageAEnregistrer = niveau;
        }

        /// <summary>
        /// True when there is no public access and no entry, meaning there is nothing to save.
        /// </summary>
        public bool IsEnregistrerVide()
        {
            return AccesPublic == EnumDroit.Aucun && DroitUtilisateursBase.Count == 0;
        }

        /// <summary>
        /// An entry for the user's own identifier returns its level at once, even when that level
        /// is below admin or public access. Otherwise an admin gets Proprietaire and other users
        /// get Lecture or Modification from the public access; any other public value leaves Aucun.
        /// </summary>
        public EnumDroit GetDroitUtilisateur(GestionUtilisateurs gestionUtilisateur, Utilisateur utilisateurLogged)
        {
            var listIdentifiant = DroitUtilisateursBase.Select(x => x.SidOuIdUtilisateurBase).ToList();
            if (listIdentifiant.Contains(utilisateurLogged.Identifiant))
            {
                return GetDroitParIdentifiant(utilisateurLogged.Identifiant);
            }

            var res = EnumDroit.Aucun;

            if (gestionUtilisateur.IsUtilisateurAdmin(utilisateurLogged))
            {
                res = EnumDroit.Proprietaire;
            }
            else if (AccesPublic == EnumDroit.Lecture)
            {
                res = EnumDroit.Lecture;
            }
            else if (AccesPublic == EnumDroit.Modification)
            {
                res = EnumDroit.Modification;
            }

            var listUtilisateurGroupeLogge = gestionUtilisateur.GetGroupesDeUtilisateur(utilisateurLogged);
            foreach (var utilisateurGroupe in listUtilisateurGroupeLogge)
            {
                if (listIdentifiant.Contains(utilisateurGroupe.Identifiant))
                {
                    var droit = GetDroitParIdentifiant(utilisateurGroupe.Identifiant);
                    // Each group of the user that has an entry can only raise the result. For
                    // example, public Lecture and a group entry of Modification give Modification
                    // when IsLessThan ranks Lecture below Modification.
                    if (EnumDroitHelper.IsLessThan(res, droit)) res = droit;
                }
            }


            return res;
        }

        /// <summary>
        /// Returns Aucun when no user is logged in, and a direct entry for the user wins as in
        /// GetDroitUtilisateur; otherwise the result is the stronger of the local-group check and
        /// the directory-group check.
        /// </summary>
        public EnumDroit GetItemProjetDroitUtilisateur(SourceProjetClient sourceProjet, GestionUtilisateurs gestionUtilisateur)
        {
            var user = sourceProjet.UtilisateurLogged;
            if (user != null)
            {
                var listIdentifiant = DroitUtilisateursBase.Select(x => x.SidOuIdUtilisateurBase).ToList();
                if (listIdentifiant.Contains(user.Identifiant))
                {
                    return GetDroitParIdentifiant(user.Identifiant);
                }

                // On prend le + puissant des droits possibles
                var res = GetDroitUtilisateur(gestionUtilisateur, user);
                var droit2 = GetDroitUtilisateur(sourceProjet, user);
                if (EnumDroitHelper.IsLessThan(res, droit2)) res = droit2;

                return res;
            }


            return EnumDroit.Aucun;
        }
        /// <summary>
        /// Checks only directory users (IsAD) and only entries flagged as groups. Each group's
        /// member SIDs are fetched once per group and user through PersistanceProjet and kept in
        /// sidUsersCache; when the user's Sid is among them, that entry's level can raise the
        /// result.
        /// </summary>
        private EnumDroit GetDroitUtilisateur(SourceProjetClient sourceProjet, Utilisateur utilisateur)
        {
            var ownerId = utilisateur;

            var res = EnumDroit.Aucun; 
            if (ownerId.IsAD is false)
            {
                return res;
            }

            var listItems= DroitUtilisateursBase.Where(x => x.IsGroupe);
            
            foreach (var item in listItems)
            {
                var tuple = new Tuple<string, Utilisateur>(item.SidOuIdUtilisateurBase, ownerId);

                if (!sidUsersCache.TryGetValue(tuple, out var listSid))
                {
                    var rListSid = sourceProjet.PersistanceProjet.GetSidUtilisateursFromGroupeBySid(item.SidOuIdUtilisateurBase);
                    // A failed lookup stores null, so that group is skipped now and on every later
                    // call with the same key.
                    listSid = rListSid.IsOperationReussie ? rListSid.Retour : null;
                    sidUsersCache.Add(tuple, listSid);
                }

                if (listSid != null)
                {
                    if (listSid.Exists(x => x.Equals(ownerId.Sid)))
                    {
                        if (EnumDroitHelper.IsLessThan(res, item.Droit))
                            res = item.Droit;
                    }
                }
            }


            return res;
        }

        /// <summary>
        /// Retourne la liste des utilisateurs (y compris les groupes) en fonction d'un droit.
        /// NB : Ne retourne pas les utilisateurs supérieur à ce droit
        /// </summary>
        public List<UtilisateurBase> GetUsersByDroit(GestionUtilisateurs gestionUtilisateur, EnumDroit droit)
        {
            // Matches the level exactly, so higher levels are not returned; identifiers that no
            // longer resolve to a group or a user are skipped without notice.
            var listUser = new List<UtilisateurBase>();
            foreach (var valeur in DroitUtilisateursBase.Where(x => x.Droit == droit))
            {
                if (valeur.IsGroupe)
                {
                    var groupe = gestionUtilisateur.GetGroupeByIdentifiant(valeur.SidOuIdUtilisateurBase);
                    if (groupe != null)
                    {
                        listUser.Add(groupe);
                    }
                }
                else
                {
                    var user = gestionUtilisateur.GetUtilisateurByIdentifiant(valeur.SidOuIdUtilisateurBase);
                    if (user != null)
                    {
                        listUser.Add(user);
                    }
                }
            }

            return listUser;
        }

        /// <summary>
        /// Returns Aucun when the identifier has no entry.
        /// </summary>
        private EnumDroit GetDroitParIdentifiant(string identifiant)
        {
            if (DroitUtilisateursBase.Contains(identifiant))
            {
                return DroitUtilisateursBase[identifiant].Droit;
            }

            return EnumDroit.Aucun;
        }

        #endregion

        #region ICopyable

        public ICopyable CreerInstance()
        {
            return new Droit();
        }

        /// <summary>
        /// Retour true si pas d'erreur 
        /// </summary>
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // The collection is not reset here. ChargerHeriter ages the existing entries before
            // the loaded ones are merged, and this order lets ChargerUser tell old entries from
            // new ones.
            var info = new RetourAvecListErreur();

            var rHeriter = ChargerHeriter(groupe, args, isChargerDepuisGray);
            if (!rHeriter.IsOperationReussie)
            {
                info.Add(rHeriter);
                return info;
            }

            // A missing PublicAccess falls back to Aucun.
            AccesPublic = groupe.GetProprieteAndRemove("PublicAccess", null, EnumDroit.Aucun);
            var rUser = ChargerUser(groupe, args, isChargerDepuisGray);
            if(!rUser.IsOperationReussie) info.AddRange(rUser);

            return info;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // Written under the same key and with the same default that Charger reads.
            groupe.AjouterValeur(AccesPublic, "PublicAccess", EnumDroit.Aucun);

            EnregistrerUser(groupe, args);
        }

        /// <summary>
        /// Throws InterneException for a source that is not a Droit; entries are copied through
        /// Cloneur.CopyList with the given copy arguments.
        /// </summary>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            if (elementACopier is not Droit droit)
            {
                throw new InterneException($"Impossible de copier le type [{elementACopier.GetType()}] dans [{GetType()}");
            }

            AccesPublic = droit.AccesPublic;
            Cloneur.CopyList(DroitUtilisateursBase, droit.DroitUtilisateursBase, copyArgs);
        }

        /// <summary>
        /// Only the constructor calls this; Charger does not, so loaded entries add up on top of
        /// the existing ones.
        /// </summary>
        private void Initialiser()
        {
            AccesPublic = EnumDroit.Aucun;
            DroitUtilisateursBase = new MyKeyedCollection<string, ItemDroitUtilisateurBase>();
        }

        #endregion

        #region Privee
        public string Cle => "DroitUtilisateursBase";

        #region Charger/Enregistrer


        /// <summary>
        /// Adds each loaded item whose key is new. When the key exists, as on a re-import into the
        /// current project, the item replaces the existing one only if its inheritance level is
        /// lower; on equal levels the existing entry is kept. For example, an existing entry aged
        /// to level 1 by ChargerHeriter is replaced by a loaded one at level 0.
        /// </summary>
        private RetourAvecListErreur ChargerUser(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            foreach (var item in groupe.GetListAndRemove(isChargerDepuisGray, args,
                         "DroitUtilisateursBase", null, x => new ItemDroitUtilisateurBase()))
            {
                if (!DroitUtilisateursBase.TryGetValue(item.GetKey(), out var valeurExistante))
                {
                    DroitUtilisateursBase.Add(item);
                }
                else // cas du réimport dans le projet courant
                {
                    if (item.Heritage.GetNiveauHeritage() < valeurExistante.Heritage.GetNiveauHeritage())
                    {
                        DroitUtilisateursBase.Remove(valeurExistante);
                        DroitUtilisateursBase.Add(item);
                    }
                }
            }
            return new RetourAvecListErreur();
        }

        /// <summary>
        /// For a data export, only entries whose inheritance level matches
        /// NiveauHeritageAEnregistrer are written; otherwise every entry is. An empty selection
        /// writes no list group at all.
        /// </summary>
        private void EnregistrerUser(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            List<ItemDroitUtilisateurBase> listUserRight = null;
            if (args == EnumEnregistrerArgs.DataExport)
            {
                listUserRight = DroitUtilisateursBase.Where(Predicate).ToList();
            }
            else
            {
                listUserRight = DroitUtilisateursBase.ToList();
            }


            if (listUserRight.Count > 0)
            {
                var list = groupe.AjouterGroupeList("DroitUtilisateursBase", listUserRight.Count);
                foreach (var tmp in listUserRight)
                {
                    // Each entry gets its own group named after its Cle, and it writes itself into
                    // that group once the group is in the list.
                    var groupeT = new GroupePersistantDico(tmp.Cle);
                    list.Add(groupeT);
                    tmp.Enregistrer(groupeT, args);
                }
            }
        }

        #endregion

        #region Héritage par niveau 
        /// <summary>
        /// Raises the inheritance level of every entry already in the collection before new ones
        /// are loaded, and always reports success.
        /// </summary>
        private RetourAvecErreur ChargerHeriter(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            foreach (var item in DroitUtilisateursBase) item.Heritage.AugmenterHeritage();

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Filter that EnregistrerUser applies during a data export, comparing each entry's
        /// inheritance with NiveauHeritageAEnregistrer.
        /// </summary>
        private bool Predicate(ItemDroitUtilisateurBase item)
        {
            return item.Heritage.IsNiveauAEnregistrer(NiveauHeritageAEnregistrer);
        }

        #endregion
        #endregion
    }
}
