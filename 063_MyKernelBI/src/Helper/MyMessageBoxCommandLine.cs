
/*
 * Provides the message box service for a command-line host: messages go to the injected IConsole
 * and, when a log file path was given, are also written with Journal.Ecrire. Nothing is read from
 * the user, so each message method derives its result only from the requested button set through
 * GetDialogResult. The input, file, folder and selection dialogs return no value and report false
 * or Cancel, so callers must treat them as declined.
 */
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.FW.MyEnum;
using MyException.FW.Interface;
using System.CommandLine;

namespace MyKernel.BI.Helper;

public sealed class MyMessageBoxCommandLine : IMessageBoxService
{
    private readonly string FichierLog;
    private readonly IConsole Console;
    /// <summary>
    /// Computed once in the constructor; a null or empty log path turns logging off for the
    /// object's lifetime.
    /// </summary>
    private readonly bool IsLogger;

    public MyMessageBoxCommandLine(string fichierLog, IConsole console)
    {
        FichierLog = fichierLog;
        Console = console;
        IsLogger = !string.IsNullOrEmpty(FichierLog);
    }

    /// <summary>
    /// Logs the message and a non-empty detail, then prints the message, the detail, and finally a
    /// blank line and the call stack, but only when isAvecPileAppel is set and pileAppel is
    /// non-empty. The icon, caption, isTopmost, isOuvrirDetail and label arguments have no effect
    /// here.
    /// </summary>
    public EnumDialogResult ShowMessage(string message, EnumCustomDialogIcons icon, EnumBoutonsDialog boutons, string caption,
        bool isTopmost, string detail, bool isOuvrirDetail, bool isAvecPileAppel, string pileAppel, string libelleAutre, string libelleAnnuler)
    {
        if (IsLogger)
        {
            Journal.Ecrire(FichierLog, message);
            if (!string.IsNullOrEmpty(detail))
            {
                Journal.Ecrire(FichierLog, detail);
            }
        }

        Console.WriteLine(message);
        if (!string.IsNullOrEmpty(detail))
        {
            Console.WriteLine(detail);
        }

        if (isAvecPileAppel && !string.IsNullOrEmpty(pileAppel))
        {
            Console.WriteLine(string.Empty);
            Console.WriteLine(pileAppel);
        }

        return GetDialogResult(boutons);
    }

    /// <summary>
    /// The cancel check runs first, so a button set for which IsCancel holds returns Cancel even if
    /// IsNo would also hold; any set that matches neither returns Ok.
    /// </summary>
    private static EnumDialogResult GetDialogResult(EnumBoutonsDialog boutons)
    {
        if (boutons.IsCancel())
        {
            return EnumDialogResult.Cancel;
        }

        if (boutons.IsNo())
            return EnumDialogResult.No;
        return EnumDialogResult.Ok;
    }

    /// <summary>
    /// The log receives both message and messageExplicite without the emptiness check that applies
    /// to console output, where each is printed only if non-empty.
    /// </summary>
    public EnumDialogResult ShowMessageAvecMessageExplicite(string message, string messageExplicite,
        EnumCustomDialogIcons icon, EnumBoutonsDialog boutons, bool isTopmost, string caption = null,
        string detail = null, bool isAvecPileAppel = false, string pileAppel = null, string libelleAutre = null, string libelleAnnuler = null, string libelleBoutonOk = null)
    {
        if (IsLogger)
        {
            Journal.Ecrire(FichierLog, message);
            Journal.Ecrire(FichierLog, messageExplicite);
        }

        if (!string.IsNullOrEmpty(message))
        {
            Console.WriteLine(message);
        }

        if (!string.IsNullOrEmpty(messageExplicite))
        {
            Console.WriteLine(messageExplicite);
        }

        if (isAvecPileAppel && !string.IsNullOrEmpty(pileAppel))
        {
            Console.WriteLine(string.Empty);
            Console.WriteLine(pileAppel);
        }

        return GetDialogResult(boutons);
    }

    /// <summary>
    /// Only the message is logged and printed; checkBoxReturn keeps the value the caller passed in,
    /// and messageCheckBox is not shown.
    /// </summary>
    public EnumDialogResult ShowMessageWithCheckBox(string message, EnumCustomDialogIcons icon, ref bool checkBoxReturn,
        string messageCheckBox, bool isTopmost, EnumBoutonsDialog boutons, string caption = null)
    {
        if (IsLogger)
        {
            Journal.Ecrire(FichierLog, message);
        }

        Console.WriteLine(message);

        return GetDialogResult(boutons);
    }

    /// <summary>
    /// Always returns false with a null value, so the caller's validation callback is never
    /// invoked.
    /// </summary>
    public bool ShowInputDialog(string label, string caption, string valeurdefaut, out string valeursaisie,
        string explication1 = null, Func<string, IRetourAvecErreur> validation = null)
    {
        valeursaisie = null;
        return false;
    }

    public bool ShowInputDialog2Valeurs(string label, string caption, string valeurdefaut, out string valeursaisie,
        string valeurdefaut2, string label2, out string valeurSaisie2, string explication1 = null, string explication2 = null)
    {
        valeursaisie = null;
        valeurSaisie2 = null;
        return false;
    }

    public EnumDialogResult ShowSaveFileDialog(string titre, string nomFichier, string extension,
        string filter, bool isVerifierSiFichierExiste, out string filename, string repertoireInitial)
    {
        filename = null;
        return EnumDialogResult.Cancel;
    }

    public EnumDialogResult ShowOpenFileDialog(string titre, string extension, string filter, bool isVerifierSiFichierExiste, out string filename, string repertoireInitial)
    {
        filename = null;
        return EnumDialogResult.Cancel;
    }

    public EnumDialogResult ShowFolderBrowserDialog(string titre, out string repertoire, string repertoireInitial)
    {
        repertoire = null;
        return EnumDialogResult.Cancel;
    }

    /// <summary>
    /// Returns Cancel with default(T) as the output, ignoring valeurParDefaut and values.
    /// </summary>
    public EnumDialogResult ShowSelectionBox<T>(out T retour, string titre, string libelleSaisie, string libelleBoutonOk, int width, Func<T, string> getLibelle, T valeurParDefaut, params T[] values)
    {
        retour = default;
        return EnumDialogResult.Cancel;
    }

    public void FermerFenetresSeondaires()
    {

    }

    /// <summary>
    /// No windows are ever opened by this service, so there is never one to report or close.
    /// </summary>
    public bool HasWindowOuvert()
    {
        return false;
    }
}
