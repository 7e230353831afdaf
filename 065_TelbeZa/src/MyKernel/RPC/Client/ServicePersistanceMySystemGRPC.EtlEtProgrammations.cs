using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Grpc.Core;
using MyException.FW.Interface;
using MyPersistance.FW.Persistance.Classe;
using TelbeZa.RPC;
using MyKernel.RPC.Client.Converters;
using MyException.FW.Classe;
using MyIdentity.Service.Converters;
using MyKernel.BI.Classe;
using Empty = TelbeZa.RPC.Empty;
using MyKernel.BI.BI.Classe;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyKernel.BI.BI.MyEnum;
using MyIdentity.BI.Classe;
using MyIdentity.BI.Service.Interface;
using MyIdentity.Service.Sql;
using MyKernel.BI.BI.Classe.Alerte;
using MyKernel.BI.BI.Classe.Diffusion;
using MyKernel.BI.BI.Classe.Diffusion.Portail;
using MyKernel.BI.BI.Classe.Diffusion.PowerBI;
using MyKernel.BI.BI.Classe.ItemProjet;
using MyKernel.BI.Classe.Historique;
using MyKernel.BI.MyEnum;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Service.Export.Portail;
using MyKernel.BI.Service.Export.PowerBI;
using MyKernel.BI.Service.Historique.Model;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.BI.Service.Streaming;
using MyKernel.BI.Service.Streaming.Interface;
using Version = MyKernel.BI.BI.Version;

namespace MyKernel.RPC.Client
{
    public sealed partial class ServicePersistanceMySystemGRPC : MyKernel.BI.Service.Persistance.Interface.IPersistanceMySystemSimple, IAuthentificationConnection
    {
        public RetourAvecErreur EnregistrerETL(string nomETL, string identifiantETL, GroupePersistantBinaire groupe, EnumTypeStockageFichier typeStockageMySystem, int niveauHeritage)
        {
            // This is a blocking unary call: the calling thread waits for the server's reply.
            // ToRetour turns the reply into the domain error wrapper, so failures reported by the
            // server come back as values, not exceptions.
            return persistanceClient.EnregistrerETL(new EnregistrerETLRequest()
            {
                NomETL = nomETL,
                IdentifiantETL = identifiantETL,
                Groupe = groupe.ToProto(),
                TypeStockageFichier = typeStockageMySystem.ToProto(),
                NiveauHeritage = niveauHeritage
            }).ToRetour();
        }

        public RetourAvecErreur EnregistrerETLExecution(string nomETL, GroupePersistantBinaire groupe)
        {
            return persistanceClient.EnregistrerETLExecution(new EnregistrerETLExecutionRequest()
            {
                NomETL = nomETL,
                Groupe = groupe.ToProto()
            }).ToRetour();
        }

        public RetourAvecErreur<GroupePersistantBinaire> ChargerETL(string cheminProgrammation, string nomETL, int niveauHeritage)
        {
            return persistanceClient.ChargerETL(new ChargerETLRequest()
            {
                CheminEtl = cheminProgrammation.ToSecureString(string.Empty),
                NomETL = nomETL,
                NiveauHeritage = niveauHeritage
            }).ToRetour();
        }

        public RetourAvecErreur<List<string>> RecupererNomsETLs()
        {
            var retour = persistanceClient.RecupererNomsETLs(new Empty());
            // The repeated field is copied into a new List, so callers can change the result
            // without touching the response message. Erreur is converted separately and returned
            // with the list.
            return new RetourAvecErreur<List<string>>(retour.Retour.ToList(), retour.Erreur.ToRetour());
        }

        public RetourAvecErreur SupprimerETL(string nomETL, string identifiant, int niveauHeritage)
        {
            return persistanceClient.SupprimerETL(new SupprimerETLRequest()
            {
                NomETL = nomETL,
                IdentifiantETL = identifiant,
                NiveauHeritage = niveauHeritage
            }).ToRetour();
        }

        public RetourAvecErreur RenommerETL(string ancienNom, string nouveauNom, string identifiant)
        {
            return persistanceClient.RenommerETL(new RenommerETLRequest()
            {
                AncienNom = ancienNom,
                NouveauNom = nouveauNom,
                IdentifiantETL = identifiant
            }).ToRetour();
        }

        /// <summary>
        /// isAjout is passed to the server unchanged so it can tell a new schedule from an update
        /// of an existing one.
        /// </summary>
        public RetourAvecErreur EnregistrerProgrammation(string nom, string identifiant, GroupePersistantBinaire groupe, EnumTypeStockageFichier typeStockageMySystem, bool isAjout, Jeton jeton, int niveauHeritage)
        {
            return persistanceClient.EnregistrerProgrammation(new EnregistrerProgrammationRequest()
            {
                Nom = nom,
                Identifiant = identifiant,
                Groupe = groupe.ToProto(),
                TypeStockageFichier = typeStockageMySystem.ToProto(),
                IsAjout = isAjout,
                Jeton = jeton.ToProto(),
                NiveauHeritage = niveauHeritage
            }).ToRetour();
        }

        public RetourAvecErreur EnregistrerProgrammationExecution(string nom, GroupePersistantBinaire groupe)
        {
            return persistanceClient.EnregistrerProgrammationExecution(new EnregistrerProgrammationExecutionRequest()
            {
                Nom = nom,
                Groupe = groupe.ToProto()
            }).ToRetour();
        }

        public RetourAvecErreur RenommerProgrammation(string ancienNom, string nouveauNom, string identifiant)
        {
            return persistanceClient.RenommerProgrammation(new RenommerProgrammationRequest()
            {
                AncienNom = ancienNom,
                NouveauNom = nouveauNom,
                Identifiant = identifiant
            }).ToRetour();
        }

        public RetourAvecErreur<GroupePersistantBinaire> ChargerProgrammation(string nomProgrammation, int niveauHeritage)
        {
            return persistanceClient.ChargerProgrammation(new ChargerProgrammationRequest()
            {
                NomProgrammation = nomProgrammation,
                NiveauHeritage = niveauHeritage
            }).ToRetour();
        }

        public RetourAvecErreur<List<string>> RecupererNomsProgrammations()
        {
            var retour = persistanceClient.RecupererNomsProgrammations(new Empty());
            // Same copy pattern as RecupererNomsETLs: a fresh List plus the converted error.
            return new RetourAvecErreur<List<string>>(retour.Retour.ToList(), retour.Erreur.ToRetour());
        }


        public RetourAvecErreur SupprimerProgrammation(string nom, string identifiant, Jeton jeton, int niveauHeritage)
        {
            return persistanceClient.SupprimerProgrammation(new SupprimerProgrammationRequest()
            {
                Nom = nom,
                Identifiant = identifiant,
                Jeton = jeton.ToProto(),
                NiveauHeritage = niveauHeritage
            }).ToRetour();
        }

        /// <summary>
        /// Sends both the item content (groupe) and its rights (droit). Each is converted on its
        /// own, and a null for either depends on how ToProto handles it.
        /// </summary>
        public RetourAvecErreur AjouterItemProjet(EnumItemProjetType itemProjetType, string id, string idParent, Jeton jetonModificateur, GroupePersistantBinaire groupe, GroupePersistantBinaire droit)
        {
            return persistanceClient.AjouterItemProjet(new AjouterItemProjetRequest()
            {
                Type = itemProjetType.ToProto(), 
                Jeton = jetonModificateur.ToProto(),
                IdItem = id,
                IdParent = idParent,
                Groupe = groupe.ToProto(),
                Droit = droit.ToProto()

            }).ToRetour();
        }

        /// <summary>
        /// Locks a project item for the holder of jetonModificateur. Deciding whether the lock is
        /// granted is left to the server, and its answer comes back in the returned error.
        /// </summary>
        public RetourAvecErreur VerrouillerItem(string idItem, Jeton jetonModificateur)
        {
            return persistanceClient.VerrouillerItem(new VerrouillerItemRequest()
            {
                IdItem = idItem,
                Jeton = jetonModificateur.ToProto()
            }).ToRetour();
        }

        /// <summary>
        /// Async version of VerrouillerItem. It sends the same request and awaits the reply before
        /// converting it, so the caller's thread is not blocked during the round trip.
        /// </summary>
        public async Task<RetourAvecErreur> VerrouillerItemAsync(string idItem, Jeton jetonModificateur)
        {
            var retourProto = await persistanceClient.VerrouillerItemAsync(new VerrouillerItemRequest()
            {
                IdItem = idItem,
                Jeton = jetonModificateur.ToProto()
            });
            return retourProto.ToRetour();
        }

        public RetourAvecErreur DeverrouillerItem(string idItem, Jeton jetonModificateur)
        {
            return persistanceClient.DeverrouillerItem(new DeverrouillerItemRequest()
            {
                IdItem = idItem,
                Jeton = jetonModificateur.ToProto()
            }).ToRetour();
        }

        /// <summary>
        /// Async version of DeverrouillerItem, with the same await-then-convert order as
        /// VerrouillerItemAsync.
        /// </summary>
        public async Task<RetourAvecErreur> DeverrouillerItemAsync(string idItem, Jeton jetonModificateur)
        {
            var retourProto = await persistanceClient.DeverrouillerItemAsync(new DeverrouillerItemRequest()
            {
                IdItem = idItem,
                Jeton = jetonModificateur.ToProto()
            });
            return retourProto.ToRetour();
        }

        public RetourAvecErreur RenommerItem(string idItem, string nom, Jeton jetonModificateur)
        {
            return persistanceClient.RenommerItem(new RenommerItemRequest()
            {
                IdItem = idItem,
                Nom = nom,
                Jeton = jetonModificateur.ToProto()
            }).ToRetour();
        }

        public RetourAvecErreur<Dictionary<string, Jeton>> GetItemsProjetVerrouilledCollaboratif()
        {
            var retourProto = persistanceClient.GetItemsProjetVerrouilledCollaboratif(new Empty());

            // A proto map cannot hold duplicate keys, so ToDictionary cannot throw for a repeated
            // item id here. Each jeton is converted one by one.
            return new RetourAvecErreur<Dictionary<string, Jeton>>(retourProto.Retour.ToDictionary(x => x.Key, x => x.Value.ToJeton()), retourProto.Erreur.ToRetour());
        }

        public RetourAvecErreur<List<Jeton>> GetVerrouilleursCollaboratif(string nomProjet)
        {
            var retourProto = persistanceClient.GetVerrouilleursCollaboratif(new GetVerrouilleursCollaboratifRequest()
            {
                NomProjet = nomProjet
            });

            switch (retourProto.RetourCase)
            {
                case GetVerrouilleursCollaboratifResponse.RetourOneofCase.ListeJeton:
                    // The response is a oneof. When ListeJeton is set, each proto jeton is
                    // converted and the result carries no error. An empty list is still a success.
                    return new RetourAvecErreur<List<Jeton>>(retourProto.ListeJeton.Liste.Select(x => x.ToJeton()).ToList());
                case GetVerrouilleursCollaboratifResponse.RetourOneofCase.Erreur:
                    // When Erreur is set, only the error is converted and the list value stays at
                    // its default.
                    return retourProto.Erreur.ToRetour<List<Jeton>>();
                // RetourCase None, or a case added to the proto later, has no mapping here and
                // throws instead of returning an empty or default result.
                default:
                    throw new InterneException("Règle de conversion manquante");
            }
        }

        public RetourAvecErreur VerrouillerModelesPublied(Jeton jeton)
        {
            // The Jeton proto is sent directly as the request message, with no wrapper request
            // type.
            return persistanceClient.VerrouillerModelesPublied(jeton.ToProto()).ToRetour();
        }

        public RetourAvecErreur DeverrouillerModelesPublied(Jeton jeton)
        {
            return persistanceClient.DeverrouillerModelesPublied(jeton.ToProto()).ToRetour();
        }

        public RetourAvecErreur<Tuple<bool, Jeton>> IsModelesPubliedVerrouilled()
        {
	        var retourProto = persistanceClient.IsModelesPubliedVerrouilled(new Empty());
            // Jeton is a message field, so it can be absent on the wire, and the null-conditional
            // gives a null Jeton in the tuple. Retour itself is read without a check, so the
            // server must always fill it.
            return new RetourAvecErreur<Tuple<bool, Jeton>>(new Tuple<bool, Jeton>(retourProto.Retour.Bool, retourProto.Retour.Jeton?.ToJeton()), retourProto.Erreur.ToRetour());
        }

        public RetourAvecErreur IsFichierExiste(string dossier, string cheminFichier, EnumEmplacementFichier emplacement, GroupePersistantBinaire gpIdentifiantConnexion)
        {
            return persistanceClient.IsFichierExiste(new IsFichierExisteRequest()
            {
                Dossier = dossier,
                CheminFichier = cheminFichier,
                Emplacement = emplacement.ToProto(),
                GpIdentifiantConnexion = gpIdentifiantConnexion.ToProto()
            }).ToRetour();
        }

        public RetourAvecErreur IsCheminValide(string chemin, GroupePersistantBinaire gpIdentifiantConnexion)
        {
            return persistanceClient.IsCheminValide(new IsCheminValideRequest()
            {
                Chemin = chemin,
                GpIdentifiantConnexion = gpIdentifiantConnexion.ToProto()
            }).ToRetour();
        }

        public RetourAvecErreur IsConsoFichierExiste(string dossier, string masque, GroupePersistantBinaire gpIdentifiantConnexion)
        {
            return persistanceClient.IsConsoFichierExiste(new IsConsoFichierExisteRequest()
            {
                Dossier = dossier,
                Masque = masque,
                GpIdentifiantConnexion = gpIdentifiantConnexion.ToProto()
            }).ToRetour();
        }

        public RetourAvecErreur<List<GroupePersistantBinaire>> ListerFichiersServeur(string dossierServeur, GroupePersistantBinaire gpIdentifiantConnexion, string cheminRelatif)
        {
            return persistanceClient.ListerFichiersServeur(new ListerFichiersServeurRequest()
            {
                DossierServeur = dossierServeur,
                CheminRelatif = cheminRelatif,
                GpIdentifiantConnexion = gpIdentifiantConnexion.ToProto()
            }).ToRetour();
        }
        public RetourAvecErreur<List<GroupePersistantBinaire>> ListerDossiersDashboards(GroupePersistantBinaire gpIdentifiantConnexion, string cheminRelatif)
        {
            return persistanceClient.ListerDossiersDashboards(new ListerDossiersDashboardsRequest()
            {
                CheminRelatif = cheminRelatif,
                GpIdentifiantConnexion = gpIdentifiantConnexion.ToProto()
            }).ToRetour();
        }
        /// <summary>
        /// The boolean comes from the server and is wrapped together with any error by ToRetour.
        /// </summary>
        public RetourAvecErreur<bool> IsGestionUtilisateurPink()
        {
            return persistanceClient.IsGestionUtilisateurPink(new Empty()).ToRetour();
        }

#if DOUBLON
        public async Task<RetourAvecErreur<List<ClasseurDTO>>> RetrouverAlertesAsync(string nomDiffusion, List<string> fichiersExcel, GroupePersistantBinaire gpIdentifiantConnexion)
        {
            var request = new RetrouverAlertes2ParamsRequest()
            {
                NomDiffusion = nomDiffusion,
                FichierExcel =
                {
                    fichiersExcel
                },
                GpIdentifiantConnexion = gpIdentifiantConnexion.ToProto()
            };

            var response = await persistanceClient.RetrouverAlertes2ParamsAsync(request);

            // The error and list wrapping is done by ToRetour, and Convert is applied to each
            // ClasseurDTOProto in Retour. Convert is declared below but can be used here because
            // local functions are hoisted.
            return response.Retour.ToRetour(Convert);

            // Local function so it can read the enclosing response: every converted ClasseurDTO
            // takes ToutesAlertes from the outer response, not from its own proto item, so the
            // flag is the same for all entries.
            ClasseurDTO Convert(ClasseurDTOProto classeurDtoProto)
            {
                return new ClasseurDTO()
                {
                    Classeurs = classeurDtoProto.Classeurs.ToList(),
                    GpClasseurs = classeurDtoProto.GpClasseurs.ToProto(GroupePersistantBinaire.Naming),
                    GpCellules = classeurDtoProto.GpCellules.ToProto(c => c.ToGroupePersistantBinaire(GroupePersistantBinaire.Naming)),
                    ToutesAlertes = response.ToutesAlertes,
                };
            }
        }
#endif

        public async Task<RetourAvecErreur> TesterAlerteAsync(string nom, string classeur, string feuille, string cellule, GroupePersistantBinaire gpIdentifiantConnexion)
        {
            var request = new TesterAlerteRequest
            {
                FichierCode = nom,
                ClasseurLib = classeur,
                FeuilleLib = feuille,
                CelluleLib = cellule,
                ModeMySystem = false, // Car on n'a pas besoin de la liste de fichiers, uniquement pour les Ds
                GpIdentifiantConnexion = gpIdentifiantConnexion.ToProto(),
            };

            var response = await persistanceClient.TesterAlerteAsync(request);

            return response.ToRetour();
		}

        public RetourAvecErreur<EnumVersionProjet> GetVersionProjet()
        {
            var response = persistanceClient.GetVersionProjet(new Empty());
            switch (response.RetourCase)
            {
                case GetVersionProjetResponse.RetourOneofCase.Version:
                    // Only Gray and Pink are mapped. Any other enum value, including one the
                    // server adds later, throws InterneException rather than falling back to a
                    // default version.
                    return response.Version switch
                    {
                        EnumVersionProjetProto.Gray => new RetourAvecErreur<EnumVersionProjet>(EnumVersionProjet.Gray),
                        EnumVersionProjetProto.Pink => new RetourAvecErreur<EnumVersionProjet>(EnumVersionProjet.Pink),
                        _ => throw new InterneException("Règle de conversion manquante")
                    };
                case GetVersionProjetResponse.RetourOneofCase.Erreur:
                    return response.Erreur.ToRetour<EnumVersionProjet>();
                // Reached when the oneof is unset (None). A missing version is treated as a
                // conversion failure, not as an error result.
                default:
                    throw new InterneException("Règle de conversion manquante");
            }
        }

        public RetourAvecErreur CopierFichiersDonneesPourModeleFichier(string nomDossierDataUniqueSource, string nomDossierDataUniqueDest)
        {
            return persistanceClient.CopierFichiersDonneesPourModeleFichier(new CopierFichiersDonneesPourModeleFichierRequest()
            {
                NomDossierDataUniqueSource = nomDossierDataUniqueSource,
                NomDossierDataUniqueDest = nomDossierDataUniqueDest
            }).ToRetour();
        }

        /// <summary>
        /// Uses the AjouterDiffusionPersistanceMySystem RPC, not a call named AjouterDiffusion.
        /// isDossier marks the entry as a folder rather than a distribution.
        /// </summary>
        public RetourAvecErreur AjouterDiffusion(EnumTypeDiffusion typeDiffusion, bool isDossier, string id, string idParent,
            Jeton jetonModificateur, GroupePersistantBinaire groupe)
        {
            return persistanceClient.AjouterDiffusionPersistanceMySystem(new AjouterDiffusionPersistanceMySystemRequest()
            {
                TypeDiffusion = typeDiffusion.ToProto(),
                IsDossier = isDossier,
                Id = id,
                IdParent = idParent,
                Jeton = jetonModificateur.ToProto(),
                Groupe = groupe.ToProto()

            }).ToRetour();
        }

        public RetourAvecErreur VerrouillerDiffusion(string idDiffusion, Jeton jetonModificateur)
        {
            return persistanceClient.VerrouillerDiffusion(new VerrouillerDiffusionRequest()
            {
                IdDiffusion = idDiffusion,
                Jeton = jetonModificateur.ToProto()
            }).ToRetour();
        }

        public RetourAvecErreur DeverrouillerDiffusion(string idDiffusion, Jeton jetonModificateur)
        {
            return persistanceClient.DeverrouillerDiffusion(new DeverrouillerDiffusionRequest()
            {
                IdDiffusion = idDiffusion,
                Jeton = jetonModificateur.ToProto()
            }).ToRetour();
        }

        public RetourAvecErreur VerrouillerDashboard(string idDashboard, Jeton jetonModificateur)
        {
            return persistanceClient.VerrouillerDashboard(new VerrouillerDashboardRequest()
            {
                IdDashboard = idDashboard,
                Jeton = jetonModificateur.ToProto()
            }).ToRetour();
        }

        public RetourAvecErreur DeverrouillerDashboard(string idDashboard, Jeton jetonModificateur)
        {
            return persistanceClient.DeverrouillerDashboard(new DeverrouillerDashboardRequest()
            {
                IdDashboard = idDashboard,
                Jeton = jetonModificateur.ToProto()
            }).ToRetour();
        }
    }
}
