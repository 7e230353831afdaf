using System.Linq;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;

namespace MyData.RUI.VueModele
{
    public partial class ItemModeleDataVM
    {
        /// <summary>The field is one of the model's destination fields or of its tables' fields.</summary>
        internal bool IsContenirChamp(Champ champ) =>
            ObjetBinded.ChampDestinations.EnumererArbreChamp().Contains(champ) || ObjetBinded.Tables.Any(table => table.Champs.EnumererArbreChamp().Contains(champ));

        /// <summary>The model reads one of its own tables from itself, through the warehouse.</summary>
        internal bool IsAutoDependance() => ObjetBinded.Tables.OfType<TableDW>().Any(table => table.ModeleSource == ObjetBinded);

        /// <summary>Every rule of the model is respected.</summary>
        internal bool IsRegleValide => Regles.All(regle => regle.IsRespected);

        /// <summary>The tables of the model's editor show their state again, once the model is loaded.</summary>
        internal void MettreAJourIconesTables(bool isTout) => GetConstructionModele()?.Actualiser(isTout);
    }
}
