namespace MyKernel.BI.BI.Classe
{
    /// <summary>Un dossier publié se traduit par son nom et se range selon son ordre.</summary>
    public sealed partial class DossierPublied : MyKernel.BI.BI.Interface.INomTraduisible
    {
        /// <summary>Rang du dossier parmi les dossiers publiés du projet.</summary>
        public int Ordre { get; set; }
    }

    /// <summary>Un champ se traduit aussi par sa description.</summary>
    public partial class Champ : MyKernel.BI.BI.Interface.IDescriptionTraduisible
    {
    }
}
