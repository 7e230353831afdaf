namespace MyException.FW.Classe
{
    public partial class RetourAvecErreurDisposable<T>
    {
        /// <summary>La ressource portée, soit Retour (FichierPlatHelper, 051)</summary>
        public T Element => Retour;
    }
}
