namespace MyKernel.BI.BI.Classe
{
    public partial class Projet
    {
        /// <summary>
        /// Les fichiers CSV de l'ETL du projet s'écrivent avec la marque d'ordre des octets (the
        /// project options of 042 set it, the ETL launcher of 047 passes it to the run).
        /// </summary>
        public bool IsCSVBOM { get; set; }

        /// <summary>
        /// Le dossier du serveur où l'ETL du projet est rangé quand il est lancé depuis l'extérieur (the
        /// ETL launcher of 047 passes it to the run, as IETLSimple.InitialiserETL's dossierDestinationServeur).
        /// </summary>
        public string DossierDestinationServeur { get; set; }
    }
}
