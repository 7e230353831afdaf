using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using GalroVik.FW.Helper;
using MyException.FW.Classe;
using MyFile.Data.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Helper;
using MyKernel.BI.Persistance.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyTranslation.FW;

namespace MyKernel.BI.Service.Persistance
{
    /// <summary>
    /// Les membres de la persistance dossier que ses pièces appellent : les
    /// fichiers d'un modèle (ses données « .mosyn » en XML ou « .mosml » en binaire, par version, ses droits dans le fichier
    /// de métadonnées « .json » que ChargerModele relit), d'un tableau de bord (« .mysy », « .mysyjso » et leurs formes
    /// binaires « enc »), les définitions d'ETL et de programmation (un fichier par nom dans leur dossier), les
    /// publications (dans le dossier des diffusions), le chargement du projet et de l'arbre de ses modèles.
    /// </summary>
    internal sealed partial class FilePersistenceService
    {
        private const string _ENTETE_DOSSIER = EnumGroupe.Folder;
        private const string _ENTETE_MODELE = "Modele";
        private const string _ENTETE_FICHIERS = EnumGroupe.Items;
        private const string _CLE_NOM = "Nom";
        private const string _CLE_DOSSIER = "Dossier";
        private const string _ENTETE_DICTIONNAIRE = "Dictionnaire";

        #region fichiers

        /// <summary>
        /// Écrit un groupe dans un fichier dont l'extension dit la forme (IsFichierBinaire), XML sinon.
        /// </summary>
        private RetourAvecErreur EnregistrerFichier(string chemin, GroupePersistantDico groupe)
        {
            bool isBinaire = IsFichierBinaire(chemin);
            CreerDossier(DirectoryHelper.GetNomCompletDossierParent(chemin));
            return EnregistrerFichier(chemin, isBinaire ? EnumTypeStockageFichier.Binaire : EnumTypeStockageFichier.XML, groupe, false);
        }

        /// <summary>La forme d'un fichier selon son extension : binaire si elle finit par « b », « sml » ou « bin ».</summary>
        private static bool IsFichierBinaire(string chemin)
        {
            string extension = PathHelper.GetExtension(chemin) ?? string.Empty;
            return extension.EndsWith("b", StringComparison.Ordinal) || extension.EndsWith("sml", StringComparison.Ordinal) || extension.EndsWith("bin", StringComparison.Ordinal);
        }

        private static string GetSuffixeModele(int version, EnumTypeStockageFichier typeStockage) => typeStockage == EnumTypeStockageFichier.Binaire
            ? (version == 0 ? ".mosml" : string.Format(".mo{0}sml", version))
            : (version == 0 ? ".mosyn" : string.Format(".mo{0}syn", version));

        /// <summary>
        /// Une part d'un modèle : ses données dans import/NomDossier/NomItem + suffixe de version, ses droits (isDroits) dans
        /// le fichier de métadonnées de ce fichier (le nom du fichier XML + « .json »). Une part sans groupe n'écrit rien.
        /// </summary>
        private RetourAvecErreur EnregistrerFichier(ItemPersistantDico item, int version, EnumTypeStockageFichier typeStockage, bool isDroits)
        {
            if (item.Group == null)
            {
                return RetourAvecErreur.OperationReussie;
            }

            string chemin = PathHelper.Combiner(GetPathDossierModel(), item.ItemName);
            return isDroits
                ? EnregistrerFichier(chemin + GetSuffixeModele(version, EnumTypeStockageFichier.XML) + ".json", item.Group)
                : EnregistrerFichier(chemin + GetSuffixeModele(version, typeStockage), item.Group);
        }

        /// <summary>
        /// Les informations ETL d'un modèle : import/NomDossier/NomItem + extension ETL de la base.
        /// </summary>
        private RetourAvecErreur EnregistrerFichier(ItemPersistantDico item, EnumTypeStockageFichier typeStockage)
        {
            if (item.Group == null)
            {
                return RetourAvecErreur.OperationReussie;
            }

            return EnregistrerFichier(PathHelper.Combiner(GetPathDossierModel(), item.ItemName)
                                      + (typeStockage == EnumTypeStockageFichier.Binaire ? _EXTENSION_ETL_BIN : _EXTENSION_ETL_XML), item.Group);
        }

        /// <summary>
        /// La gestion des utilisateurs d'un niveau d'héritage : le fichier des utilisateurs, « .h{niveau} » devant son
        /// extension au-dessus du niveau 0.
        /// </summary>
        private RetourAvecErreur EnregistrerFichier(GroupePersistantDico groupe, EnumTypeStockageFichier typeStockage, int niveauHeritage)
        {
            string chemin = _Configuration.GetCheminBinaireUtilisateurs(typeStockage);
            if (niveauHeritage > 0)
            {
                chemin = PathHelper.Combiner(DirectoryHelper.GetNomCompletDossierParent(chemin), PathHelper.GetNomFichier(chemin, false))
                         + string.Format(_EXTENSION_NUMEROHERITAGE_FORMAT, niveauHeritage) + PathHelper.GetExtension(chemin);
            }

            return EnregistrerFichier(chemin, typeStockage, groupe, false);
        }

        /// <summary>
        /// Le groupe d'un fichier : binaire selon IsFichierBinaire, XML sinon ; ses enfants sont
        /// ajoutés au groupe donné.
        /// </summary>
        private static RetourAvecErreur Lire(GroupePersistantDico groupe, string chemin)
        {
            if (IsFichierBinaire(chemin))
            {
                using (new LockerFichier(chemin, true))
                using (Stream stream = GetStreamCharger(chemin))
                {
                    DonneePersistanteBase donnee = ChargerBinaire(stream);
                    foreach (DonneePersistanteBase enfant in ((GroupePersistantDico)donnee).Enumerer().ToList())
                    {
                        groupe.Add(enfant);
                    }
                }

                return RetourAvecErreur.OperationReussie;
            }

            using (new LockerFichier(chemin, true))
            {
                return ChargerXML(chemin, groupe);
            }
        }

        /// <summary>
        /// Lit l'élément courant du lecteur (il doit porter ce nom) en un groupe ; le lecteur reste sur sa fin, prêt pour
        /// ReadToNextSibling.
        /// </summary>
        private static RetourAvecErreur<GroupePersistantDico> LireGroupeXML(XmlReader reader, string nomElement)
        {
            if (reader.NodeType != XmlNodeType.Element || reader.Name != nomElement)
            {
                return new RetourAvecErreur<GroupePersistantDico>(string.Format(Traduction.rs_ImpossibleOuvrirFichier, reader.BaseURI), null);
            }

            try
            {
                using (XmlReader sousArbre = reader.ReadSubtree())
                {
                    return RetourAvecErreurHelper.Create(ConvertisseurFromXML.GroupeFromXML(sousArbre, null, false));
                }
            }
            catch (XmlException ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<GroupePersistantDico>(string.Format(Traduction.rs_ImpossibleOuvrirFichier, reader.BaseURI), ex.Message);
            }
        }

        #endregion

        #region projet

        /// <summary>
        /// Le fichier projet (Project.xml ou Project.bin) dans le groupe du projet.
        /// </summary>
        private RetourAvecErreur LireFichierProjet(GroupePersistantDico projet, string chemin)
        {
            try
            {
                return Lire(projet, chemin);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, true);
            }
        }

        /// <summary>
        /// Le fichier des types (SelectionDefaut) dans la forme donnée.
        /// </summary>
        private RetourAvecErreur ChargerFichierDansProjet(GroupePersistantDico projet, string chemin, EnumTypeStockageFichier typeStockage)
        {
            try
            {
                GroupePersistantDico types = new GroupePersistantDico(PathHelper.GetNomFichier(chemin, false));
                RetourAvecErreur retour = typeStockage == EnumTypeStockageFichier.Binaire
                    ? Lire(types, chemin)
                    : ChargerXML(chemin, types);
                if (retour.IsOperationReussie)
                {
                    projet.Add(types);
                }

                return retour;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, true);
            }
        }

        /// <summary>
        /// L'arbre des éléments du projet (le dossier d'import), dans la liste « Items » que le projet charge : chaque
        /// dossier est un groupe « Folder » (son nom, les propriétés de son fichier de dossier, ses éléments), chaque
        /// connexion (un dossier qui tient le fichier « .inf » ou « .infb » à son nom) le groupe de ce fichier, chaque
        /// modèle de version 0 un groupe « Modele » (son nom, son dossier). Les noms de valeurs par défaut publiées et
        /// isAvecDonnees ne changent pas la lecture des fichiers (la règle qui les prend n'est pas dans l'instantané).
        /// </summary>
        private RetourAvecErreur ChargerArbreElements(GroupePersistantDico projet, HashSet<string> nomsValeursDefaut, bool isAvecDonnees)
        {
            try
            {
                string racine = GetPathDossierModel();
                GroupePersistantList fichiers = projet.AjouterGroupeList(_ENTETE_FICHIERS);
                if (DirectoryHelper.IsDossierExiste(racine))
                {
                    AjouterDossierModele(fichiers, racine, string.Empty);
                }

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, true);
            }
        }

        private void AjouterDossierModele(GroupePersistantList fichiers, string dossier, string cheminRelatif)
        {
            foreach (string sousDossier in DirectoryHelper.EnumererDossiers(dossier, false).OrderBy(d => d, StringComparer.Ordinal))
            {
                string nom = DirectoryHelper.GetNomDossier(sousDossier);
                string fichierConnexion = new[] { _EXTENSION_GENERIQUE_GRAY, _EXTENSION_GENERIQUE_BIN }
                    .Select(extension => PathHelper.Combiner(sousDossier, nom + extension)).FirstOrDefault(FileHelper.IsFichierExiste);
                if (fichierConnexion != null)
                {
                    using (new LockerFichier(fichierConnexion, true))
                    using (Stream stream = GetStreamCharger(fichierConnexion))
                    {
                        fichiers.Add(IsFichierBinaire(fichierConnexion) ? ChargerBinaire(stream) : ConvertisseurFromXML.GroupeFromXML(stream, null, false));
                    }

                    continue;
                }

                GroupePersistantDico gpDossier = new GroupePersistantDico(_ENTETE_DOSSIER);
                gpDossier.AjouterValeur(nom, _CLE_NOM);
                foreach (string extension in new[] { _EXTENSION_DOSSIER_XML, _EXTENSION_DOSSIER_BIN })
                {
                    string fichierDossier = PathHelper.Combiner(sousDossier, nom + extension);
                    if (FileHelper.IsFichierExiste(fichierDossier))
                    {
                        Lire(gpDossier, fichierDossier);
                        break;
                    }
                }

                GroupePersistantList enfants = gpDossier.AjouterGroupeList(_ENTETE_FICHIERS);
                AjouterDossierModele(enfants, sousDossier, PathHelper.Combiner(cheminRelatif, nom));
                fichiers.Add(gpDossier);
            }

            foreach (string fichier in DirectoryHelper.EnumererFichiers(dossier, false)
                         .Where(f => f.EndsWith(".mosyn", StringComparison.Ordinal) || f.EndsWith(".mosml", StringComparison.Ordinal))
                         .Select(f => PathHelper.GetNomFichier(f, false)).Distinct().OrderBy(f => f, StringComparer.Ordinal))
            {
                GroupePersistantDico gpModele = new GroupePersistantDico(_ENTETE_MODELE);
                gpModele.AjouterValeur(fichier, _CLE_NOM);
                gpModele.AjouterValeur(cheminRelatif, _CLE_DOSSIER);
                fichiers.Add(gpModele);
            }
        }

        /// <summary>
        /// Le dictionnaire du projet (produits Data) : le fichier du dictionnaire, XML avant binaire, dans son groupe.
        /// </summary>
        private RetourAvecErreur ChargerDictionnaireProjet(GroupePersistantDico projet)
        {
            foreach (EnumTypeStockageFichier typeStockage in new[] { EnumTypeStockageFichier.XML, EnumTypeStockageFichier.Binaire })
            {
                string chemin = _Configuration.GetCheminFichierDictionnaire(typeStockage);
                if (FileHelper.IsFichierExiste(chemin))
                {
                    return ChargerFichierDansProjet(projet, chemin, typeStockage);
                }
            }

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Les tableaux de bord du projet (produits Builder) : l'index du dossier des tableaux de bord.
        /// </summary>
        private RetourAvecErreur ChargerIndexTableauxDeBord(GroupePersistantDico projet)
        {
            RetourAvecErreur<GroupePersistantBinaire> index = ChargerDashboardIndex();
            if (index.IsOperationReussie && !index.Retour.IsEmpty())
            {
                projet.Add(index.Retour.ToGroupePersistantDico());
            }

            return index.IsOperationReussie ? RetourAvecErreur.OperationReussie : new RetourAvecErreur(index);
        }

        /// <summary>
        /// Sans Project.xml ni Project.bin, le projet de l'ancien format (son fichier ini) n'est pas lu : sa lecture n'est
        /// pas dans l'instantané. L'erreur nomme le fichier projet attendu.
        /// </summary>
        private RetourAvecErreur ChargerProjetIni(GroupePersistantDico projet, string cheminIni) =>
            new RetourAvecErreur(false, string.Format(Traduction.rs_FichierNexistePas, _Configuration.GetCheminFichierProject(EnumTypeStockageFichier.XML)));

        #endregion

        #region définitions (ETL, programmations)

        private RetourAvecErreur EnregistrerDefinitionMySystem(string nomFichier, string chemin, GroupePersistantBinaire groupe, EnumTypeStockageFichier typeStockage)
        {
            try
            {
                CreerDossier(chemin);
                return EnregistrerFichier(PathHelper.Combiner(chemin, nomFichier), typeStockage, groupe.ToGroupePersistantDico(), false);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, true);
            }
        }

        /// <summary>
        /// Les noms de fichier (avec leur extension) des définitions de niveau 0 du dossier.
        /// </summary>
        private static RetourAvecErreur<List<string>> LireDefinitionMySystem(string chemin, string extensionXml, string extensionBinaire)
        {
            List<string> noms = new List<string>();
            if (DirectoryHelper.IsDossierExiste(chemin))
            {
                noms.AddRange(DirectoryHelper.EnumererFichiers(chemin, false)
                    .Where(f => f.EndsWith(extensionXml, StringComparison.Ordinal) || f.EndsWith(extensionBinaire, StringComparison.Ordinal))
                    .Select(f => PathHelper.GetNomFichier(f, true))
                    .OrderBy(f => f, StringComparer.Ordinal));
            }

            return RetourAvecErreurHelper.Create(noms);
        }

        /// <summary>
        /// Une définition par son nom de fichier (tel que LireDefinitionMySystem le rend) ; au-dessus de la version 0, le
        /// fichier de ce niveau (« .h{version} » devant l'extension). Le groupe rendu porte la clé nomGroupe et le nom.
        /// </summary>
        private RetourAvecErreur<GroupePersistantBinaire> ChargerDefinitionMySystem(string nomGroupe, string chemin, string nomFichier, int version)
        {
            try
            {
                string extension = PathHelper.GetExtension(nomFichier) ?? string.Empty;
                string nom = PathHelper.GetNomFichier(nomFichier, false);
                string fichier = PathHelper.Combiner(chemin, version == 0
                    ? nomFichier
                    : nom + string.Format(_EXTENSION_NUMEROHERITAGE_FORMAT, version) + extension.TrimStart('.'));
                if (!FileHelper.IsFichierExiste(fichier))
                {
                    return new RetourAvecErreur<GroupePersistantBinaire>(string.Format(Traduction.rs_FichierNexistePas, fichier), null);
                }

                GroupePersistantDico groupe = new GroupePersistantDico(nomGroupe);
                RetourAvecErreur retour = Lire(groupe, fichier);
                if (!retour.IsOperationReussie)
                {
                    return new RetourAvecErreur<GroupePersistantBinaire>(retour);
                }

                groupe.AjouterValeur(nom, DataPrivateConst.ID_DATA_NOM);
                return RetourAvecErreurHelper.Create(groupe.ToGroupePersistantBinaire());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<GroupePersistantBinaire>(ex, true);
            }
        }

        private static RetourAvecErreur SupprimerDefinitionMySystem(string chemin)
        {
            try
            {
                if (FileHelper.IsFichierExiste(chemin))
                {
                    using (new LockerFichier(chemin, false))
                    {
                        FileHelper.SupprimerFichier(chemin);
                    }
                }

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, true);
            }
        }

        private RetourAvecErreur EnregistrerProgrammation(string nomProgrammation, string identifiant, GroupePersistantBinaire groupe) =>
            EnregistrerProgrammation(nomProgrammation, identifiant, groupe, EnumTypeStockageFichier.XML, false, null, 0);

        #endregion

        #region publications (diffusions)

        /// <summary>
        /// Le chemin (sans extension) d'une publication : dossier des diffusions/nomDossier/nomDiffusion.
        /// </summary>
        private string PathGo(string nomDiffusion, string nomDossier) => PathHelper.Combiner(_Configuration.MyGoDossierDiffusion(), nomDossier, nomDiffusion);

        private RetourAvecErreur SupprimerDossierDiffusion(string nomDossier, string nomDossierParent)
        {
            try
            {
                string dossier = PathHelper.Combiner(_Configuration.MyGoDossierDiffusion(), nomDossierParent, nomDossier);
                if (DirectoryHelper.IsDossierExiste(dossier))
                {
                    DirectoryHelper.SupprimerDossier(dossier, true);
                }

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, true);
            }
        }

        #endregion

        #region tableaux de bord

        /// <summary>
        /// Une part d'un tableau de bord : ses données dans dashboard/NomDossier/NomItem + « .mysy » (« .mysyenc » en
        /// binaire), ses droits dans « .mysyjso » (« .mysyjsoenc ») ; une révision remplace l'extension par « _révision ».
        /// </summary>
        private RetourAvecErreur EnregistrerDashboardLocal(ItemPersistantDico item, EnumTypeExtentionFichier typeExtension, int revision, EnumTypeStockageFichier typeStockage)
        {
            if (item.Group == null || typeExtension == EnumTypeExtentionFichier.ETL)
            {
                return RetourAvecErreur.OperationReussie;
            }

            try
            {
                bool isBinaire = typeStockage == EnumTypeStockageFichier.Binaire;
                string extension = typeExtension == EnumTypeExtentionFichier.Droit
                    ? (isBinaire ? ExtensionHelper.mysyjsoenc : ExtensionHelper.mysyjso)
                    : (isBinaire ? ExtensionHelper.mysyenc : ExtensionHelper.mysy);
                string chemin = PathHelper.Combiner(_Configuration.GetCheminDashboard(), item.ItemName) + (revision == 0 ? extension : "_" + revision);
                CreerDossier(DirectoryHelper.GetNomCompletDossierParent(chemin));
                return EnregistrerFichier(chemin, typeStockage, item.Group, false);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, true);
            }
        }

        /// <summary>
        /// Déplace les fichiers du tableau de bord (son nom suivi d'une extension ou d'une révision) d'un dossier dans un
        /// autre.
        /// </summary>
        private RetourAvecErreur DeplacerDashboard(string nomDossier, string nouveauNomDossier, string nom, Jeton jeton)
        {
            try
            {
                string source = PathHelper.Combiner(_Configuration.GetCheminDashboard(), nomDossier);
                string destination = PathHelper.Combiner(_Configuration.GetCheminDashboard(), nouveauNomDossier);
                CreerDossier(destination);
                foreach (string fichier in DirectoryHelper.EnumererFichiers(source, false).ToList())
                {
                    string nomFichier = PathHelper.GetNomFichier(fichier, true);
                    if (nomFichier.StartsWith(nom + ".", StringComparison.Ordinal) || nomFichier.StartsWith(nom + "_", StringComparison.Ordinal))
                    {
                        FileHelper.DeplacerFichier(fichier, PathHelper.Combiner(destination, nomFichier));
                    }
                }

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, true);
            }
        }

        /// <summary>
        /// L'index des tableaux de bord d'un dossier, comme le lit VelmeRex.BI : ses sous-dossiers (liste « Dossiers », chacun
        /// nommé et indexé à son tour) puis ses tableaux de bord (liste « DashboardIndex », chacun nommé par son fichier).
        /// </summary>
        private static RetourAvecErreur RemplirGroupePersistantIndexFichier(GroupePersistantDico groupe, string chemin)
        {
            try
            {
                GroupePersistantList dossiers = groupe.AjouterGroupeList(VoStructure.EnteteDossiersSimpleXml);
                foreach (string dossier in DirectoryHelper.EnumererDossiers(chemin, false).OrderBy(d => d, StringComparer.Ordinal))
                {
                    GroupePersistantDico gpDossier = dossiers.AjouterGroupe(VoStructure.EnteteDossierSimpleXml);
                    gpDossier.AjouterValeur(DirectoryHelper.GetNomDossier(dossier), DataPrivateConst.ID_DATA_LIBELLE);
                    RetourAvecErreur retour = RemplirGroupePersistantIndexFichier(gpDossier, dossier);
                    if (!retour.IsOperationReussie)
                    {
                        return retour;
                    }
                }

                GroupePersistantList dashboards = groupe.AjouterGroupeList(VoStructure.EnteteDashboardIndexSimpleXml);
                foreach (string fichier in DirectoryHelper.EnumererFichiers(chemin, false)
                             .Where(f => f.EndsWith(ExtensionHelper.mysy, StringComparison.Ordinal) || f.EndsWith(ExtensionHelper.mysyenc, StringComparison.Ordinal))
                             .OrderBy(f => f, StringComparer.Ordinal))
                {
                    dashboards.AjouterGroupe(VoStructure.EnteteDashboardSimpleXml).AjouterValeur(PathHelper.GetNomFichier(fichier, false), DataPrivateConst.ID_DATA_LIBELLE);
                }

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, true);
            }
        }

        #endregion

        #region fichiers du serveur

        /// <summary>
        /// Les dossiers puis les fichiers de chemin/nomFichier : (est un fichier, nom).
        /// </summary>
        private static RetourAvecErreur<List<Tuple<bool, string>>> ListerFichiersServer(string chemin, GroupePersistantBinaire groupeIdentifiantConnexion, string nomFichier)
        {
            string dossier = PathHelper.Combiner(chemin, nomFichier);
            if (!DirectoryHelper.IsDossierExiste(dossier))
            {
                return new RetourAvecErreur<List<Tuple<bool, string>>>(string.Format(Traduction.rs_DossierNexistePas, dossier), null);
            }

            List<Tuple<bool, string>> fichiers = DirectoryHelper.EnumererDossiers(dossier, false).OrderBy(d => d, StringComparer.Ordinal)
                .Select(d => Tuple.Create(false, DirectoryHelper.GetNomDossier(d)))
                .Concat(DirectoryHelper.EnumererFichiers(dossier, false).OrderBy(f => f, StringComparer.Ordinal)
                    .Select(f => Tuple.Create(true, PathHelper.GetNomFichier(f, true))))
                .ToList();
            return RetourAvecErreurHelper.Create(fichiers);
        }

        #endregion

        #region traductions

        /// <summary>
        /// Chaque fichier du dossier des traductions (un par langue, nommé par elle) dans son groupe.
        /// </summary>
        private RetourAvecErreur AjouterDansGroupePersistantLesTraductions(GroupePersistantDico groupe)
        {
            try
            {
                string dossier = _Configuration.GetCheminDossierTraductions();
                if (DirectoryHelper.IsDossierExiste(dossier))
                {
                    foreach (string fichier in DirectoryHelper.EnumererFichiers(dossier, false).OrderBy(f => f, StringComparer.Ordinal))
                    {
                        GroupePersistantDico langue = new GroupePersistantDico(PathHelper.GetNomFichier(fichier, false));
                        RetourAvecErreur retour = ChargerXML(fichier, langue);
                        if (!retour.IsOperationReussie)
                        {
                            return retour;
                        }

                        groupe.Add(langue);
                    }
                }

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, true);
            }
        }

        #endregion
    }

    public abstract partial class ServicePersistanceMySystemFichierBase
    {
        /// <summary>
        /// Chaque fichier de publication (« .json » en XML, « .bin » en binaire) du dossier, à toute profondeur, dans un
        /// groupe à son nom (sans extension) ajouté au groupe donné ; chaque lecture tient le verrou du fichier.
        /// </summary>
        protected internal static RetourAvecErreur ChargerStandardAvecLock(GroupePersistantDico groupe, string dossier)
        {
            try
            {
                foreach (string fichier in DirectoryHelper.EnumererFichiers(dossier, true).OrderBy(f => f, StringComparer.Ordinal))
                {
                    bool isXml = fichier.EndsWith(".json", StringComparison.OrdinalIgnoreCase);
                    if (!isXml && !fichier.EndsWith(".bin", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    GroupePersistantDico publication = new GroupePersistantDico(PathHelper.GetNomFichier(fichier, false));
                    using (new LockerFichier(fichier, true))
                    {
                        if (isXml)
                        {
                            RetourAvecErreur retour = ChargerXML(fichier, publication);
                            if (!retour.IsOperationReussie)
                            {
                                return retour;
                            }
                        }
                        else
                        {
                            using (Stream stream = GetStreamCharger(fichier))
                            {
                                publication.RemplirFromXML(ConvertisseurToXML.ToStringXML(ChargerBinaire(stream)));
                            }
                        }
                    }

                    groupe.Add(publication);
                }

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, true);
            }
        }

        /// <summary>
        /// Renomme un dossier de publications (dossier des diffusions/nomDossier/ancien en …/nouveau) et le fichier de ses
        /// propriétés, qui porte son nom.
        /// </summary>
        protected RetourAvecErreur RenommerDossierDiffusion(string nouveauNom, string ancienNom, string nomDossier)
        {
            try
            {
                string parent = PathHelper.Combiner(_Configuration.MyGoDossierDiffusion(), nomDossier);
                string ancien = PathHelper.Combiner(parent, ancienNom);
                string nouveau = PathHelper.Combiner(parent, nouveauNom);
                if (DirectoryHelper.IsDossierExiste(nouveau))
                {
                    return new RetourAvecErreur(false, string.Format(Traduction.rs_ImpossibleOuvrirFichier, nouveau));
                }

                if (DirectoryHelper.IsDossierExiste(ancien))
                {
                    DirectoryHelper.DeplacerDossier(ancien, nouveau);
                    string proprietes = PathHelper.Combiner(nouveau, ancienNom + ".json");
                    if (FileHelper.IsFichierExiste(proprietes))
                    {
                        FileHelper.DeplacerFichier(proprietes, PathHelper.Combiner(nouveau, nouveauNom + ".json"));
                    }
                }

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, true);
            }
        }

        /// <summary>
        /// Renomme les fichiers d'une publication (son nom suivi de « .json », « .bin » ou d'un indice « _n »).
        /// </summary>
        protected RetourAvecErreur RenommerFichierDiffusion(string nouveauNom, string ancienNom, string nomDossier)
        {
            try
            {
                string dossier = PathHelper.Combiner(_Configuration.MyGoDossierDiffusion(), nomDossier);
                foreach (string fichier in GetFichiersDiffusion(dossier, ancienNom))
                {
                    string nomFichier = PathHelper.GetNomFichier(fichier, true);
                    FileHelper.DeplacerFichier(fichier, PathHelper.Combiner(dossier, nouveauNom + nomFichier.Substring(ancienNom.Length)));
                }

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, true);
            }
        }

        /// <summary>
        /// Supprime les fichiers d'une publication et, avec isSupprimerDonnees, son dossier de données du Messenger.
        /// </summary>
        protected RetourAvecErreur SupprimerFichierDiffusion(string nomDiffusion, string nomDossier, string nomDossierDonnees, bool isSupprimerDonnees, int numeroHeritageFichier)
        {
            try
            {
                string dossier = PathHelper.Combiner(_Configuration.MyGoDossierDiffusion(), nomDossier);
                foreach (string fichier in GetFichiersDiffusion(dossier, nomDiffusion))
                {
                    FileHelper.SupprimerFichier(fichier);
                }

                string donnees = string.IsNullOrEmpty(nomDossierDonnees) ? null : PathHelper.Combiner(_Configuration.CheminDossierDonneeMessenger(), nomDossierDonnees);
                if (isSupprimerDonnees && DirectoryHelper.IsDossierExiste(donnees))
                {
                    DirectoryHelper.SupprimerDossier(donnees, true);
                }

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, true);
            }
        }

        private static List<string> GetFichiersDiffusion(string dossier, string nom)
        {
            if (!DirectoryHelper.IsDossierExiste(dossier))
            {
                return new List<string>();
            }

            return DirectoryHelper.EnumererFichiers(dossier, false).Where(f =>
            {
                string nomFichier = PathHelper.GetNomFichier(f, true);
                return nomFichier.StartsWith(nom + ".", StringComparison.Ordinal) || nomFichier.StartsWith(nom + "_", StringComparison.Ordinal);
            }).ToList();
        }
    }
}

namespace MyKernel.BI.BI.Classe
{
    using MyKernel.BI.Persistance.MyEnum;
    using MyKernel.BI.Service.Persistance;
    using MyCore.FW.Helper;

    public sealed partial class ConfigurationMySystemLocal
    {
        // Dossiers et fichiers de la persistance dossier ; chacun est l'un des chemins que
        // la configuration tient déjà pour la même sorte de donnée, ou un dossier nommé d'après elle sous le projet.

        /// <summary>Métadonnées des connexions et des dictionnaires : le dossier d'import (celui des modèles).</summary>
        internal string GetCheminDossierMetaDonnees() => GetCheminDossierImport();

        /// <summary>Métadonnées partagées des connexions et des dictionnaires : le dossier ModeleEssential.</summary>
        internal string GetCheminDossierMetaDonneesPartagees() => GetCheminDossierModele();

        /// <summary>Dossier des traductions du projet.</summary>
        internal string GetCheminDossierTraductions() => PathHelperDossier("Traductions");

        /// <summary>Fichier du dictionnaire du projet.</summary>
        internal string GetCheminFichierDictionnaire(EnumTypeStockageFichier typeStockage) => MyFile.Data.Helper.PathHelper.Combiner(CheminMySystem,
            "Dictionnaire" + (typeStockage == EnumTypeStockageFichier.Binaire ? ".dicb" : ".dicx"));

        /// <summary>Réglages propres au projet (identifiants de connexion, OneDrive, OAuth, Center) : le dossier du projet.</summary>
        internal string GetCheminDossierMySystemPersonnalise() => CheminMySystem;

        /// <summary>Réglages par défaut : le dossier de stockage du projet.</summary>
        internal string GetCheminDossierMySystemDefaut() => GetCheminDossierStockage();

        /// <summary>Dossier des diffusions (publications).</summary>
        internal string MyGoDossierDiffusion() => CheminDossierDiffusionEssential();

        /// <summary>Dossier de configuration (serveurs, fichiers de données).</summary>
        internal string MyComDossierConfiguration() => CheminDossierDonneeConfigurationFichier();

        /// <summary>Dossier des tables de correspondance (celui où ChargerTablesDeCorrespondance les lit).</summary>
        internal string MyMatchDossierSelection() => GetCheminDossierLogs();

        /// <summary>Racine des chemins relatifs des modèles, connexions et dossiers : le dossier d'import.</summary>
        internal string GetCheminDossierProjet() => GetCheminDossierImport();

        /// <summary>Fichier XML des utilisateurs.</summary>
        internal string GetCheminFichierUtilisateur() => GetCheminDossierStockageType(EnumTypeStockageFichier.XML);

        /// <summary>Fichier des utilisateurs dans la forme donnée.</summary>
        internal string GetCheminBinaireUtilisateurs(EnumTypeStockageFichier typeStockage) => GetCheminDossierStockageType(typeStockage);

        private string PathHelperDossier(string nom) => MyFile.Data.Helper.PathHelper.Combiner(CheminMySystem, nom).InsureSeparatorFinal();
    }

    public sealed partial class FichierExplorateur
    {
        /// <summary>Un fichier ou un dossier de l'explorateur nommé par son nom (qui lui sert d'identifiant).</summary>
        public FichierExplorateur(bool isFile, string name) : this(isFile, name, name)
        {
        }
    }

    public static class ItemPersistantBinaireHelper
    {
        /// <summary>Les informations ETL de l'item (la troisième part de sa découpe).</summary>
        public static ItemPersistantDico GetInfosETLModele(this ItemPersistantBinaire item) =>
            ServicePersistanceMySystemFichierBase.DecoupeGroupeItem(item, false)[2].Item1;
    }
}

namespace MyKernel.BI.Persistance.Helper
{
    public sealed partial class LockerFichier
    {
        /// <summary>Un verrou d'écriture sur le fichier.</summary>
        public LockerFichier(string chemin) : this(chemin, false)
        {
        }
    }
}
