namespace MyKernel.BI.BI.Classe
{
    public sealed partial class TexteFormule
    {
        /// <summary>
        /// Formule dans la langue par défaut (used in 030/034, which give only the text).
        /// </summary>
        public TexteFormule(string formule)
            : this()
        {
            TexteOrigine = formule;
        }
    }
}
