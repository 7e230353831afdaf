using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;

namespace MyKernel.BI.BI.Classe
{
	public abstract partial class ChampBase
	{
		/// <summary>
		/// Crée le champ qu'un groupe enregistré décrit : un groupe de champs si le groupe porte la clé des groupes de
		/// champs, sinon un champ conso pour un modèle conso, sinon un champ. Le contenu est lu ensuite par Charger.
		/// </summary>
		internal static ChampBase CreerChampBase(GroupePersistantDico groupe, IChampOwner owner, bool isConso)
		{
			var champGroupe = new ChampGroupe(owner);
			if (groupe.Cle == champGroupe.Cle)
			{
				return champGroupe;
			}

			return isConso ? new ChampConso(owner) : new Champ(owner);
		}
	}
}
