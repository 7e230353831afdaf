/*
 * Holds a file path and, when disposed, deletes that file if it exists, so a using block removes
 * the file when it ends.
 */
using MyFile.Data.Helper;
using System;

namespace GalroVik.FW.Classe
{
    public sealed class FichierTemporaire : IDisposable
    {
        private readonly string arq;

        public FichierTemporaire(string fichier)
        {
            this.arq = fichier;
        }
        public string Fichier { get => this.arq; }

        public void Dispose()
        {
            if (Fichier.IsFichierExiste())
            {
                Fichier.SupprimerFichier();
            }
        }
    }
}
