/*
 * Writes ETL records as delimited text lines to a file, acting as a data-warehouse writer in which
 * a table is a file. CreerTable only reserves a temporary file name; the first
 * AjouterEnregistrement opens the stream, on that temporary file or, when none was reserved, on
 * the target file, appending if it already exists, and writes the header then one line per record.
 * Finaliser closes the writer, RenommerTable replaces the target with the temporary file, and
 * SupprimerTable moves or deletes the target. Key, index, update and bulk-copy members either
 * throw NotSupportedException or report success without touching the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MyException.FW.Classe;
using MyException.FW.Helper;
using MyFile.Data.Helper;
using GalroVik.FW.Events;
using GalroVik.FW.Helper;

using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.Engine.Moteur;
using MyKernel.BI.Execution.Classe;
using MyException.FW.Interface;
using MyETL.Engine.MyEnum;
using GalroVik.FW.Classe;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Interface;

internal sealed partial class FileTableWriter : IDatawarehouseWriter, IDisposable
{
	private readonly string _Chemin;
	private readonly bool _IsAvecEntete;
	private readonly string _Separateur;
	private readonly string _SeparateurTexte;
	private readonly OptionRegionale _OptionRegionale;
	private readonly IReadOnlyList<MyKernel.BI.BI.Classe.Champ> _Champ;
	/// <summary>
	/// When set, SupprimerTable moves an existing target file to _PathWithYear instead of deleting
	/// it.
	/// </summary>
	private readonly bool _MergeAllFiles;
	private readonly string _PathWithYear;
	/// <summary>
	/// Holds the constructor's nomFichierTemporaire value and is the input CreerTable gives to
	/// PathHelper to produce _NomFichierTemporaire.
	/// </summary>
	private readonly string _CheminTemporaire;
	/// <summary>
	/// Null until CreerTable runs; while null, records are written straight to _Chemin.
	/// </summary>
	private string _NomFichierTemporaire;
	/// <summary>
	/// A null stream means no record has been written yet, which triggers opening the file and
	/// writing the header.
	/// </summary>
	private Stream stream = null;
	private StreamWriter writer;
	private readonly bool _HasBom;
	private readonly bool _IsErreurToleree;

	internal FileTableWriter(string chemin, bool isAvecEntete, string separateur, string separateurTexte, OptionRegionale optionRegionale, IReadOnlyList<MyKernel.BI.BI.Classe.Champ> champ, bool mergeAllFiles, string pathWithYear, bool hasBom,bool isErreurToleree, string nomFichierTemporaire)
	{
		_Chemin = chemin;
		_IsAvecEntete = isAvecEntete;
		_Separateur = separateur;
		_SeparateurTexte = separateurTexte;
		_OptionRegionale = optionRegionale;
		_Champ = champ;
		_MergeAllFiles = mergeAllFiles;
		_PathWithYear = pathWithYear;
		_HasBom = hasBom;
		_IsErreurToleree = isErreurToleree;
		_CheminTemporaire = nomFichierTemporaire;
	}

	public bool IsSupporteModeSuppressionLigne()
	{
		return false;
	}

	public bool IsSupporteModeUpdate()
	{
		return false;
	}

	/// <summary>
	/// Renaming is supported as a file move, see RenommerTable.
	/// </summary>
	public bool IsSupporteRenommerTable()
	{
		return true;
	}

	public bool IsSupporteBulkCopy()
	{
		return false;
	}

	public bool IsBulkCopyRowsCopiedParIncrement()
	{
		throw new NotSupportedException();
	}

	public bool IsToleredErreurs()
	{
		return _IsErreurToleree;
	}


	public Task BulkCopyAsync(IEnumerable<Enregistrement> enregistrements, string nomTable, EventHandler<EventArgs<(int index, bool isEnErreur)>> rowsCopiedEventHandler)
	{
		throw new NotSupportedException();
	}

	/// <summary>
	/// The table name and ifExist are not used; the method acts only on _Chemin and does nothing
	/// when that file is absent.
	/// </summary>
	public void SupprimerTable(string nomTable,bool ifExist)
	{
		string path = this._Chemin;
		if (FileHelper.IsFichierExiste(path))
		{
			if (_MergeAllFiles)
			{
				FileHelper.DeplacerFichier(path, _PathWithYear);
			}
			else
			{
				FileHelper.SupprimerFichier(path);
			}
		}
	}

	public IRetourAvecErreur CreerTable(string nomTable)
	{
		try
		{ 
			// No file is created here, only a name; the file appears on the first record or in
			// RenommerTable.
			this._NomFichierTemporaire = PathHelper.GetNomFichierTemporaire(this._CheminTemporaire);

			return RetourAvecErreur.OperationReussie;
		}
		catch (Exception ex)
		{
			Journal.EcrireException(ex);
			return new RetourAvecErreur(ex, true);
		}
	}


	public RetourAvecErreur<string> CreerTableTemporaire()
	{
		return RetourAvecErreurHelper.ToRetour<string>(CreerTable(string.Empty));
	}

	/// <summary>
	/// The old and new names are not used. The target is deleted first, and when no record was ever
	/// written an empty temporary file is created, so the move always leaves a target file, even
	/// for zero records.
	/// </summary>
	public void RenommerTable(string ancien, string nouveau)
	{

		if (FileHelper.IsFichierExiste(_Chemin))
		{
			FileHelper.SupprimerFichier(_Chemin);
		}

		if (!FileHelper.IsFichierExiste(_NomFichierTemporaire))
		{
			CreerFichierTemporaireVide();
		}


		FileHelper.DeplacerFichier(_NomFichierTemporaire, _Chemin);
	}

	public IRetourAvecErreur AjouterEnregistrement(string path, Enregistrement enregistrement)
	{
		// Only the first call opens a stream; later calls reuse stream and writer.
		bool isNewFile = stream == null;

		try
		{   
			if (isNewFile)
			{
				if (_NomFichierTemporaire == null)
				{
					if (!FileHelper.IsFichierExiste(this._Chemin))
					{
						stream = FileHelper.OuvrirFichierOrCreate(this._Chemin);
					}
					else
					{
						stream = FileHelper.OuvrirFichierAppend(this._Chemin);
						// Appending to an existing target counts as not new, so no second header
						// is written into it.
						isNewFile = false;
					}
				}
				else
				{
					stream = FileHelper.OuvrirFichierOrCreate(this._NomFichierTemporaire);
				}

				// UTF-8 with or without a byte order mark, depending on _HasBom.
				writer = new StreamWriter(stream, EncodingHelper.GetUTF8(_HasBom));

			}

			if (isNewFile && _IsAvecEntete)
			{
				// The header lists each field's ToDataBaseExecution value joined by the separator,
				// in the same field order used for every line below.
				writer.WriteLine(string.Join(_Separateur, _Champ.Select(e => e.ToDataBaseExecution())));

			}

			// Each line is built from the record, the field types in _Champ order, the regional
			// options, the text qualifier and the separator.
			string Ligne = MyKernel.Engine.Moteur.EcritureEnregistrement.EcrireEnregistrement(enregistrement, _Champ.Select(e => e.TypeData), _OptionRegionale, _SeparateurTexte, _Separateur);


			writer.WriteLine(Ligne);

			return RetourAvecErreur.OperationReussie;
		}
		catch (Exception ex)
		{
			// Errors are logged and returned rather than thrown, so the caller decides whether to
			// go on.
			Journal.EcrireException(ex);

			return new RetourAvecErreur(ex, true);
		}
	}


	public RetourAvecErreur Finaliser()
	{
		// Disposing the writer flushes its buffered lines to the file.
		writer?.Dispose();
		stream?.Dispose();
		return RetourAvecErreur.OperationReussie;
	}

	public void Dispose()
	{
		writer?.Dispose();
		stream?.Dispose();
		// Unlike Finaliser, disposal also calls SupprimerFichierVide.
		SupprimerFichierVide();
	}



	#region Inutilise
	public IEnumerable<RetourAvecListErreur<Enregistrement>> GetEnregistrements()
	{
		throw new NotSupportedException();
	}
	public void AlterTable(string path)
	{

		throw new NotSupportedException();
	}
	public RetourAvecErreur<int> SupprimerEnregistrements(string path, List<Enregistrement> enregistrements)
	{
		throw new NotSupportedException();
	}

	public EnumCoherenceTable IsTableCoherente(string path)
	{
		// A file is always reported as coherent, so no table change is ever requested from here.
		return EnumCoherenceTable.TableCoherente;
	}

	public RetourAvecErreur<bool> IsClePrimaireCoherente(string path)
	{
		return true;
	}

	public bool InitialiserUpdate(string path, string requete)
	{
		throw new NotSupportedException();
	}

	public IRetourAvecErreur ModifierClePrimaire(string path)
	{
		return RetourAvecErreur.OperationReussie;
	}

	public IRetourAvecErreur SupprimerClePrimaire(string path)
	{
		return RetourAvecErreur.OperationReussie;
	}

	public RetourAvecErreur SupprimerEnregistrement(string path, Enregistrement enregistrement)
	{
		throw new NotSupportedException();
	}

	public RetourAvecErreur ModifierEnregistrement(string path, Enregistrement enregistrement)
	{
		throw new NotSupportedException();
	}

	public void SupprimerEnregistrementsDatabaseNamesInexistants(string path, IEnumerable<string> nomsIgnore, bool ifExist)
	{
		throw new NotSupportedException();
	}
	public RetourAvecErreur<int> SupprimerEnregistrementsCumul(string path)
	{
		// Reports zero deleted rows without touching the file.
		return (int)0;
	}
	public bool IsSupporteClePrimaire()
	{
		return false;
	}

	public IReadOnlyList<IMyIndex<IChampSQL>> IndexClePrimaire => throw new NotSupportedException();

	public bool HasChampAvecClePrimaire()
	{
		return false;
	}

	public RetourAvecErreur CreerClePrimaire(string path)
	{
		return RetourAvecErreur.OperationReussie;
	}

	public RetourAvecErreur CreerIndex(string path)
	{
		return RetourAvecErreur.OperationReussie;
	}

	public bool IsSupporteIndex()
	{
		return false;
	}
	public IRetourAvecErreur SupprimerIndexs(string path)
	{
		return RetourAvecErreur.OperationReussie;
	}

	public MyETL.Engine.Processus.ComparateurClePrimaire GetComparateurClePrimaire()
	{
		throw new NotSupportedException();
	}

	public void RollBack()
	{
		throw new NotSupportedException();
	}

	public RetourAvecErreur<object> TraiterValeurPourDW(object val,int longueur)
	{
		// The value is returned unchanged; longueur is not used.
		return val;
	}

	#endregion
}
