namespace MyException.FW.Classe
{
    /// <summary>Exception signalant une incohérence interne du programme</summary>
    [Serializable]
    public partial class InterneException : Exception
    {
        public InterneException() { }

        public InterneException(string message) : base(message) { }

        public InterneException(string message, Exception innerException) : base(message, innerException) { }
    }
}
