using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.MonitorScore.Persistance.Classe;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.RPC.Client.Converters;
using MyPersistance.FW.Persistance.Classe;
using TelbeZa.RPC;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using MyIdentity.Service.Converters;
using MyKernel.BI.Persistance.MyEnum;
using Empty = TelbeZa.RPC.Empty;

namespace MyKernel.RPC.Client
{
	public sealed partial class ServicePersistanceMySystemGRPC : IPersistanceMySystemSimple, IGrpcPersistanceService
	{
		public RetourAvecErreur<Dictionary<string, List<ImpactEtDependanceItemImpacted>>> GetImpactEtDependanceModeles(IEnumerable<string> identifiantModeles)
		{
			// Every model identifier goes in one request, so the server computes all impacts in a
			// single round trip.
			GetImpactEtDependanceModelesResponse res = persistanceClient.GetImpactEtDependanceModeles(new GetImpactEtDependanceModelesRequest
			{
				IdentifiantModeles = { identifiantModeles }
			});
			// The reply is a oneof: exactly one of value or error is set. A case the client does
			// not know, including an unset reply, is treated as an internal fault.
			switch (res.RetourCase)
			{
				case GetImpactEtDependanceModelesResponse.RetourOneofCase.Valeur:
					ItemsImpactedParModeleProto itemsImpactedParModeleProto = res.Valeur;
					Dictionary<string, List<ImpactEtDependanceItemImpacted>> dictItems = new();
					foreach (ItemsImpactedDUnModeleProto itemsImpactedDUnModeleProto in itemsImpactedParModeleProto.ItemsImpactedParCleModele)
					{
						// Assigning by key means a model identifier repeated in the reply keeps
						// only its last list of impacted items instead of throwing.
						dictItems[itemsImpactedDUnModeleProto.IdentifiantModele] = itemsImpactedDUnModeleProto.ItemsImpacted
							.Select(i => i.ToImpactEtDependanceItemImpacted())
							.ToList();
					}
					// Built as a success with no error text, since the server sent a value.
					return new RetourAvecErreur<Dictionary<string,List<ImpactEtDependanceItemImpacted>>>(dictItems, true,(string)null,(string)null,false,(string)null);
				case GetImpactEtDependanceModelesResponse.RetourOneofCase.Erreur:
					return res.Erreur.ToRetour<Dictionary<string, List<ImpactEtDependanceItemImpacted>>>();
				default:
					throw new InterneException("unknown case for RetourOneofCase");
			}
		}

		public RetourAvecErreur<ImpactEtDependanceAnalyseDetail> GetImpactEtDependanceDetail(ImpactEtDependanceAnalyseDetailParametres parametres)
		{
			var res = persistanceClient.GetImpactEtDependanceDetail(new GetImpactEtDependanceDetailRequest()
			{
				Parametres = new ImpactEtDependanceAnalyseDetailParametresProto()
				{
					IdChamps = { parametres.IdChamps.Select(i => i.ToCleChampProto()) },
					DepuisLe = Timestamp.FromDateTime(parametres.DepuisLe.ToUniversalTime()),
					IdsDiffusions = { parametres.IdsDiffusions },
					IdsTableauxDeBord = { parametres.IdsTableauxDeBord }
				}
			});
			switch (res.RetourCase)
			{
				case GetImpactEtDependanceDetailResponse.RetourOneofCase.Valeur:
					var valeur = res.Valeur;
					var detailsTableauxDeBord = valeur.DetailsTableauDeBord.Select(d => d.ToDetailTableauDeBord()).ToList();
					var detailsDiffusion = valeur.DetailsDiffusion.Select(d => d.ToImpactEtDependanceDetailDiffusion()).ToList();
					var detailsClasseurs = valeur.DetailsClasseur.Select(d => d.ToClasseurImpacteDetail()).ToList();
					var analyse = new ImpactEtDependanceAnalyseDetail(detailsTableauxDeBord, detailsDiffusion, detailsClasseurs);
					return new RetourAvecErreur<ImpactEtDependanceAnalyseDetail>(analyse,true,(string)null,(string)null,false,(string)null);
				case GetImpactEtDependanceDetailResponse.RetourOneofCase.Erreur:
					return res.Erreur.ToRetour<ImpactEtDependanceAnalyseDetail>();
				default:
					throw new InterneException("unknown case for RetourOneofCase");
			}
		}

		public Task<List<RetourAvecErreur>> ActualiserTokensConnexions(string nomProjet)
		{
			// The call is made synchronously and its result wrapped in a completed task, so the
			// caller's thread is blocked until the server replies.
			return Task.FromResult(persistanceClient.ActualiserTokensConnexions(new NomProjetProtoRequest() { Nom = nomProjet }).ToList());
		}

		public RetourAvecErreur VerifierObsolescenceElements(string nomProjet)
		{
			return persistanceClient.VerifierObsolescenceElements(new NomProjetProtoRequest() { Nom = nomProjet }).ToRetour();
		}

		public RetourAvecErreur<GroupePersistantBinaire> GetFichierConfigExport()
		{
			return persistanceClient.GetFichierConfigExport(new Empty()).ToRetour();
		}

		public RetourAvecErreur EnregistrerAttribut(string nom, GroupePersistantBinaire groupe, EnumTypeStockageFichier typeStockageMySystem, int niveauHeritage)
		{
			// The inheritance level is passed through unchanged; the same level must be given to
			// ChargerAttribut to read the value back.
			return persistanceClient.EnregistrerAttribut(new EnregistrerAttributRequest() { NomAttribut = nom, Groupe = groupe.ToProto(), TypeStockageFichier = typeStockageMySystem.ToProto(), NiveauHeritage = niveauHeritage }).ToRetour();
		}

		public RetourAvecErreur ExporterFichierDiffused(string fichierSource, string cheminRel)
		{
			// This maps onto the ExporterFichierSource call; the remote name differs from the
			// method name.
			return persistanceClient.ExporterFichierSource(new ExporterFichierSourceRequest()
			{
				FichierSource = fichierSource,
				CheminRel = cheminRel
			}).ToRetour();
		}

		public RetourAvecErreur ImporterFichierDiffused(string cheminDossierMessenger, string cheminRel, string nomFichier)
		{
			return persistanceClient.ImporterFichierDiffused(new ImporterFichierDiffusedRequest()
			{
				CheminDossierMessenger = cheminDossierMessenger,
				CheminRel = cheminRel,
				NomFichier = nomFichier
			}).ToRetour();
		}

		public RetourAvecErreur<List<string>> RecupererNomsAttributs()
		{
			RecupererNomsAttributsResponse response = persistanceClient.RecupererNomsAttributs(new Empty());
			// The list and the error are read separately from the reply, so the result carries the
			// names even when an error is also present; an empty reply gives an empty list.
			return new RetourAvecErreur<List<string>>(response.Retour.ToList(),response.Erreur.ToRetour());
		}
		public RetourAvecErreur<GroupePersistantBinaire> ChargerAttribut(string nomAttribut, int niveauHeritage)
		{
			return  persistanceClient.ChargerAttribut(new ChargerAttributRequest() { NomAttribut = nomAttribut, NiveauHeritage =  niveauHeritage}).ToRetour();
		}

		#region Synchronisation Serveur - Client
		public async Task<RetourAvecErreur> PurgeLog()
		{
			// Awaited, so a transport failure surfaces as an RpcException from the task rather
			// than as an error inside the result.
			RetourAvecErreurProto proto = await persistanceClient.PurgeLogAsync(new Empty());
			return proto.ToRetour();
		}

		#endregion
		public RetourAvecErreur MiseAJourIdentifiantModele(string nomProjet)
		{
			return persistanceClient.MiseAJourIdentifiantModele(new NomProjetProtoRequest { Nom = nomProjet }).ToRetour();
		}

		public RetourAvecErreur<bool> GetModelsToUpdate(string nomProjet)
		{
			return persistanceClient.GetModelsToUpdate(new NomProjetProtoRequest { Nom = nomProjet }).ToRetour();
		}

		public RetourAvecErreur DeclarerFinImportExtension(string nomNomProjet, Jeton jetonModificateur)
		{
			return persistanceClient.DeclarerFinImportExtension(new DeclarerFinImportExtensionRequest
			{
				NomProjet = nomNomProjet,
				JetonModificateur = jetonModificateur.ToProto()
			}).ToRetour();
		}

		public RetourAvecErreur DeclarerFinSuppressionExtension(string nomNomProjet, Jeton jetonModificateur)
		{
			return persistanceClient.DeclarerFinSuppressionExtension(new DeclarerFinSuppressionExtensionRequest
			{
				NomProjet = nomNomProjet,
				JetonModificateur = jetonModificateur.ToProto()
			}).ToRetour();
		}

		/// <summary>
		/// The connection identifier is sent as a persisted binary group, so the server tests the
		/// alert against that connection rather than the client's.
		/// </summary>
		public async Task<RetourAvecErreur> TesterAlerte(string nom, string classeur, string feuille, string cellule,GroupePersistantBinaire gpIdentifiantConnexion)
		{
			var proto = await persistanceClient.TesterAlerteAsync(new TesterAlerteRequest()
			{
				Nom = nom,
				Classeur = classeur,
				Feuille = feuille,
				Cellule = cellule,
				GpIdentifiantConnexion = gpIdentifiantConnexion.ToProto()
			});

			return proto.ToRetour();

		}

#if DOUBLON
		public async Task<RetourAvecErreur> DeverrouillerItem(string idItem, Jeton jeton)
		{
			RetourAvecErreurProto proto = await persistanceClient.DeverrouillerItemAsync(new DeverrouillerItemRequest { IdItem = idItem, Jeton = jeton.ToProto() });
			return proto.ToRetour();
		}
#endif

        public async Task<RetourAvecErreur> EnregistrerPalettesProjet(GroupePersistantBinaire palettesManager, GroupePersistantBinaire themeProjet, Jeton jetonModificateur)
        {
            var proto = await persistanceClient.EnregistrerPalettesProjetAsync(new EnregistrerPalettesProjetProtoRequest
            {
                PalettesManager = palettesManager.ToProto(),
                ThemeProjet = themeProjet.ToProto(),
                JetonModificateur = jetonModificateur.ToProto()
            });
            return proto.ToRetour();
        }
		/// <summary>
		/// Both groups are returned only when the server sent both; if either is missing the result
		/// holds (null, null), so a caller never gets one palette part without the other.
		/// </summary>
		public async Task<RetourAvecErreur<(GroupePersistantBinaire?, GroupePersistantBinaire?)>> ChargerPalettesProjet()
		{
			var proto = await persistanceClient.ChargerPalettesProjetAsync(new Empty());
			// The result is built without reading any error from the reply, so a reply lacking
			// either group reads the same as having nothing stored.
			return proto.GpPalettesManager!= null && proto.GpThemeProjet!=null? new(
				(proto.GpPalettesManager!.ToGroupePersistantBinaire(),
				proto.GpThemeProjet!.ToGroupePersistantBinaire())) : new ((null,null));
		}
	}
}
