using MyKernel.BI.BI.Classe;

namespace MyKernel.BI.BI.Interface
{
    /// <summary>
    /// Un propriétaire de filtres : le filtre appliqué avant (where) et après (having) l'agrégation.
    /// </summary>
    public interface IFiltreOwner
    {
        FiltreGroupe FiltreWhere { get; }

        FiltreGroupe FiltreHaving { get; }
    }
}
