namespace MyException.FW.Classe
{
    /// <summary>
    /// Codes d'erreur portés par un retour (those that GetContenuWebService.DeterminerErreur gives for an HTTP status)
    /// </summary>
    public static class MyExceptionCode
    {
        public enum EnumCode
        {
            Inconnu = 0,
            RequeteInvalide,
            NonAuthentifie,
            AccesRefuse,
            NonTrouve,
            ErreurServeur
        }
    }
}
