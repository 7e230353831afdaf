namespace MyCore.FW.Classe
{
    /// <summary>
    ///     Exception signalant une incohérence interne du programme.
    /// </summary>
    [Serializable]
    public partial class InterneException : Exception
    {
        public const string EXCEPTIONINTERNE = "Exception interne";

        public InterneException() { }

        public InterneException(string message) : base(message) { }

        public InterneException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        ///     Message et arguments (code, valeurs en cause) ; le message est mis en forme s'il en attend.
        /// </summary>
        public InterneException(string message, params object[] arguments) : base(Formater(message, arguments))
        {
            Arguments = arguments;
        }

        public object[] Arguments { get; }

        /// <summary>
        ///     Message complet de l'exception interne.
        /// </summary>
        public static string ToLong(string message) => message;

        private static string Formater(string message, object[] arguments)
        {
            if (message == null || arguments == null || arguments.Length == 0 || !message.Contains("{0"))
                return message;
            try
            {
                return string.Format(message, arguments);
            }
            catch (FormatException)
            {
                return message;
            }
        }
    }
}
