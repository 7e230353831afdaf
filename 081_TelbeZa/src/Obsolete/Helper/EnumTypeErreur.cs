/*
 * Lists result kinds for CLI operations: success, errors shared by all commands, then errors
 * specific to one operation each, as the group headings show.
 */
namespace TelbeZa.Obsolete.Helper
{
    internal enum EnumTypeErreur
    {
        /// <summary>
        /// Succes is 0 as the first member; these are plain ordinals, not the exit codes 301 and
        /// 500 from CustomExitCode.
        /// </summary>
        Succes,

        // -------------
        // --- Erreur commun
        // -------------
        ErreurAuthentification,
        ErreurImprevue,



        // -------------
        // --- Erreur ImportCsvProjetLicenceUtilisateurs
        // -------------
        AucunUserLicence,

        // -------------
        // --- Erreur ConvertirCsvToXlsxDansMemoire
        // -------------
        SourceIntrouvable,
        ErreurValidationFichier,

        // -------------
        // --- Erreur SupprimerUtlisateurLicence
        // -------------
        UtilisateurAvecLicenceNonSupprimable,

        // -------------
        // --- Erreur CreerCompte
        // -------------
        AucunCompteAssocieACleLicence,
        CompteDejaPresentSurServeur,

        // -------------
        // --- Erreur CreerProjet
        // -------------
        ErreurCreationProjet
    }
}
