namespace MyKernel.BI.BI.Classe
{
    public sealed partial class ServeurSecondaire
    {
        /// <summary>
        /// Clé du drapeau de connexion que le serveur ajoute à chaque serveur secondaire (ConsoleSimpleService.GetServeurSecondaires écrit "IsConnected")
        /// </summary>
        public const string KEY_METHODE_CALLBACK_ISCONNECTED = "IsConnected";
    }
}
