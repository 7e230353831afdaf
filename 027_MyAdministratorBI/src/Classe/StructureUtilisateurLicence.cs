/*
 * Describes the CSV layout for system users in fourteen columns: identity fields, an optional
 * password, AD and active flags, six licence flags and a project-creation flag. GetValeur maps a
 * user to each cell, and IsObligatoire decides which cells an import line requires, reading the
 * IsAD cell to do so. The shared Singleton carries the IsExportDesMotsDePasse switch, which
 * GetValeur reads when filling the password column.
 */
using MyKernel.BI.BI.MyEnum;
using MyResource.BI;
using MyTranslation.FW;
using System;
using System.Collections.Generic;

namespace MyAdministrator.BI.Classe;


public sealed class StructureUtilisateurLicence : StructureCsvBase<MyIdentity.BI.Classe.UtilisateurSysteme>
{
	public static StructureUtilisateurLicence Singleton { get; } = new StructureUtilisateurLicence();

	private StructureUtilisateurLicence()
	{
	}

	private static readonly ColonneCsv _Login = new ColonneCsv(0, Ressource.Login, Traduction.rs_ExempleString, EnumChamp.Texte, string.Empty);
	private static readonly ColonneCsv _Nom = new ColonneCsv(1, Ressource.Nom, Traduction.rs_ExempleString, EnumChamp.Texte, string.Empty);
	private static readonly ColonneCsv _Prenom = new ColonneCsv(2, Ressource.Prenom, Traduction.rs_ExempleString, EnumChamp.Texte, string.Empty);
	private static readonly ColonneCsv _Email = new ColonneCsv(3, Ressource.Email, Traduction.rs_ExempleString, EnumChamp.Texte, string.Empty);
	/// <summary>
	/// This is the only column here with a null default, so an empty password cell becomes null
	/// after NormalizeValues rather than an empty string.
	/// </summary>
	private static readonly ColonneCsv _MotDePasse = new ColonneCsv(4, Ressource.MotDePasse, Traduction.rs_ExempleString, EnumChamp.Texte, null);
	private static readonly ColonneCsv _IsAD = new ColonneCsv(5, Ressource.IsAD, Traduction.rs_ExempleBooleen, EnumChamp.Booleen, Ressource.ValeurFalse);
	/// <summary>
	/// Defaults to Ressource.ValeurTrue, so an empty cell marks the user active; the other boolean
	/// columns default to false.
	/// </summary>
	private static readonly ColonneCsv _IsActif = new ColonneCsv(6, Ressource.IsActif, Traduction.rs_ExempleBooleen, EnumChamp.Booleen, Ressource.ValeurTrue);
	private static readonly ColonneCsv _Standard = new ColonneCsv(7, Ressource.Standard, Traduction.rs_ExempleBooleen, EnumChamp.Booleen, Ressource.ValeurFalse);
	private static readonly ColonneCsv _Premium = new ColonneCsv(8, Ressource.Premium, Traduction.rs_ExempleBooleen, EnumChamp.Booleen, Ressource.ValeurFalse);
	private static readonly ColonneCsv _Developpeur = new ColonneCsv(9, Ressource.Developpeur, Traduction.rs_ExempleBooleen, EnumChamp.Booleen, Ressource.ValeurFalse);
	private static readonly ColonneCsv _NormalAD = new ColonneCsv(10, Ressource.NormalAD, Traduction.rs_ExempleBooleen, EnumChamp.Booleen, Ressource.ValeurFalse);
	private static readonly ColonneCsv _StandardAD = new ColonneCsv(11, Ressource.StandardAD, Traduction.rs_ExempleBooleen, EnumChamp.Booleen, Ressource.ValeurFalse);
	private static readonly ColonneCsv _PremiumAD = new ColonneCsv(12, Ressource.PremiumAD, Traduction.rs_ExempleBooleen, EnumChamp.Booleen, Ressource.ValeurFalse);
	private static readonly ColonneCsv _IsCreationProjet = new ColonneCsv(13, Ressource.IsCreationProjet, Traduction.rs_ExempleBooleen, EnumChamp.Booleen, Ressource.ValeurFalse);

	internal static ColonneCsv GetLoginColumn()
	{
		return _Login;
	}

	internal static ColonneCsv GetNameColumn()
	{
		return _Nom;
	}

	internal static ColonneCsv GetFirstNameColumn()
	{
		return _Prenom;
	}

	internal static ColonneCsv GetEmailColumn()
	{
		return _Email;
	}

	internal static ColonneCsv GetPasswordColumn()
	{
		return _MotDePasse;
	}

	internal static ColonneCsv GetIsAdColumn()
	{
		return _IsAD;
	}

	internal static ColonneCsv GetIsActiveColumn()
	{
		return _IsActif;
	}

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

	internal static ColonneCsv GetProjectCreationColumn()
	{
		return _IsCreationProjet;
	}

	/// <summary>
	/// This is instance state on a shared singleton: setting it changes the password column for
	/// every later export through Singleton until it is set back.
	/// </summary>
	public bool IsExportDesMotsDePasse { get; set; } = false;

	public override bool IsObligatoire(ColonneCsv colonne, List<string> splittedLigne, MyAdministrator.BI.MyEnum.EnumTypeImport typeImport)
	{
		switch (colonne.GetIndex())
		{
			// Login is required on every line, for any import type.
			case 0:
				return true;
			case 1:
				// Outside Modification imports, Nom is required only when the IsAD cell equals
				// Ressource.ValeurFalse, ignoring case. If the line went through NormalizeValues,
				// an empty or "." IsAD cell has already become that value and counts too. In
				// Modification imports it is never required.
				if (typeImport != MyAdministrator.BI.MyEnum.EnumTypeImport.Modification)
				{
					return splittedLigne[GetIsAdColumn().GetIndex()].Equals(Ressource.ValeurFalse, StringComparison.OrdinalIgnoreCase);
				}
				return false;
			case 2:
				// Same rule as Nom, applied to Prenom.
				if (typeImport != MyAdministrator.BI.MyEnum.EnumTypeImport.Modification)
				{
					return splittedLigne[GetIsAdColumn().GetIndex()].Equals(Ressource.ValeurFalse, StringComparison.OrdinalIgnoreCase);
				}
				return false;
			default:
				return false;
		}
	}

	public override bool IsMiseAJourPossible => true;

	public override IReadOnlyList<ColonneCsv> GetStructure()
	{
		return new List<ColonneCsv>
		{
			GetLoginColumn(),
			GetNameColumn(),
			GetFirstNameColumn(),
			GetEmailColumn(),
			GetPasswordColumn(),
			GetIsAdColumn(),
			GetIsActiveColumn(),
			GetBasicLicenceColumn(),
			GetStandardLicenceColumn(),
			GetAdvancedLicenceColumn(),
			GetBasicGroupLicenceColumn(),
			GetStandardGroupLicenceColumn(),
			GetAdvancedGroupLicenceColumn(),
			GetProjectCreationColumn()
		};
	}

	protected override (string Valeur, bool IsFailed) GetValeur(ColonneCsv colonne, MyIdentity.BI.Classe.UtilisateurSysteme objet)
	{
		switch (colonne.GetIndex())
		{
			case 0:
				return (colonne.FormatValue(objet.Login), false);
			case 1:
				return (colonne.FormatValue(objet.Nom), false);
			case 2:
				return (colonne.FormatValue(objet.Prenom), false);
			case 3:
				return (colonne.FormatValue(objet.Email), false);
			case 4:
				// Without IsExportDesMotsDePasse the case breaks out, and the cell is the empty
				// string from the end of the method.
				if (IsExportDesMotsDePasse)
				{
					// DecryptPassword may return null, which is handed to FormatValue as is.
					return (colonne.FormatValue(DecryptPassword(objet)), false);
				}
				break;
			case 5:
				return (colonne.FormatValue(objet.IsAD), false);
			case 6:
				return (colonne.FormatValue(objet.IsActif), false);
			case 7:
				// Cases 7 to 9 ask HasGroupeOf about the Manager, Viewer and Center categories
				// with the first argument false, in the order of the Standard, Premium and
				// Developpeur columns.
				return (colonne.FormatValue(objet.HasGroupeOf(new MyIdentity.BI.Classe.CategorieSysteme(false, MyIdentity.BI.MyEnum.EnumLicence.Manager, MyIdentity.BI.MyEnum.EnumInside.Non, null, null))), false);
			case 8:
				return (colonne.FormatValue(objet.HasGroupeOf(new MyIdentity.BI.Classe.CategorieSysteme(false, MyIdentity.BI.MyEnum.EnumLicence.Viewer, MyIdentity.BI.MyEnum.EnumInside.Non, null, null))), false);
			case 9:
				return (colonne.FormatValue(objet.HasGroupeOf(new MyIdentity.BI.Classe.CategorieSysteme(false, MyIdentity.BI.MyEnum.EnumLicence.Center, MyIdentity.BI.MyEnum.EnumInside.Non, null, null))), false);
			case 10:
				// Cases 10 to 12 repeat the three licences with the first argument true, matching
				// the NormalAD, StandardAD and PremiumAD columns.
				return (colonne.FormatValue(objet.HasGroupeOf(new MyIdentity.BI.Classe.CategorieSysteme(true, MyIdentity.BI.MyEnum.EnumLicence.Manager, MyIdentity.BI.MyEnum.EnumInside.Non, null, null))), false);
			case 11:
				return (colonne.FormatValue(objet.HasGroupeOf(new MyIdentity.BI.Classe.CategorieSysteme(true, MyIdentity.BI.MyEnum.EnumLicence.Viewer, MyIdentity.BI.MyEnum.EnumInside.Non, null, null))), false);
			case 12:
				return (colonne.FormatValue(objet.HasGroupeOf(new MyIdentity.BI.Classe.CategorieSysteme(true, MyIdentity.BI.MyEnum.EnumLicence.Center, MyIdentity.BI.MyEnum.EnumInside.Non, null, null))), false);
			case 13:
				return (colonne.FormatValue(objet.IsCreationProjet), false);
		}
		// Reached by case 4 without export and by any index outside 0 to 13.
		return (string.Empty, false);
	}

	/// <summary>
	/// Returns null when MotDePasseCrypted is null or empty per StringHelper. Otherwise
	/// MyDES.DeCrypter is called on it with the login, and MyDES.Crypter is applied to that result
	/// with the user's Nom, so the text returned is the output of Crypter, not the plain result of
	/// DeCrypter.
	/// </summary>
	internal static string? DecryptPassword(MyIdentity.BI.Classe.UtilisateurSysteme utilisateur)
	{
		if (MyCore.FW.Helper.StringHelper.IsStringNullOrEmpty(utilisateur.MotDePasseCrypted))
		{
			return null;
		}
		return GalroVik.FW.Cryptage.MyDES.Crypter(GalroVik.FW.Cryptage.MyDES.DeCrypter(utilisateur.MotDePasseCrypted, utilisateur.Login), utilisateur.Nom);
	}
}
