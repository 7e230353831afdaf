using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Server.ServicePersistanceLicence;
using MyKernel.BI.BI.Classe;

namespace MyKernel.Server
{
    /// <summary>
    /// Les projets que sert le serveur : ceux que son magasin de licences référence (nom et dossier du projet).
    /// Écrit depuis ses appelants (ManagerProjetServer) et SourceProjetServeur.LoadDTO/LoadSourceProjetServeur.
    /// </summary>
    public static class ServerProjetGateway
    {
        /// <summary>
        /// Les sources des projets référencés ; un projet dont le dossier n'est pas un projet valide est laissé de
        /// côté et nommé dans le message d'erreur du retour, qui reste réussi pour les autres.
        /// </summary>
        public static RetourAvecErreur<List<SourceProjetServeur>> ChargerSources(EnumProduit produit)
        {
            try
            {
                using IPersistanceLicenceSimple persistance = FabriquePersistanceLicence.Fabriquer();
                RetourAvecErreur<List<ProjectDTO>> retourProjets = persistance.GetProjects();
                if (!retourProjets.IsOperationReussie)
                {
                    return retourProjets.ToRetour<List<SourceProjetServeur>>();
                }

                List<SourceProjetServeur> sources = new List<SourceProjetServeur>();
                string erreur = string.Empty;
                foreach (ProjectDTO projet in retourProjets.Retour)
                {
                    SourceProjetServeur source = SourceProjetServeur.LoadSourceProjetServeur(projet, new InfoCompte { Id = projet.IdCompte ?? 0 }, produit);
                    RetourAvecErreur valide = source.IsValide();
                    if (valide.IsOperationReussie)
                    {
                        sources.Add(source);
                    }
                    else
                    {
                        erreur += projet.Nom + " : " + valide.MessageErreur + Environment.NewLine;
                    }
                }

                return new RetourAvecErreur<List<SourceProjetServeur>>(sources, true, erreur);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<List<SourceProjetServeur>>(ex);
            }
        }

        /// <summary>
        /// Ajoute (création) ou met à jour le projet de la source pour le compte donné ; un compte sans identifiant
        /// (0, comme une InfoCompte neuve) laisse le projet sans compte.
        /// </summary>
        public static RetourAvecErreur<SourceProjetServeur> EnregistrerSource(SourceProjetServeur source, InfoCompte infoCompte, bool isCreation)
        {
            try
            {
                using IPersistanceLicenceSimple persistance = FabriquePersistanceLicence.Fabriquer();
                ProjectDTO projet = source.LoadDTO(infoCompte?.Id > 0 ? infoCompte.Id : null);
                RetourAvecErreur retour = isCreation ? persistance.EnregistrerSource(projet).ToRetourAvecErreur() : persistance.ModifierSource(projet);
                return retour.IsOperationReussie ? RetourAvecErreurHelper.Create(source) : retour.ToRetour<SourceProjetServeur>();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<SourceProjetServeur>(ex);
            }
        }

        /// <summary>Retire le projet de ce nom du magasin.</summary>
        public static RetourAvecErreur SupprimerSource(string nomProjet)
        {
            try
            {
                using IPersistanceLicenceSimple persistance = FabriquePersistanceLicence.Fabriquer();
                return persistance.SupprimerSource(nomProjet);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }
    }
}
