/*
 * Describes a CSV layout for user groups: a group-name column followed by one column per UNIQUEID
 * attribute from the list given to the constructor. It turns each group into that row's cells, and
 * StructureCsvBase reads GetStructure for labels and positions and calls GetValeur once per
 * column.
 */
using MyKernel.BI.BI.Classe;
using MyResource.BI;
using MyTranslation.FW;
using System.Collections.Generic;
using System.Linq;

namespace MyAdministrator.BI.Classe;


public sealed class StructureAttributGroupeProjet : StructureCsvBase<MyKernel.BI.Securite.Classe.UtilisateurGroupe>
{
	private readonly List<Attribut> _attributs;

	public StructureAttributGroupeProjet(List<Attribut> attributs)
	{
		_attributs = attributs;
	}


	private static readonly ColonneCsv _Nom = new ColonneCsv(0, Ressource.Groupe, Traduction.rs_ExempleGroupe, MyKernel.BI.BI.MyEnum.EnumChamp.Texte, string.Empty);

	internal static ColonneCsv GetGroupColumn()
	{
		return _Nom;
	}

	public override IReadOnlyList<ColonneCsv> GetStructure()
	{
		var liste = new List<ColonneCsv>
		{
			GetGroupColumn()
		};
		// Attribute columns take indexes 1, 2 and on, so UNIQUEID attributes A and B give group at
		// 0, A at 1 and B at 2; attributes of other types get no column.
		int index = 0;
		foreach (Attribut attribut in _attributs.Where(q => q.Type == MyKernel.BI.BI.MyEnum.EnumChamp.UNIQUEID))
		{
			index++;
			liste.Add(new ColonneCsv(index, attribut.Nom, string.Empty, MyKernel.BI.BI.MyEnum.EnumChamp.Texte, string.Empty));
		}
		return liste;
	}

	protected override (string Valeur, bool IsFailed) GetValeur(ColonneCsv colonne, MyKernel.BI.Securite.Classe.UtilisateurGroupe objet)
	{
		if (colonne.GetIndex() == 0)
		{
			return (objet.Nom, false);
		}

		var attribut = new Attribut(colonne.Libelle);

		if (objet.Attributs.TryGetValue(attribut, out List<ValeurAttribut>? valeurs))
		{
			if (valeurs.Count > 0)
			{
				// Values are joined by Ressource.SeparateurValeur and wrapped in
				// Ressource.DelimiteurValeur, and only this branch sets the second item to true.
				return (Ressource.DelimiteurValeur + string.Join(Ressource.SeparateurValeur, valeurs.Select(q => q.Valeur)) + Ressource.DelimiteurValeur, true);
			}
			return (string.Empty, false);
		}
		return (string.Empty, false);
	}

	public override bool IsObligatoire(ColonneCsv colonne, List<string> splittedLigne, MyAdministrator.BI.MyEnum.EnumTypeImport typeImport)
	{
		return colonne.GetIndex() == GetGroupColumn().GetIndex() && string.IsNullOrEmpty(splittedLigne[GetGroupColumn().GetIndex()]);
	}

	public override bool IsMiseAJourPossible => false;
}
