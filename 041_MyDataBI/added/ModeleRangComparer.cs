using MyKernel.BI.BI.Classe;
using MyKernel.BI.Moteur;

namespace MyData.BI.Persistance.Classe
{
    /// <summary>
    /// Ordonne les modèles par leur rang (pour SortModelesByRank) : un modèle passe après ceux qu'il lit.
    /// </summary>
    internal sealed class ModeleRangComparer
    {
        public CalculateurRangModele CalculateurRang { get; set; }

        public int CompareModeles(Modele modele1, Modele modele2)
        {
            return CalculateurRang.GetRang(modele1).CompareTo(CalculateurRang.GetRang(modele2));
        }
    }
}
