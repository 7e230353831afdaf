/*
 * Describes a CSV layout with one row per user and group pair: the user's Login and Email and the
 * group's name, read from Item1 and Item2 of the tuple. IsMiseAJourPossible is false here.
 */
using MyKernel.BI.BI.MyEnum;
using MyResource.BI;
using MyTranslation.FW;
using System.Collections.Generic;

namespace MyAdministrator.BI.Classe;


public sealed class StructureGroupeProjet : StructureCsvBase<(MyKernel.BI.Securite.Classe.Utilisateur, MyKernel.BI.Securite.Classe.UtilisateurGroupe)>
{
	public static StructureGroupeProjet Singleton { get; } = new StructureGroupeProjet();

	private StructureGroupeProjet()
	{
	}

	/// <summary>
	/// Indexes 0 to 2 must match the list order in GetStructure, since GetValeur and IsObligatoire
	/// switch on them.
	/// </summary>
	private static readonly ColonneCsv _Login = new ColonneCsv(0, Ressource.Login, Traduction.rs_ExempleString, EnumChamp.Texte, string.Empty);
	private static readonly ColonneCsv _Email = new ColonneCsv(1, Ressource.Email, Traduction.rs_ExempleString, EnumChamp.Texte, string.Empty);
	private static readonly ColonneCsv _Nom = new ColonneCsv(2, Ressource.NomGroupe, Traduction.rs_ExempleString, EnumChamp.Texte, string.Empty);

	internal static ColonneCsv GetLoginColumn()
	{
		return _Login;
	}

	internal static ColonneCsv GetEmailColumn()
	{
		return _Email;
	}

	internal static ColonneCsv GetGroupNameColumn()
	{
		return _Nom;
	}

	public override IReadOnlyList<ColonneCsv> GetStructure()
	{
		return new List<ColonneCsv>
		{
			GetLoginColumn(),
			GetEmailColumn(),
			GetGroupNameColumn()
		};
	}

	/// <summary>
	/// Each value goes through the column's FormatValue, and an index beyond 2 gives an empty cell.
	/// </summary>
	protected override (string Valeur, bool IsFailed) GetValeur(ColonneCsv colonne, (MyKernel.BI.Securite.Classe.Utilisateur, MyKernel.BI.Securite.Classe.UtilisateurGroupe) objet)
	{
		switch (colonne.GetIndex())
		{
			case 0:
				return (colonne.FormatValue(objet.Item1.Login), false);
			case 1:
				return (colonne.FormatValue(objet.Item1.Email), false);
			case 2:
				return (colonne.FormatValue(objet.Item2.Nom), false);
			default:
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
				// Email is required only when the Login cell is empty, so a line must identify the
				// user by one of them.
				return string.IsNullOrEmpty(splittedLigne[GetLoginColumn().GetIndex()]);
			case 2:
				// The group name is always required, and so is any index past the three columns.
				return true;
			default:
				return true;
		}
	}

	public override bool IsMiseAJourPossible => false;
}
