namespace MyException.FW.Classe
{
    public partial class RetourAvecErreur<T>
    {
        /// <summary>Synonyme de IsOperationReussie (lignes de DonneesTableBase, 051)</summary>
        public bool OK => IsOperationReussie;
    }
}
