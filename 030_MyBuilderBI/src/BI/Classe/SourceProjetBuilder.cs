/*
 * Extends the client project source with a list of model complements and with language handling
 * for a project and its models. CreerProjet and ChargerModeleEtConnexion call the base first, then
 * translate folder, model and field names into the language given by IdLangue.
 * ChargerChampsInterdit prepares the logged user's and their groups' user filters, then hides the
 * model fields that user may not use. The complements list is rebuilt by Initialiser, filled by
 * Charger after the base load succeeds, and written by Enregistrer after the base save, both under
 * the key "ProduitProjet". DeconnecterUtilisateurMySystem empties the list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.Extensions.Options;
using MyBuilder.Engine.Element;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data.Fichier;
using MyIdentity.BI.MyEditeur.DatabaseInitialisation;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.BI.MyEditeur.Service;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Exception;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Data;
using MyKernel.BI.Data.Helper;
using MyKernel.BI.Data.Interface;
using MyKernel.BI.FW.Exception;
using MyKernel.BI.Helper;
using MyKernel.BI.Moteur.Classe;
using MyKernel.BI.Moteur.Generateur;
using MyKernel.BI.Moteur.Interface;
using MyKernel.BI.Securite.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW.Interface;
using Newtonsoft.Json.Linq;

namespace MyBuilder.BI.BI.Classe
{
    [ClasseAutomatized(IsCopyable = false, HasPostCharger = true, HasPostEnregistrer = true)]
    public sealed class SourceProjetBuilder : SourceProjetClient, IEnregistrable
    {
        public SourceProjetBuilder(EnumProduit produit, ServeurProjet serveur) : this(produit, serveur, string.Empty)
        {
        }

        /// <summary>
        /// The list is created here, so it is not null before anything is loaded.
        /// </summary>
        public SourceProjetBuilder(EnumProduit produit, ServeurProjet serveur, string nomProjet) : base(produit, serveur, nomProjet)
        {
            AdditionalModels = new List<ComplementModele>();
        }

        /// <summary>
        /// The attribute marks the list as not persistent, but ChargerComplements and
        /// EnregistrerComplements read and write it explicitly under "ProduitProjet".
        /// </summary>
        [ProprieteAutomatized(Cle = "AdditionalModels", IsPersistant = false, TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        internal List<ComplementModele> AdditionalModels { get; private set; }

        /// <summary>
        /// Visibility is only ever set to false here, so a field hidden earlier stays hidden even
        /// if the user may now use it.
        /// </summary>
        public void ChargerChampsInterdit(Modele modele)
        {
            // The logged user's own filters are handled first, then the filters of each group the
            // user belongs to.
            var filtreUtilisateurWhere = from FiltreBase filtre in UtilisateurLogged.FiltreWhere.Enumerer()
                where filtre is FiltreUtilisateur
                select filtre;
            foreach (var filtreU in filtreUtilisateurWhere)
            {
                var filtreUtilisateur = (Filtre) filtreU;
                // Deferred fields are loaded before the filter's formula text is generated from
                // them.
                filtreUtilisateur.ChargerChampsDiffere();
                GenerateurTexteFormuleFiltre.GenererTexteFormuleFiltre(filtreUtilisateur, false);
            }

            foreach (var utilisateurGroupe in PersistanceProjet.Projet.GestionUtilisateurs.GetGroupesDeUtilisateur(UtilisateurLogged))
            {
                var filtreUtilisateurWhereGroupe = from FiltreBase filtre in utilisateurGroupe.FiltreWhere.Enumerer()
                    where filtre is FiltreUtilisateur
                    select filtre;
                foreach (var filtreG in filtreUtilisateurWhereGroupe)
                {
                    var filtreUtilisateur = (Filtre) filtreG;
                    filtreUtilisateur.ChargerChampsDiffere();
                    GenerateurTexteFormuleFiltre.GenererTexteFormuleFiltre(filtreUtilisateur, false);
                }
            }

            // Fields are collected across the whole field tree, not just the top level, and copied
            // into a list before any visibility is changed.
            var champs = ChampHelper.EnumererArbreChamp(modele.ChampDestinations).OfType<Champ>().ToList();
            foreach (var champ in champs)
            {
                if (PersistanceProjet.Projet.GestionUtilisateurs.CanUtilisateurLoggedUtiliserChampWithId(modele, champ, UtilisateurLogged)) continue;
                champ.IsVisible = false;
            }
        }

        public IReadOnlyList<DossierPublied> Dossiers => PersistanceProjet.Projet.DossierPublies;

        /// <summary>
        /// Builds a new list on each read, taking the folders in their list order and each folder's
        /// models in order.
        /// </summary>
        public IReadOnlyList<Modele> Modeles => Dossiers.SelectMany(dossier => dossier.Modeles).ToReadOnlyList();

        /// <summary>
        /// When the base call succeeds, folders are sorted by Ordre, for example 3, 1, 2 becomes 1,
        /// 2, 3. Translation happens only for the Builder product with a language id that resolves
        /// to a language. Otherwise the base result is returned unchanged.
        /// </summary>
        public override RetourAvecErreur<Projet> CreerProjet()
        {
            var result = base.CreerProjet();
            if (result.IsOperationReussie && PersistanceProjet.Projet.DossierPublies != null)
            {
                // The sort is done in place on the project's own list, so Dossiers and Modeles
                // then follow Ordre.
                PersistanceProjet.Projet.DossierPublies.Sort((x, y) => x.Ordre.CompareTo(y.Ordre));
                if (Produit == EnumProduit.Builder && !string.IsNullOrEmpty(IdLangue))
                {
                    TraductionLangue langue = PersistanceProjet.Projet.InternationalisationProjet.GetByIdentifiant(IdLangue);
                    if (langue != null)
                    {
                        RetourAvecListErreur retour = PersistanceProjet.GetPersistance().ChargerTraductionProjet(langue);
                        if (!retour.IsOperationReussie)
                        {
                            // A failed translation load returns its errors instead of the created
                            // project.
                            return retour.ToRetour<Projet>();
                        }

                        foreach (DossierPublied dossierPublied in PersistanceProjet.Projet.DossierPublies)
                        {
                            dossierPublied.TraduireNom(langue);
                            foreach (Modele modele in dossierPublied.Modeles)
                            {
                                TraduireModele(modele, langue);
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The name and description are always translated, but field names are translated only once
        /// the model is loaded.
        /// </summary>
        private static void TraduireModele(Modele modele, TraductionLangue langue)
        {
            modele.TraduireNom(langue);
            modele.TraduireDescription(langue);
            if (modele.IsCharged)
            {
                foreach (ChampBase champBase in ChampHelper.EnumererArbreChamp(modele.ChampDestinations))
                {
                    champBase.TraduireNom(langue);
                    // Only Champ nodes carry a description; other tree nodes get just their name.
                    if (!(champBase is Champ champ)) continue;
                    champ.TraduireDescription(langue);
                }
            }
        }

        /// <summary>
        /// Unlike CreerProjet, this translates for any product. It loads the project translation
        /// again on every call.
        /// </summary>
        public override IRetourAvecErreur ChargerModeleEtConnexion(Modele modele, bool isForcer = false)
        {
            IRetourAvecErreur result = base.ChargerModeleEtConnexion(modele, isForcer);
            if (!result.IsOperationReussie)
            {
                return result;
            }

            if (!string.IsNullOrEmpty(IdLangue))
            {
                TraductionLangue langue = PersistanceProjet.Projet.InternationalisationProjet.GetByIdentifiant(IdLangue);
                if (langue != null)
                {
                    var retour = PersistanceProjet.GetPersistance().ChargerTraductionProjet(langue);
                    if (!retour.IsOperationReussie)
                    {
                        return retour.ToRetourAvecErreur();
                    }

                    TraduireModele(modele, langue);
                }
            }

            // Once everything has succeeded, a fresh success is returned rather than the base
            // result.
            return RetourAvecErreur.OperationReussie;
        }
        
        /// <summary>
        /// When no user is logged in, this returns success and leaves the complements untouched.
        /// Otherwise the list is cleared even when Deconnecter fails.
        /// </summary>
        public IRetourAvecErreur DeconnecterUtilisateurMySystem()
        {
            IRetourAvecErreur retour = RetourAvecErreur.OperationReussie;
            if (UtilisateurLogged != null)
            {
                retour = Deconnecter(true);
                AdditionalModels.Clear();
            }

            return retour;
        }

        private RetourAvecListErreur ChargerComplements(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isWithFile)
        {
            // Replaces the list with the entries taken out of the group, and always reports
            // success.
            AdditionalModels = groupe.GetListAndRemove(isWithFile, args, "ProduitProjet", null, i => ComplementModele.Charger(i));

            return new RetourAvecListErreur();
        }

        private void EnregistrerComplements(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterFromList(args, AdditionalModels,"ProduitProjet");
        }

        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retour = new RetourAvecListErreur();
            RetourAvecListErreur resultatBase = base.Charger(groupe, args, isChargerDepuisGray);
            // A base failure is returned as is, and the complements are then not read.
            if(!resultatBase.IsOperationReussie) return resultatBase;
            RetourAvecListErreur resultatLocal = ChargerComplements(groupe, args, isChargerDepuisGray);
            if (!resultatLocal.IsOperationReussie) retour.AddRange(resultatLocal);
            return retour;
        }

        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            base.Enregistrer(groupe, args);
            // Complements are written after the base data, under the same key that Charger reads
            // them from.
            EnregistrerComplements(groupe, args);
        }

        protected override void Initialiser()
        {
            base.Initialiser();
            AdditionalModels = new List<ComplementModele>();
        }
    }
}
