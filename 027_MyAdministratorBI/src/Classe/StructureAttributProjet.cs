/*
 * Describes a CSV layout for users: Login and Email columns followed by one column per UNIQUEID
 * attribute given to the constructor. It turns a user into that row's cells, and because GetValeur
 * and IsObligatoire pick a column by its index, the indexes set in GetStructure must keep matching
 * the list positions.
 */
using MyKernel.BI.BI.Classe;
using MyResource.BI;
using MyTranslation.FW;
using System.Collections.Generic;
using System.Linq;

namespace MyAdministrator.BI.Classe;


public sealed class StructureAttributProjet : StructureCsvBase<MyKernel.BI.Securite.Classe.Utilisateur>
{
	private readonly List<Attribut> _attributs;

	public StructureAttributProjet(List<Attribut> attributs)
	{
		_attributs = attributs;
	}

	private static readonly ColonneCsv _Login = new ColonneCsv(0, Ressource.Login, Traduction.rs_ExempleString, MyKernel.BI.BI.MyEnum.EnumChamp.Texte, string.Empty);
	private static readonly ColonneCsv _Email = new ColonneCsv(1, Ressource.Email, Traduction.rs_ExempleString, MyKernel.BI.BI.MyEnum.EnumChamp.Texte, string.Empty);

	internal static ColonneCsv GetLoginColumn()
	{
		return _Login;
	}

	internal static ColonneCsv GetEmailColumn()
	{
		return _Email;
	}

	public override IReadOnlyList<ColonneCsv> GetStructure()
	{
		var liste = new List<ColonneCsv>
		{
			GetLoginColumn(),
			GetEmailColumn()
		};
		// Starts at 1 and is raised before use, so attributes A and B give Login 0, Email 1, A 2
		// and B 3.
		int index = 1;
		foreach (Attribut attribut in _attributs.Where(q => q.Type == MyKernel.BI.BI.MyEnum.EnumChamp.UNIQUEID))
		{
			index++;
			liste.Add(new ColonneCsv(index, attribut.Nom, string.Empty, MyKernel.BI.BI.MyEnum.EnumChamp.Texte, string.Empty));
		}
		return liste;
	}

	protected override (string Valeur, bool IsFailed) GetValeur(ColonneCsv colonne, MyKernel.BI.Securite.Classe.Utilisateur objet)
	{
		switch (colonne.GetIndex())
		{
			case 0:
				return (objet.Login, false);
			case 1:
				return (objet.Email, false);
			default:
				// The key is rebuilt from the column label alone, so a value is found only when it
				// matches the Attribut stored in objet.Attributs; a missing key or an empty list
				// yields an empty cell.
				var attribut = new Attribut(colonne.Libelle);

				if (objet.Attributs.TryGetValue(attribut, out List<ValeurAttribut>? valeurs))
				{
					if (valeurs.Count > 0)
					{
						return (Ressource.DelimiteurValeur + string.Join(Ressource.SeparateurValeur, valeurs.Select(q => q.Valeur)) + Ressource.DelimiteurValeur, true);
					}
					return (string.Empty, false);
				}
				return (string.Empty, false);
		}
	}

	public override bool IsObligatoire(ColonneCsv colonne, List<string> splittedLigne, MyAdministrator.BI.MyEnum.EnumTypeImport typeImport)
	{
		switch (colonne.GetIndex())
		{
			case 0:
				return false;
			case 1:
				// Email is required only when the Login cell is empty, so each line needs at least
				// one of the two.
				return string.IsNullOrEmpty(splittedLigne[GetLoginColumn().GetIndex()]);
			case 2:
				return false;
			default:
				return false;
		}
	}

	public override bool IsMiseAJourPossible => false;
}
