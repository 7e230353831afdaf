using System.Collections.Generic;
using System.Threading.Tasks;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.MyEnum;
using MyPersistance.FW.Persistance.Classe;

namespace MyKernel.BI.Service.Persistance
{
	public abstract partial class ServicePersistanceMySystemFichierBase
	{
		/// <summary>
		/// Enregistre la gestion des utilisateurs (les services concrets l'écrivent par niveau d'héritage, voir EnregistrerAvecHeritage).
		/// </summary>
		public abstract RetourAvecErreur EnregistrerUtilisateurs(GestionUtilisateurs utilisateurs, Jeton jeton, bool passerLesValeursBase64, bool modifierMotDePasse);

		/// <summary>
		/// Une persistance fichier ne tient pas de journal d'annulation partagé : rien à consigner.
		/// </summary>
		public Task<RetourAvecErreur> LogUndoRedo(string libelle, Jeton jeton)
		{
			return Task.FromResult(RetourAvecErreur.OperationReussie);
		}

		/// <summary>
		/// Une persistance fichier ne garde pas de cache de projet : rien à vider.
		/// </summary>
		public Task<RetourAvecErreur> ViderCacheProjetAsync()
		{
			return Task.FromResult(RetourAvecErreur.OperationReussie);
		}

		/// <summary>
		/// Un tableau de bord « distant » d'une persistance fichier est le tableau de bord local : il est enregistré localement.
		/// </summary>
		public RetourAvecErreur EnregistrerDashboardDistant(ItemPersistantBinaire groupe, bool isRegenererCacheProjet, Jeton jetonModificateur, bool isEnregistrerAncetre = false)
		{
			return EnregistrerDashboardLocal(groupe);
		}

		/// <summary>
		/// Les alertes des classeurs sont retrouvées par le serveur Messenger ; une persistance fichier n'en retrouve aucune.
		/// </summary>
		public Task<RetourAvecErreur<List<ClasseurDTO>>> RetrouverAlertesAsync(string nomDiffusion, List<string> fichiersExcel, GroupePersistantBinaire gpIdentifiantConnexion)
		{
			return Task.FromResult(RetourAvecErreurHelper.Create(new List<ClasseurDTO>()));
		}

		/// <summary>
		/// Le test d'une alerte est fait par le serveur Messenger : une persistance fichier ne peut pas le faire.
		/// </summary>
		public Task<RetourAvecErreur> TesterAlerteAsync(string nom, string classeur, string feuille, string cellule, GroupePersistantBinaire gpIdentifiantConnexion)
		{
			return Task.FromResult(new RetourAvecErreur(false, string.Format(MyTranslation.FW.Traduction.rs_OperationIndisponible0, nameof(TesterAlerteAsync)), null));
		}
	}
}
