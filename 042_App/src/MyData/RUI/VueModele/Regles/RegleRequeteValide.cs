/*
 * Requires at least one of the query's tables to be selected.
 */
namespace MyData.RUI.VueModele.Regles
{
    using MyData.RUI.VueModele;
    using MyTranslation.FW;
    using MyKernel.RUI.VueModele;
    using System.Linq;

    public sealed class RegleRequeteValide : RegleBase
    {
        private readonly RequeteEditVM _constructionRequeteVM;

        internal RegleRequeteValide(RequeteEditVM requeteConstructionViewModel)
        {
            this._constructionRequeteVM = requeteConstructionViewModel;
        }

        protected override void InternalVerifier()
        {
            // For example, three tables with none selected gives the error, while one selected
            // table is enough to pass.
            if (this._constructionRequeteVM.Tables.Count(x => x.IsSelected) == 0)
            {
                this.IsRespected = false;
                this.Description = Traduction.rs_DevezSelectionnerUneTable;
            }
            else
            {
                this.IsRespected = true;
                this.Description = string.Empty;
            }
        }
    }
}
