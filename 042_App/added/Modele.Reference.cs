using System.Linq;
using MyKernel.BI.BI.Classe;

namespace MyData.RUI.VueModele;

/// <summary>
/// The model that another model's warehouse table is read from.
/// </summary>
internal static class ModeleReferenceHelper
{
    extension(Modele modele)
    {
        /// <summary>The first model whose warehouse table this model reads; none for a model built on its own sources.</summary>
        public Modele ModeleReference => modele.Tables.OfType<TableDW>().Select(t => t.ModeleSource).FirstOrDefault(m => m != null && m != modele);
    }
}
