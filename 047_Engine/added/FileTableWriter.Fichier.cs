using System.IO;
using MyFile.Data.Helper;
using GalroVik.FW.Helper;

/// <summary>
/// The temporary-file pieces of the CSV writer that the snapshot does not hold; RenommerTable and Dispose call
/// them.
/// </summary>
internal sealed partial class FileTableWriter
{
	/// <summary>
	/// Creates the reserved temporary file with nothing in it (the header too is written only with the first record),
	/// so that a run without records still produces its output file.
	/// </summary>
	private void CreerFichierTemporaireVide()
	{
		using (var fichier = FileHelper.OuvrirFichierOrCreate(_NomFichierTemporaire))
		{
		}
	}

	/// <summary>
	/// On disposal, a temporary file that was never renamed into the target and holds nothing is deleted.
	/// </summary>
	private void SupprimerFichierVide()
	{
		if (FileHelper.IsFichierExiste(_NomFichierTemporaire) && new FileInfo(_NomFichierTemporaire).Length == 0)
		{
			FileHelper.SupprimerFichier(_NomFichierTemporaire);
		}
	}
}
