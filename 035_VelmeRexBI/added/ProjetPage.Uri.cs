using GalroVik.FW.Helper;
using MyKernel.BI.BI.Classe;

namespace VelmeRex.BI.Classe
{
    public partial class ProjetPage
    {
        private ConfigurationServeur _serveur;

        /// <summary>
        /// The server that the project is opened from.
        /// </summary>
        public void SetServeur(ConfigurationServeur serveur) => _serveur = serveur;

        /// <summary>
        /// The project's address: its server's protocol, host and port, then the project's name; a project opened
        /// from no server is its name alone.
        /// </summary>
        public string Uri => _serveur == null ? Nom : new UriBuilder(_serveur.Protocole.GetLibelle(), _serveur.Serveur, _serveur.Port, Nom).Uri.ToString();
    }
}
