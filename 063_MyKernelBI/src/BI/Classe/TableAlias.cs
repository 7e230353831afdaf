namespace MyKernel.BI.BI.Classe
{
    public partial class Table
    {
        /// <summary>
        /// Stands between a table's alias and a field's name (Alias.Champ), as the joins show them.
        /// </summary>
        public const string SEPARATEUR_ALIAS_NAME = ".";
    }
}
