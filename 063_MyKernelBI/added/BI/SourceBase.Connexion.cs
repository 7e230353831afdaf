using MyKernel.BI.BI.Interface;

namespace MyKernel.BI.BI.Classe
{
    public abstract partial class SourceBase
    {
        /// <summary>
        /// Type de la source tel qu'un report enregistré le nomme (used by 030's ManagerProjetBuilder): le nom de sa classe.
        /// </summary>
        public virtual string SourceType => GetType().Name;

        /// <summary>
        /// La connexion (le serveur) par laquelle la source est jointe (used by 030's ModificationParLotHelper) :
        /// le serveur de projets d'une source client, aucun nom pour les autres.
        /// </summary>
        public virtual INom Connexion => SansConnexion.Instance;

        private sealed class SansConnexion : INom
        {
            internal static readonly SansConnexion Instance = new();

            public string Nom => string.Empty;
        }
    }
}
