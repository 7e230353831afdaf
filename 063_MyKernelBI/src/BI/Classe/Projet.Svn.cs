namespace MyKernel.BI.BI.Classe
{
    public partial class Projet
    {
        /// <summary>
        /// Le projet est suivi sous SVN (the project options of 042 read and set it).
        /// </summary>
        public bool IsSupportSVN { get; set; }
    }
}
