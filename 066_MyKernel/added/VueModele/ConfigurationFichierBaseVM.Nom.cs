namespace MyKernel.RUI.VueModele
{
    public abstract partial class ConfigurationFichierBaseVM
    {
        /// <summary>
        /// The configured source's name: its file model's.
        /// </summary>
        public string Nom => ModeleFichier.Nom;
    }
}
