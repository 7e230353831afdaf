using System;

namespace MyException.FW.Classe
{
    /// <summary>
    /// What a program's start hands to the error layer (063 InitialiserAppHelperBI): how a text is translated
    /// and the code of the language in use.
    /// </summary>
    public static class InjecteurDependance
    {
        public static Func<string, string> Traduire { get; private set; } = s => s;

        public static Func<string> CodeLangue { get; private set; } = () => string.Empty;

        public static void Initialiser(Func<string, string> traduire, Func<string> codeLangue)
        {
            Traduire = traduire;
            CodeLangue = codeLangue;
        }
    }
}
