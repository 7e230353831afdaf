using System;
using System.Linq;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;

namespace MyKernel.BI.BI.Interface
{
	/// <summary>
	/// Membres que ContainerGenerateurIdentifiantChamp appelle sur ses générateurs de champs : ils se déduisent des
	/// champs de destination du générateur.
	/// </summary>
	public partial interface IChampOwner
	{
		/// <summary>Le générateur peut fournir ses champs.</summary>
		bool EstInititialiser => true;

		/// <summary>Le générateur est une classe de présentation contextuelle (cherchée en premier en recherche locale).</summary>
		bool IsClassePresentationContextuelle => false;

		/// <summary>Champ de destination d'identifiant donné, null s'il n'y en a pas.</summary>
		Champ CreerChampFromIdentifiant(string identifiant) => GetChampDestByIdentifiant<Champ>(identifiant);

		/// <summary>
		/// Champ de destination dont le libellé de formule est libelleTableur ; quand libelle (table ou alias) est donné,
		/// seuls les champs des tables de ce nom ou de cet alias comptent. La recherche précise respecte la casse.
		/// </summary>
		Champ CreerChampFromLibelle(string libelle, string libelleTableur, bool isRecherchePrecise, bool isApproximation)
		{
			var comparaison = isRecherchePrecise ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
			return EnumererChampDest<Champ>()
				.Where(champ => string.IsNullOrEmpty(libelle)
					|| champ.Owner is Table table && (string.Equals(table.Alias, libelle, comparaison) || string.Equals(table.Nom, libelle, comparaison)))
				.FirstOrDefault(champ => string.Equals(champ.LibellePourFormule(this), libelleTableur, comparaison));
		}
	}
}
