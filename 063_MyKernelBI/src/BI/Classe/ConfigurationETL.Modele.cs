namespace MyKernel.BI.BI.Classe
{
    public sealed partial class ConfigurationETL
    {
        /// <summary>Modèle dont c'est la configuration ETL (donné au constructeur).</summary>
        private Modele m_Modele;
    }
}
