namespace MyData.BI.Persistance.Classe
{
    /// <summary>
    /// La clé sous laquelle le projet range son dictionnaire (pour EnregistrerDictionnaire, qui reprend
    /// la liste que ProjetData.SaveDictionnaire écrit sous le nom "Dictionary").
    /// </summary>
    internal static class ServiceDicoProjet
    {
        public const string Cle = "Dictionary";
    }
}
