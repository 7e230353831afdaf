namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>
        /// Lu par son nom dans les ressources de traduction (appelé par MyIdentity.Server, UserEF.Validate).
        /// </summary>
        public static string vb_ValidationUtilisateur => GetRessource(nameof(vb_ValidationUtilisateur), string.Empty);
    }
}
