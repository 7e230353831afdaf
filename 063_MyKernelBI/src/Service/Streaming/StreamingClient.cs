/*
 * Wraps an IStreamingSimple back end chosen by the configuration's type: a ConfigurationServeur
 * goes through FabriqueStreamingSimple, while a ConfigurationMySystemLocal gets a StreamingHelper
 * working on local folders. The constructor picks the back end and initialises it for a project
 * name. Each public method then forwards to that back end, and Dispose calls Fermer on it. Sending
 * streams a temporary copy of the source file, and retrieving writes the received stream to a path
 * the caller gives.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data.Helper;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Streaming.Fabrique;
using MyKernel.BI.Service.Streaming.Interface;
using MyTranslation.FW;

namespace MyKernel.BI.Service.Streaming
{
    public sealed class StreamingClient : IDisposable
    {
        private readonly IStreamingSimple _service;

        #region Constructeur

        public StreamingClient(ConfigurationMySystemBase config, string nomProjet)
        {
            if (config is ConfigurationServeur serveur)
                _service = FabriqueStreamingSimple.Fabriquer(serveur);
            else if (config is ConfigurationMySystemLocal local)
                _service = new StreamingHelper(local);

            // This runs on whichever back end was chosen, before any other call reaches it.
            _service.Initialiser(nomProjet);
        }
        #endregion

        public async Task<MyMessageRetour> EnvoyerFichier(string nomDossier, string pathFichier, EnumEmplacementFichier emplacement, bool isCreerFichierTemporaire = true)
        {
            string fichierTemporaire = pathFichier;
            // By default the upload reads a temporary copy rather than pathFichier itself, and
            // that copy is deleted afterwards. Passing false streams the file in place and leaves
            // it untouched.
            if (isCreerFichierTemporaire)
            {
                fichierTemporaire = PathHelper.GetNomFichierTemporaire();
                FileHelper.CopierFichier(pathFichier, fichierTemporaire, true);
            }

            MyMessageRetour retour;
            using (Stream stream = FileHelper.OuvrirFichierLecture(fichierTemporaire))
            {
                // The name sent comes from pathFichier, not from the temporary file, so the
                // receiving side sees the original file name.
                MyStreamMessage fichier = new MyStreamMessage(nomDossier, PathHelper.GetNomFichier(pathFichier, true), emplacement, stream);
                retour = await _service.EnvoyerFichier(fichier);
            }

            if (isCreerFichierTemporaire)
                FileHelper.SupprimerFichier(fichierTemporaire);

            return retour;
        }

        public IRetourAvecErreur DupliquerRepertoire(string repertoireSource, string repertoireDestination, EnumEmplacementFichier emplacement)
        {
            return _service.DupliquerRepertoire(repertoireSource, repertoireDestination, emplacement);
        }

        public async Task<MyMessageRetour> DiffuserFichier(InfoFichierDiffused info)
        {
            return await _service.DiffuserFichier(info);
        }

        public void SupprimerFichier(string nomDossier, string nomFichier, EnumEmplacementFichier emplacement)
        {
            _service.SupprimerFichier(nomDossier, nomFichier, emplacement);
        }

        public async Task<IRetourAvecErreur> RecupererFichier(string nomFichier, string nomDossierRel,
            string pathTemp, EnumEmplacementFichier emplacement )
        {
            MyStreamAvecErreur retour = await _service.RecevoirFichierAvecNom(new MyMessageParametre(nomDossierRel, nomFichier, emplacement));

            // On failure the back end's result is returned as it is, and pathTemp is never opened
            // or written.
            if (!retour.IsOperationReussie)
                return retour;

            // Both streams are closed when the copy ends. pathTemp is used as the full path of the
            // target file.
            using (Stream stream = FileHelper.OuvrirFichierEcriture(pathTemp))
            using (retour.Stream)
                StreamHelper.CopyStream(retour.Stream, stream);

            return RetourAvecErreur.OperationReussie;
        }

        #region Dispose

        public void Dispose()
        {
            _service.Fermer();
        }
        #endregion
    }
}
