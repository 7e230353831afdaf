/*
 * Requires a TableDW to have a source model assigned. The message names the table alias.
 */
namespace MyData.RUI.VueModele.Regles
{
    using MyTranslation.FW;
    using MyKernel.BI.BI.Classe;
    using MyKernel.RUI.VueModele;

    public sealed class RegleModeleTableExiste : RegleBase
    {
        private readonly Table _table;

        internal RegleModeleTableExiste(Table table)
        {
            this._table = table;
        }

        protected override void InternalVerifier()
        {
            // Tables that are not TableDW leave IsRespected and Description as they were.
            if (this._table is TableDW tableDW)
            {
                this.IsRespected = tableDW.ModeleSource != null;
                this.Description = this.IsRespected ? string.Empty : string.Format(Traduction.rs_ModeleSourceTableXNonAffected, this._table.Alias);
            }
        }
    }
}
