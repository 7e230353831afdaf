/*
 * Reads a folder tree into gray diffusions. Each file with the expected extension becomes a
 * DiffusionGray named after the file without its extension. Each subfolder becomes a
 * DiffusionGroupeGray named after the folder and filled by recursing into it. Within a folder,
 * files are yielded before subfolders.
 */
using MyFile.Data.Helper;
using MyKernel.BI.Persistance.Classe;
using MyMessenger.BI.BI.Classe.MigrationGray;
using MyMessenger.BI.Persistance.Interface;
using System.Collections.Generic;

namespace MyMessenger.BI.Persistance.Classe
{
    public sealed partial class PersistanceMySystemClientLectureMessenger : PersistanceMySystemClientProgramation, IPersistanceMySystemClientLectureMessenger
    {
        private static IEnumerable<DiffusionGrayBase> LoadGrayDiffusions(string dossier, DiffusionGroupeGray parent)
        {
            // A missing folder yields an empty sequence rather than an error.
            if (!DirectoryHelper.IsDossierExiste(dossier))
                yield break;

            foreach (string fichier in DirectoryHelper.EnumererFichiers(dossier, false, null))
            {
                // Files with any other extension are skipped.
                if (PathHelper.GetExtension(fichier) == StringTable.Get(724125831))
                    yield return new DiffusionGray(PathHelper.GetNomFichier(fichier, false), parent);
            }

            foreach (string sousDossier in DirectoryHelper.EnumererDossiers(dossier, false, null))
            {
                // The group itself is created without the parent argument, but its files receive
                // it as their parent. The subfolder is read in full before the group is yielded.
                DiffusionGroupeGray groupe = new DiffusionGroupeGray(PathHelper.GetNomFichier(sousDossier, false));
                groupe.ListeDiffusion.AddRange(LoadGrayDiffusions(sousDossier, groupe));
                yield return groupe;
            }
        }
    }
}
