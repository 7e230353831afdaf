using System;
using System.Threading.Tasks;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Service.Streaming;
using MyKernel.BI.Service.Streaming.Interface;
using MyMessenger.BI.BI.Classe;
using MyMessenger.RUI.VueModele;

/// <summary>
/// Members that the diffusion editor reads on the kernel's and the Messenger's classes.
/// </summary>
internal static class DiffusionMembres
{
    extension(Projet projet)
    {
        /// <summary>
        /// The project's user whose login the project keeps as its connection identity.
        /// </summary>
        internal Utilisateur Createur => projet.GestionUtilisateurs.GetUtilisateurByLogin(projet.IdentifiantConnexion.Login, false);
    }

    extension(StreamingClient client)
    {
        /// <summary>
        /// Sends the given file to the project's Messenger folder on the server.
        /// </summary>
        internal Task<MyMessageRetour> EnregistrerStreamingAsync(string pathFichier, bool isCreerFichierTemporaire)
            => client.EnvoyerFichier(string.Empty, pathFichier, EnumEmplacementFichier.Messenger, isCreerFichierTemporaire);
    }

    extension(FichierDiffused fichier)
    {
        /// <summary>
        /// A file is diffused under a name once it has one.
        /// </summary>
        internal bool IsDiffused => !string.IsNullOrEmpty(fichier.NomDuFichier);
    }

    extension(FichierDiffusedVM fichier)
    {
        /// <summary>
        /// The file's format as the connection service names it; null for a format it does not hold.
        /// </summary>
        internal Connexion_Client.CS_SERVICE_COM.EnumFormat? FormatFd
            => Enum.TryParse(fichier.ObjetBinded.Format.ToString(), out Connexion_Client.CS_SERVICE_COM.EnumFormat format) ? format : null;
    }
}
