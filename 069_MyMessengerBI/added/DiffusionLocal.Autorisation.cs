namespace MyMessenger.BI.BI.Classe
{
    public partial class DiffusionLocal
    {
        /// <summary>
        /// Whether the diffusion's next sending awaits an authorisation now (a diffusion of a
        /// commercial licence extension); null while the server has not said.
        /// </summary>
        public bool? IsProchainAutorisationMaintenant { get; set; }
    }
}
