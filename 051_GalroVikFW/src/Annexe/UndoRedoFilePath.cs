/*
 * Builds the paths of the before and after copies used to undo and redo changes to a file, placing
 * them in a RedoUndoFiche folder under the temporary directory and creating that folder on first
 * use.
 */
using MyFile.Data.Helper;

namespace GalroVik.FW.Annexe
{
    public static class UndoRedoFilePath
    {
        public static string GetCopyInitial(string file)
        {
            return GetNomProduitDansTemporaire(file, "_Initial");
        }

        public static string GetCopyFinal(string file)
        {
            return GetNomProduitDansTemporaire(file, "_Final");
        }

        private static string GetNomProduitDansTemporaire(string file, string suffixe)
        {
            string dossierTempoUndoRedoBalance = PathHelper.Combiner(PathHelper.GetDossierTemporaire(), "RedoUndoFiche");
            if (!DirectoryHelper.IsDossierExiste(dossierTempoUndoRedoBalance))
            {
                DirectoryHelper.CreerDossier(dossierTempoUndoRedoBalance);
            }
            // The suffix goes between the name that GetNomFichier(file, false) returns and the
            // file's extension, so both copies keep the source file's extension.
            return PathHelper.Combiner(dossierTempoUndoRedoBalance, PathHelper.GetNomFichier(file, false) + suffixe) + PathHelper.GetExtension(file);
        }
    }
}
