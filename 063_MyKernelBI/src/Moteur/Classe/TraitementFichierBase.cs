using MyException.FW.Classe;
using System.Collections.Generic;
using MyKernel.BI.BI.Classe;

namespace MyKernel.BI.Moteur.Classe
{
    /// <summary>
    /// Base for file readers: column headers, all rows and the row count, each returned with its
    /// error state.
    /// </summary>
    public abstract partial class TraitementFichierBase
    {
        /// <summary>
        /// Number of lines read ahead of time to preview a file.
        /// </summary>
        public const int NB_LIGNES_PRECHARGEES = 15;

        protected readonly StructureFichierBase _Structure;
        protected readonly IExecutionFichier _ExecutionFichier;

        /// <summary>
        /// Active si des données sont directement pré-enregistrées dans la structure.
        /// </summary>
        internal bool IsCacheEnabled() => _Structure.IsUtiliseCache;

        /// <summary>
        /// Retourn true si le fichier doit être pré chargé systématiquement (en plus des pré-chargements 15 première lignes) pour pouvoir lire toutes les valeurs du fichiers.
        /// </summary>
        internal virtual bool CanStreamResults() => false;

        /// <summary>
        /// The structure and the execution context are fixed for the life of the reader.
        /// </summary>
        protected TraitementFichierBase(StructureFichierBase structure, IExecutionFichier executionFichier)
        {
            _Structure = structure;
            _ExecutionFichier = executionFichier;
        }

        /// <summary>
        /// The scan depth is passed in by the caller.
        /// </summary>
        internal abstract RetourAvecErreur<InfoGetDonnees> GetInfoAt(int nbLigneScanExcel);

        internal abstract RetourAvecErreur<List<Champ>> ReadColumns(Table table);

        /// <summary>
        /// Retourn les dominées lue pour un fichier Txt ou Excel.
        /// </summary>
        /// <returns>3 cas : <p>Aucunes lignes lues, retourn un tableau vide.</p> <p>Erreur ocurru pendant lecture, retourn null.</p> <p>Lecture normale retourn lignes lu.</p></returns>
        internal abstract RetourAvecErreur<List<List<object>>> ReadAllRows();

        /// <summary>
        /// Retourn le nombre total de lignes excel du fichier.
        /// </summary>
        /// <returns></returns>
        internal abstract RetourAvecErreur<int> CountRows();
    }
}
