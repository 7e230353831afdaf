namespace MyException.FW.Classe
{
    public partial class RetourAvecErreur
    {
        /// <summary>
        /// Résultat relu d'un message d'erreur, le détail en premier (VelmeRex.RPC.Client, ConverterRetourCodeErreurHelper).
        /// </summary>
        public RetourAvecErreur(string detailErreur, bool isOperationReussie, bool isAvecPileAppel, string message, string pileAppel)
            : this(isOperationReussie, message, detailErreur, isAvecPileAppel, pileAppel) { }
    }
}
