/*
 * Abstraction over user dialogs, so callers can show messages, prompts, file and folder pickers
 * and selection lists without depending on a UI toolkit. Choices come back as EnumDialogResult or
 * a bool, with entered text or paths returned through out parameters. The service also closes
 * secondary windows and reports whether any window is open.
 */
using GalroVik.FW.MyEnum;

namespace GalroVik.FW.Interface
{
    public interface IMessageBoxService
    {
        EnumDialogResult ShowMessage(string message, EnumCustomDialogIcons icon, EnumBoutonsDialog boutons, string caption, bool isTopmost, string detail, bool isOuvrirDetail, bool isAvecPileAppel, string pileAppel, string libelleAutre, string libelleAnnuler);
        EnumDialogResult ShowMessageAvecMessageExplicite(string message, string messageExplicite, EnumCustomDialogIcons icon, EnumBoutonsDialog boutons, bool isTopmost, string caption = null, string detail = null, bool isAvecPileAppel = false, string pileAppel = null, string libelleAutre = null, string libelleAnnuler = null, string libelleBoutonOk = null);
        /// <summary>
        /// checkBoxReturn is ref, so the caller's variable both supplies a value and receives the
        /// checkbox result.
        /// </summary>
        EnumDialogResult ShowMessageWithCheckBox(string message, EnumCustomDialogIcons icon, ref bool checkBoxReturn, string messageCheckBox, bool isTopmost, EnumBoutonsDialog boutons, string caption = null);

        /// <summary>
        /// validation, when supplied, receives the entered text and reports problems as an
        /// IRetourAvecErreur; the bool result and valeursaisie carry the outcome.
        /// </summary>
        bool ShowInputDialog(string label, string caption, string valeurdefaut, out string valeursaisie, string explication1 = null, System.Func<string, global::MyException.FW.Interface.IRetourAvecErreur> validation = null);
        bool ShowInputDialog2Valeurs(string label, string caption, string valeurdefaut, out string valeursaisie, string valeurdefaut2, string label2, out string valeurSaisie2, string explication1 = null, string explication2 = null);

        EnumDialogResult ShowSaveFileDialog(string titre, string nomFichier, string extension, string filter, bool isVerifierSiFichierExiste, out string filename, string repertoireInitial);

        EnumDialogResult ShowOpenFileDialog(string titre, string extension, string filter, bool isVerifierSiFichierExiste, out string filename, string repertoireInitial);

        EnumDialogResult ShowFolderBrowserDialog(string titre, out string repertoire, string repertoireInitial);

        /// <summary>
        /// getLibelle turns each candidate in values into its displayed text; the chosen item, of
        /// the same type T, comes back through retour.
        /// </summary>
        EnumDialogResult ShowSelectionBox<T>(out T retour, string titre, string libelleSaisie, string libelleBoutonOk, int width, System.Func<T, string> getLibelle, T valeurParDefaut, params T[] values);

        void FermerFenetresSeondaires();

        bool HasWindowOuvert();
    }
}
