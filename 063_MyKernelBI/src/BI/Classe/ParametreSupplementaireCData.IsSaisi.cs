namespace MyKernel.BI.BI.Classe
{
    public sealed partial class ParametreSupplementaireCData
    {
        /// <summary>Le paramètre a un libellé et une valeur (texte ou formule).</summary>
        public bool IsSaisi => !string.IsNullOrEmpty(Libelle) && !Valeur.IsFormuleVide();
    }
}
