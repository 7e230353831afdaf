using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalroVik.FW.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Struct;
using MyKernel.BI.BI.Classe;
using MyTranslation.FW;

/// <summary>
/// Les pièces du récupérateur de fichier local qu'appelle
/// FichierRetrieval.cs : son accès local, le flux de chaque fichier de son chemin, la vérification de ce chemin et
/// la libération de ses fichiers temporaires. Un chemin qui nomme un dossier en donne tous les fichiers, un nom avec
/// des jokers (* ?) ceux du dossier qui y répondent (fichiers consolidés), par ordre de nom ; un fichier compressé
/// est rendu tel quel.
/// </summary>
internal sealed partial class FichierRetrieval
{
    private AccesLocal GetAccesLocal() => (AccesLocal)_Configuration.AccesFichier;

    private void LibererFichiersTemporaires()
    {
        foreach (KeyValuePair<string, FichierTemporaire> fichier in temporaryFiles)
            fichier.Value.Dispose();
        temporaryFiles.Clear();
    }

    private string GetCheminResolu() => fileSource.Manager.GetCheminFichier(this.GetAccesLocal(), filePath).GetPath(false);

    /// <summary>
    /// Les fichiers du chemin ; null si le chemin ne nomme ni un fichier ni un dossier existant.
    /// </summary>
    private static List<string>? GetFichiers(string chemin)
    {
        if (chemin.IndexOfAny(new[] { '*', '?' }) >= 0)
        {
            string? dossier = Path.GetDirectoryName(chemin);
            if (string.IsNullOrEmpty(dossier) || !Directory.Exists(dossier))
                return null;
            List<string> fichiers = Directory.GetFiles(dossier, Path.GetFileName(chemin)).OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToList();
            return fichiers.Count == 0 ? null : fichiers;
        }
        if (Directory.Exists(chemin))
            return Directory.GetFiles(chemin).OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToList();
        return File.Exists(chemin) ? new List<string> { chemin } : null;
    }

    private static RetourAvecErreur FichierNonTrouve(string chemin) => new RetourAvecErreur(false, string.Format(Traduction.rs_Fichier0NonTrouved, chemin), chemin);

    private IEnumerable<RetourAvecErreurDisposable<MyDisposable<Stream>>> EnumererFlux()
    {
        string chemin = GetCheminResolu();
        List<string>? fichiers = GetFichiers(chemin);
        if (fichiers == null)
        {
            yield return new RetourAvecErreurDisposable<MyDisposable<Stream>>(FichierNonTrouve(chemin));
            yield break;
        }
        foreach (string fichier in fichiers)
        {
            RetourAvecErreurDisposable<MyDisposable<Stream>> flux;
            try
            {
                flux = new RetourAvecErreurDisposable<MyDisposable<Stream>>(new MyDisposable<Stream>(new FileStream(fichier, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)));
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                flux = new RetourAvecErreurDisposable<MyDisposable<Stream>>(ex, false, string.Format(Traduction.rs_Fichier0NonTrouved, fichier));
            }
            yield return flux;
            if (!flux.IsOperationReussie)
                yield break;
        }
    }

    /// <summary>
    /// Les flux des fichiers, lus à la demande (l'état -2 est celui d'un itérateur pas encore parcouru).
    /// </summary>
    private sealed class FichierRetrievalEnumerator : IEnumerable<RetourAvecErreurDisposable<MyDisposable<Stream>>>
    {
        public FichierRetrieval recuperation = null!;
        public bool returnStreamOnlyIfDecompressed;

        public FichierRetrievalEnumerator(int etat)
        {
        }

        public IEnumerator<RetourAvecErreurDisposable<MyDisposable<Stream>>> GetEnumerator() => recuperation.EnumererFlux().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    private sealed partial class FileRecoveryClosureThree
    {
        /// <summary>
        /// Le chemin résolu nomme-t-il un fichier (ou un dossier de fichiers) existant.
        /// </summary>
        internal RetourAvecErreur VerifierChemin() => GetFichiers(resolvedPath) != null ? RetourAvecErreur.OperationReussie : FichierNonTrouve(resolvedPath);
    }
}
