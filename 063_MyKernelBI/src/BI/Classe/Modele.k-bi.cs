namespace MyKernel.BI.BI.Classe
{
    public partial class Modele
    {
        /// <summary>Modèle créé pour BuilderAndCo (donné au constructeur).</summary>
        public bool IsBuilderAndCo => _IsBuilderAndCo;
    }
}
