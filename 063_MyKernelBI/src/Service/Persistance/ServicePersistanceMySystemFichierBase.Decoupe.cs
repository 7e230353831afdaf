using System;
using System.Linq;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Securite.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.Service.Persistance
{
    public abstract partial class ServicePersistanceMySystemFichierBase
    {
        /// <summary>
        /// Découpe un item (modèle, connexion, tableau de bord) en ses trois fichiers : ses données, ses droits (le
        /// sous-groupe que les chargements rajoutent sous VoStructure.EnteteDroitsSimpleXml) et ses informations ETL (le
        /// sous-groupe VoStructure.EnteteEtlSimpleXml). Chaque part porte le chemin de l'item sous son dossier
        /// (NomDossier/NomItem) et le nom de son fichier (NomItem), ceux que relisent ChargerModele, ChargerConnexion et
        /// ChargerDashboard ; une part sans groupe (item sans droits ou sans ETL) n'est pas écrite. isDashboard nomme la
        /// sorte de l'item : la découpe est la même.
        /// </summary>
        protected internal static ValueTuple<ItemPersistantDico, EnumTypeExtentionFichier>[] DecoupeGroupeItem(ItemPersistantBinaire item, bool isDashboard)
        {
            GroupePersistantDico donnees = item.Groupe.ToGroupePersistantDico();
            GroupePersistantDico droits = donnees.GetGroupeDicoAndRemove(VoStructure.EnteteDroitsSimpleXml);
            GroupePersistantDico etl = donnees.GetGroupeDicoAndRemove(VoStructure.EnteteEtlSimpleXml);

            string chemin = string.IsNullOrEmpty(item.NomDossier)
                ? item.NomItem
                : MyFile.Data.Helper.PathHelper.Combiner(MyFile.Data.Helper.PathHelper.ChangerSeparateurs(item.NomDossier), item.NomItem);
            return new[]
            {
                (new ItemPersistantDico(item.NomItem, chemin, donnees), EnumTypeExtentionFichier.Donnee),
                (new ItemPersistantDico(item.NomItem, chemin, droits), EnumTypeExtentionFichier.Droit),
                (new ItemPersistantDico(item.NomItem, chemin, etl), EnumTypeExtentionFichier.ETL),
            };
        }
    }

    /// <summary>
    /// Enregistrement d'un objet dans un nouveau groupe de sa clé (la forme dictionnaire, que les persistances
    /// fichier écrivent ensuite).
    /// </summary>
    internal static class Enregistrable
    {
        public static DonneePersistanteBase Enregistrer(IEnregistrable objet)
        {
            GroupePersistantDico groupe = new GroupePersistantDico(objet.Cle);
            objet.Enregistrer(groupe, EnumEnregistrerArgs.Defaut);
            return groupe;
        }
    }

    /// <summary>
    /// Mise en forme de la gestion des utilisateurs pour l'enregistrement d'un niveau d'héritage.
    /// </summary>
    internal static class GestionUtilisateursPersistanceMySystem
    {
        /// <summary>
        /// Au niveau 0 le groupe reste tel quel. À un niveau d'héritage supérieur, les utilisateurs et les groupes
        /// sont réécrits en ne gardant que ce qui est de ce niveau (leurs autorisations, filtres et valeurs d'attribut
        /// se trient sur NiveauHeritageAEnregistrer), puis leur niveau est remis à 0.
        /// </summary>
        public static void CleanUpForSave(GroupePersistantDico groupe, GestionUtilisateurs gestionUtilisateurs, int niveauHeritage)
        {
            if (niveauHeritage == 0)
            {
                return;
            }

            UtilisateurBase[] tous = gestionUtilisateurs.Utilisateurs.Cast<UtilisateurBase>().Concat(gestionUtilisateurs.Groupes).ToArray();
            try
            {
                foreach (UtilisateurBase utilisateur in tous)
                {
                    utilisateur.SetNiveauAEnregistrer(niveauHeritage);
                }
                groupe.Remove(GestionUtilisateurs.CleUtilisateurs);
                groupe.Remove(GestionUtilisateurs.CleGroupes);
                groupe.AjouterFromList(EnumEnregistrerArgs.Defaut, gestionUtilisateurs.Utilisateurs, GestionUtilisateurs.CleUtilisateurs);
                groupe.AjouterFromList(EnumEnregistrerArgs.Defaut, gestionUtilisateurs.Groupes, GestionUtilisateurs.CleGroupes);
            }
            finally
            {
                foreach (UtilisateurBase utilisateur in tous)
                {
                    utilisateur.SetNiveauAEnregistrer(0);
                }
            }
        }
    }
}
