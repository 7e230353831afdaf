/*
 * Keeps one listing option, whether the search panel is shown, in step across load, save and copy.
 * Charger resets it to false, then reads and removes its key from the group. Enregistrer writes it
 * with false as the default, and Copy takes it from another instance.
 */
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyCore.FW.Classe;
using MyException.FW.Classe;

namespace VelmeRex.BI.Classe;

[ClasseAutomatized(Cle = "CenterListingProp")]
public sealed class ProprieteListingCenter : ICopyable, MyPersistance.FW.Persistance.Interface.IEnregistrable
{
	internal ProprieteListingCenter()
	{
		InitProp();
	}

	[ProprieteAutomatized(Cle = "IsDisplaySearchPanel", ValeurParDefaut = false)]
	public bool IsAfficherRecherche { get; set; }

	public ICopyable CreerInstance()
	{
		return new ProprieteListingCenter();
	}

	public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
	{
		// Resets first, so a missing key leaves false rather than an earlier value.
		InitProp();

		RetourAvecListErreur res = new();

		IsAfficherRecherche = groupe.GetProprieteAndRemove(Mybi.Const.PropEnregCenterListgPopup_IsAfficherRecherche, null, false, null);

		return res;
	}

	public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
	{
		groupe.AjouterValeur(IsAfficherRecherche, Mybi.Const.PropEnregCenterListgPopup_IsAfficherRecherche, false);
	}

	public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
	{
		// Any other source type throws before anything changes.
		if (elementACopier is not ProprieteListingCenter elementSource)
		{
			throw new InterneException(string.Format(Mybi.Const.CopieCaPropertyDifferent, elementACopier.GetType(), GetType()));
		}

		IsAfficherRecherche = elementSource.IsAfficherRecherche;
	}

	private void InitProp()
	{
		// Must match ValeurParDefaut and the false passed in Charger and Enregistrer.
		IsAfficherRecherche = false;
	}

	#region EnregistrementPar-defaut-
	public string Cle => Mybi.Const.CleCenterListingProp;
	#endregion
}
