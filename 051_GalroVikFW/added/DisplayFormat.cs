namespace GalroVik.FW.Helper
{
    /// <summary>
    /// The segments of the Center's front-office links (DiffusionCenterHelper): the project, then the distribution or the
    /// folder, by its identifier.
    /// </summary>
    internal static class DisplayFormat
    {
        internal const string _IS_SEPARATEUR_DIR_DATA = "/";
        internal const string _CP_MODEL_DIR_DATA_PROJECT_DIR_LIEN_DIFFUSION = "project/";
        internal const string _CP_MODEL_DIR_DATA_SLASH_LIEN_DIFFUSION = "/distribution/";
        internal const string _CP_MODEL_DIR_DATA_DIR_LIEN_PUBLICATION = "/folder/";
    }
}
