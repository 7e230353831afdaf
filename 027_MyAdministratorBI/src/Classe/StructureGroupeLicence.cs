/*
 * Describes the CSV layout for system groups: a name column and six boolean licence columns, each
 * filled by asking the group whether it belongs to one licence category. One shared instance
 * serves all callers through Singleton, and IsMiseAJourPossible is true for this layout, unlike
 * the project layouts.
 */
using MyKernel.BI.BI.MyEnum;
using MyResource.BI;
using MyTranslation.FW;
using System.Collections.Generic;

namespace MyAdministrator.BI.Classe;


public sealed class StructureGroupeLicence : StructureCsvBase<MyIdentity.BI.Classe.GroupeSysteme>
{
	/// <summary>
	/// The private constructor keeps this the only instance, so every caller shares the same static
	/// columns.
	/// </summary>
	public static StructureGroupeLicence Singleton { get; } = new StructureGroupeLicence();

	private StructureGroupeLicence()
	{
	}

	/// <summary>
	/// Required on every line; the six boolean columns default to Ressource.ValeurFalse, so an
	/// empty cell becomes false in NormalizeValues.
	/// </summary>
	private static readonly ColonneCsv _Nom = new ColonneCsv(0, Ressource.NomGroupe, Traduction.rs_ExempleString, EnumChamp.Texte, string.Empty);
	private static readonly ColonneCsv _Standard = new ColonneCsv(1, Ressource.Standard, Traduction.rs_ExempleBooleen, EnumChamp.Booleen, Ressource.ValeurFalse);
	private static readonly ColonneCsv _Premium = new ColonneCsv(2, Ressource.Premium, Traduction.rs_ExempleBooleen, EnumChamp.Booleen, Ressource.ValeurFalse);
	private static readonly ColonneCsv _Developpeur = new ColonneCsv(3, Ressource.Developpeur, Traduction.rs_ExempleBooleen, EnumChamp.Booleen, Ressource.ValeurFalse);
	private static readonly ColonneCsv _NormalAD = new ColonneCsv(4, Ressource.NormalAD, Traduction.rs_ExempleBooleen, EnumChamp.Booleen, Ressource.ValeurFalse);
	private static readonly ColonneCsv _StandardAD = new ColonneCsv(5, Ressource.StandardAD, Traduction.rs_ExempleBooleen, EnumChamp.Booleen, Ressource.ValeurFalse);
	private static readonly ColonneCsv _PremiumAD = new ColonneCsv(6, Ressource.PremiumAD, Traduction.rs_ExempleBooleen, EnumChamp.Booleen, Ressource.ValeurFalse);

	internal static ColonneCsv GetNameColumn()
	{
		return _Nom;
	}

	/// <summary>
	/// Returns the column labelled Ressource.Standard, which GetValeur fills from the Manager
	/// category; the next two return Premium (Viewer) and Developpeur (Center).
	/// </summary>
	internal static ColonneCsv GetBasicLicenceColumn()
	{
		return _Standard;
	}

	internal static ColonneCsv GetStandardLicenceColumn()
	{
		return _Premium;
	}

	internal static ColonneCsv GetAdvancedLicenceColumn()
	{
		return _Developpeur;
	}

	/// <summary>
	/// The three columns at 4 to 6 check the same Manager, Viewer and Center licences with the
	/// first CategorieSysteme argument set to true instead of false.
	/// </summary>
	internal static ColonneCsv GetBasicGroupLicenceColumn()
	{
		return _NormalAD;
	}

	internal static ColonneCsv GetStandardGroupLicenceColumn()
	{
		return _StandardAD;
	}

	internal static ColonneCsv GetAdvancedGroupLicenceColumn()
	{
		return _PremiumAD;
	}

	public override IReadOnlyList<ColonneCsv> GetStructure()
	{
		return new List<ColonneCsv>
		{
			GetNameColumn(),
			GetBasicLicenceColumn(),
			GetStandardLicenceColumn(),
			GetAdvancedLicenceColumn(),
			GetBasicGroupLicenceColumn(),
			GetStandardGroupLicenceColumn(),
			GetAdvancedGroupLicenceColumn()
		};
	}

	public override bool IsObligatoire(ColonneCsv colonne, List<string> splittedLigne, MyAdministrator.BI.MyEnum.EnumTypeImport typeImport)
	{
		// Only the name column is required, whatever the line holds or the import type.
		return colonne.GetIndex() == GetNameColumn().GetIndex();
	}


	public override bool IsMiseAJourPossible => true;

	protected override (string Valeur, bool IsFailed) GetValeur(ColonneCsv colonne, MyIdentity.BI.Classe.GroupeSysteme objet)
	{
		// Each case builds a new CategorieSysteme and passes the bool from IsGroupeOf through
		// FormatValue, so the cell text comes from the column's own formatting; an index outside 0
		// to 6 gives an empty cell.
		switch (colonne.GetIndex())
		{
			case 0:
				return (colonne.FormatValue(objet.Nom), false);
			case 1:
				return (colonne.FormatValue(objet.IsGroupeOf(new MyIdentity.BI.Classe.CategorieSysteme(false, MyIdentity.BI.MyEnum.EnumLicence.Manager, MyIdentity.BI.MyEnum.EnumInside.Non, null, null))), false);
			case 2:
				return (colonne.FormatValue(objet.IsGroupeOf(new MyIdentity.BI.Classe.CategorieSysteme(false, MyIdentity.BI.MyEnum.EnumLicence.Viewer, MyIdentity.BI.MyEnum.EnumInside.Non, null, null))), false);
			case 3:
				return (colonne.FormatValue(objet.IsGroupeOf(new MyIdentity.BI.Classe.CategorieSysteme(false, MyIdentity.BI.MyEnum.EnumLicence.Center, MyIdentity.BI.MyEnum.EnumInside.Non, null, null))), false);
			case 4:
				return (colonne.FormatValue(objet.IsGroupeOf(new MyIdentity.BI.Classe.CategorieSysteme(true, MyIdentity.BI.MyEnum.EnumLicence.Manager, MyIdentity.BI.MyEnum.EnumInside.Non, null, null))), false);
			case 5:
				return (colonne.FormatValue(objet.IsGroupeOf(new MyIdentity.BI.Classe.CategorieSysteme(true, MyIdentity.BI.MyEnum.EnumLicence.Viewer, MyIdentity.BI.MyEnum.EnumInside.Non, null, null))), false);
			case 6:
				return (colonne.FormatValue(objet.IsGroupeOf(new MyIdentity.BI.Classe.CategorieSysteme(true, MyIdentity.BI.MyEnum.EnumLicence.Center, MyIdentity.BI.MyEnum.EnumInside.Non, null, null))), false);
			default:
				return (string.Empty, false);
		}
	}

}
