/*
 * Checks a construction model for duplicate table and field names, and gives file checks the
 * model's file path, drive flag and OneDrive token.
 */
using MyData.RUI.Resources;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Extension;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.Resources;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using System;
using System.Collections.Generic;

internal partial class FileVerificationRule : RegleBase, IFichierVerifiable
{
	private readonly ConstructionModeleVM ModeleAVerifier;
	/// <summary>
	/// These collections hold the names found more than once, per field, per table and overall.
	/// </summary>
	private readonly Dictionary<ChampBaseDestinationBaseVM, List<string>> _duplicateKeys = new Dictionary<ChampBaseDestinationBaseVM, List<string>>();
	private readonly Dictionary<TableVM, List<string>> _duplicateChampForTable = new Dictionary<TableVM, List<string>>();
	private readonly List<string> _duplicateTableName = [];
	public FileVerificationRule(ConstructionModeleVM modele) : base() 
	{
		ModeleAVerifier = modele;
	}

	private static readonly object _verrou = new object();

	protected override void InternalVerifier()
	{
		// Runs the three checks with false, then VerifierNomUniqueChamp once more with its default
		// argument.
		VerifierMemeNomTable(false);
		VerifierNomUniqueChamp(false);
		VerifierNomUniqueChampParTable(false);
		VerifierNomUniqueChamp();
	}

	public MyKernel.BI.BI.Classe.MyPath Fichier
	{
		get
		{
			// Null when there is no file model, whereas IsFichierDrive and TokenOneDrive use
			// GetModeleFichier without this check.
			return GetModeleFichier()?.CheminFichier;
		}
	}

	public bool IsAVerifier
	{
		get
		{
			// Every instance reports that it needs checking.
			return true;
		}
	}

	public bool IsFichierDrive
	{
		get
		{
			return GetModeleFichier().IsDrive;
		}
	}

	public bool IsFichierServeur
	{
		get
		{
			return true;
		}
	}

	public MyException.FW.Classe.RetourAvecErreur<Tuple<TokenBase, Drive>> TokenOneDrive
	{
		get
		{
			// The file model's local access gives the drive's token, as the project's drives hold it.
			return GetModeleFichier().GetTokenOneDrive(ModeleAVerifier.ProjetDataDC.ObjetBinded.Drives, ModeleAVerifier.ObjetBinded.Identifiant);
		}
	}
}
