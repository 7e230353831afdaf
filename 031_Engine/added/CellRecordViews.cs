using System.Collections.Generic;
using MyBuilder.Engine.Moteur;
using MyKernel.BI.Execution.Classe;

namespace MyBuilder.Engine.Interface
{
    /// <summary>
    /// Un enregistrement rendu par le zoom sur une cellule du tableau.
    /// </summary>
    internal interface IEnregistrementZoom
    {
        Enregistrement Enregistrement { get; }
    }

    /// <summary>
    /// Les enregistrements des totaux d'un tableau, avec son degré de rupture.
    /// </summary>
    internal interface ITotalEnregistrements : ICrossTabTotals<Cellule>
    {
        int DegreRupture { get; }
    }

    /// <summary>
    /// La même vue sur les cellules en lecture seule.
    /// </summary>
    internal interface ITotalEnregistrementsReadOnly : ICrossTabTotals<CelluleReadOnly>
    {
        int DegreRupture { get; }
    }
}

namespace MyBuilder.Engine.Moteur
{
    /// <summary>
    /// Une cellule du tableau calculé vue en lecture seule.
    /// </summary>
    public sealed class CelluleReadOnly
    {
        private readonly Cellule _cellule;

        internal CelluleReadOnly(Cellule cellule)
        {
            _cellule = cellule;
        }

        /// <summary>
        /// Les enregistrements de détail de la cellule.
        /// </summary>
        public IEnumerable<Enregistrement> Enregistrements => _cellule.Enregistrements;
    }
}
