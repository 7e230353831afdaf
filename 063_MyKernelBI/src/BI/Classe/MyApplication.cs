namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// The servers set IsServeur at start-up (024 Startup, 082 ProgramHelper), the
    /// command line clears it (InitialiserAppHelperBI); the builder's engine reads it to name the server's
    /// parameters or the builder's preferences in its size-limit messages (031 ProcessusTableau).
    /// </summary>
    public static class MyApplication
    {
        public static bool IsServeur { get; set; }

        /// <summary>Set by the command line's start (InitialiserAppHelperBI.InitialiserCli).</summary>
        public static bool IsLigneDeCommande { get; set; }
    }
}
