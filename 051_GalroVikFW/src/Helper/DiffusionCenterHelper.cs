/*
 * Builds links into a project on a center server by ensuring the address ends with a separator,
 * then appending fixed segments, the project name and an identifier.
 */
namespace GalroVik.FW.Helper
{
    public static class DiffusionCenterHelper
    {
        public static string CreerLienDiffusion(string adresseServeurCenter, string nomProjet, string diffusionId)
        {
            // The project name and identifier are appended as given, without escaping or separator
            // checks.
            return InsureSeparatorFinalHelper.InsureSeparatorFinal(adresseServeurCenter, DisplayFormat._IS_SEPARATEUR_DIR_DATA) + DisplayFormat._CP_MODEL_DIR_DATA_PROJECT_DIR_LIEN_DIFFUSION + nomProjet + DisplayFormat._CP_MODEL_DIR_DATA_SLASH_LIEN_DIFFUSION + diffusionId;
        }
        public static string CreerLienDossier(string adresseServeurCenter, string nomProjet, string dossierId)
        {
            // Differs from CreerLienDiffusion only in the segment placed before the identifier.
            return InsureSeparatorFinalHelper.InsureSeparatorFinal(adresseServeurCenter, DisplayFormat._IS_SEPARATEUR_DIR_DATA) + DisplayFormat._CP_MODEL_DIR_DATA_PROJECT_DIR_LIEN_DIFFUSION + nomProjet + DisplayFormat._CP_MODEL_DIR_DATA_DIR_LIEN_PUBLICATION + dossierId;
        }
    }
}
