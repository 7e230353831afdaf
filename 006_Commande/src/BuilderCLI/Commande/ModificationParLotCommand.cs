/*
 * Defines the "EditByBatch" verb; the parser fills these properties from named options, and only
 * the source folder path is required.
 */
using BuilderCLI.Commande;
using CommandLine;
using GalroVik.FW.Helper;

namespace BuilderCLI.Commande {
    [Verb("EditByBatch", false)]
    internal sealed class ModificationParLotCommand : CommandeGenerique {
        private const string _MODIFICATION_PAR_LOT = "EditByBatch";

        [Option("PathFolderSource", Required = true)]
        public string PathDossierSource { get; set; }

        /// <summary>
        /// This option and the four below it are optional, so each stays null when it is omitted.
        /// </summary>
        [Option("NameFolderSave")]
        public string NomDossierSauvegarde { get; set; }

        [Option("Server", Required = false)]
        public string Serveur { get; set; }

        [Option("Project", Required = false)]
        public string Projet { get; set; }

        [Option("Folder", Required = false)]
        public string Dossier { get; set; }

        [Option("Model", Required = false)]
        public string Modele { get; set; }
    }
}
