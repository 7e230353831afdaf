/*
 * Forwards message boxes, text and number prompts, file and folder pickers and selection lists to
 * the single IMessageBoxService stored by Initialiser. Initialiser must run before any Show,
 * Fermer or HasWindowOuvert call: none of them check the field, so a null service makes the call
 * throw NullReferenceException. The short overloads (ShowQuestion, ShowInformation, ShowWarning,
 * the heading overload) all end up in the main ShowMessage. ShowException and
 * ShowRetourAvecErreurEtWarning wrap their input in a RetourAvecErreur and pass it to
 * ShowRetourAvecErreur, which chooses the title, icon and text itself. The number prompts reuse
 * the text dialog and ask again until the text parses or the user cancels.
 */
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Interface;
using GalroVik.FW.MyEnum;
using MyTranslation.FW;
using System;

namespace GalroVik.FW.Classe
{
    public static class Prompt
    {
        /// <summary>
        /// One service shared by every method of the class; each Initialiser call replaces it, so
        /// the last call wins.
        /// </summary>
        private static IMessageBoxService _messageboxservice;

        /// <summary>
        /// The argument is not checked, so passing null puts the class back into the state
        /// IsInitialised reports as false.
        /// </summary>
        public static void Initialiser(IMessageBoxService messageboxservice)
        {
            _messageboxservice = messageboxservice;
        }
        /// <summary>
        /// The Show methods do not check the service themselves, so callers that may run before
        /// start-up completes can use this to test first.
        /// </summary>
        public static bool IsInitialised()
        {
            return _messageboxservice != null;
        }

        /// <summary>
        /// okText, when given, labels the OK button; the service takes it through ShowMessageAvecMessageExplicite.
        /// </summary>
        public static EnumDialogResult ShowMessage(String message, EnumCustomDialogIcons icon, EnumBoutonsDialog boutons = EnumBoutonsDialog.Ok, string caption = null, string detail = null, bool isOuvrirDetail = false, bool hasPileAppel = false, string pileAppel = null, string libelleAutre = null, string libelleAnnuler = null, bool isTopmost = false, string okText = null)
        {
            // A non-null okText switches to the explicit-message call with a null explicit
            // message, and isOuvrirDetail is not passed on that path. The two service methods also
            // take isTopmost at different positions, before caption here and after it below.
            if (okText != null)
                return _messageboxservice.ShowMessageAvecMessageExplicite(message, null, icon, boutons, isTopmost, caption, detail, hasPileAppel, pileAppel, libelleAutre, libelleAnnuler, okText);
            return _messageboxservice.ShowMessage(message, icon, boutons, caption, isTopmost, detail, isOuvrirDetail, hasPileAppel, pileAppel, libelleAutre, libelleAnnuler);
        }

        /// <summary>
        /// A message whose custom button (EnumBoutonsDialog.BoutonPerso) reads optionCaption.
        /// </summary>
        public static EnumDialogResult ShowMessage(String message, EnumCustomDialogIcons icon, EnumBoutonsDialog boutons, string caption, string detail, string optionCaption)
        {
            // Only the custom button's label is passed, by name, so every other optional argument
            // keeps its default.
            return ShowMessage(message, icon, boutons, caption, detail, libelleAutre: optionCaption);
        }

        /// <summary>
        /// A message under a heading (the diagnostics window); the element it is shown beside is left to the
        /// service. With manageException, a failure to show it goes to the console instead of up.
        /// </summary>
        public static EnumDialogResult ShowMessage(string entete, EnumCustomDialogIcons icon, object anchorElement, string titre, string message, bool manageException)
        {
            try
            {
                // The caption is titre, or entete only when titre is null; an empty titre still
                // wins.
                return ShowMessage(message, icon, EnumBoutonsDialog.Ok, titre ?? entete);
            }
            catch (Exception ex) when (manageException)
            {
                // Reached only when manageException is true, because of the when filter; otherwise
                // the exception goes up unchanged. Only the message is written, not the stack, and
                // Cancel is returned so the caller sees a non-OK result.
                GalroVik.FW.Diagnostics.ConsoleHelper.WriteLine(ex.Message);
                return EnumDialogResult.Cancel;
            }
        }

        public static void ShowMessage(String message)
        {
            ShowInformation(message);
        }

        public static EnumDialogResult ShowQuestion(String message, string caption = null)
        {
            // Yes/No buttons with the Question icon; the caller reads the answer from the returned
            // result.
            return ShowMessage(message, EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNo, caption);
        }
        public static void ShowInformation(String message)
        {
            ShowMessage(message, EnumCustomDialogIcons.Information, EnumBoutonsDialog.Ok);
        }
        public static void ShowWarning(String message)
        {
            ShowMessage(message, EnumCustomDialogIcons.Warning, EnumBoutonsDialog.Ok);
        }

        public static EnumDialogResult ShowMessageAvecMessageExplicite(String message, String messageExplicite, EnumCustomDialogIcons icon, EnumBoutonsDialog boutons, string caption = null, string detail = null, bool hasPileAppel = false, string pileAppel = null, string libelleAutre = null, string libelleAnnuler = null, string libelleBoutonOk = null, bool isTopmost = false)
        {
            return _messageboxservice.ShowMessageAvecMessageExplicite(message, messageExplicite, icon, boutons, isTopmost, caption, detail, hasPileAppel, pileAppel, libelleAutre, libelleAnnuler, libelleBoutonOk);
        }

        public static void ShowRetourAvecErreur(IRetourAvecErreur retour, string title = "")
        {
            string titre;
            EnumCustomDialogIcons icone;
            // Example: IsException false and MessageErreur "Disk full" gives the warning title and
            // Warning icon. An empty message, even on a cancelled return, gives the incident title
            // and Erreur icon.
            if (retour.IsException || string.IsNullOrEmpty(retour.MessageErreur))
            {
                titre = Traduction.rs_IncidentSurvenu;
                icone = EnumCustomDialogIcons.Erreur;
            }
            else
            {
                titre = Traduction.rs_Avertissement;
                icone = EnumCustomDialogIcons.Warning;
            }
            // A non-empty title overrides the computed one; the default empty string keeps it.
            if (!string.IsNullOrEmpty(title))
                titre = title;

            string message;
            // The text comes from MessageErreur first, then the cancellation text when IsAnnuled,
            // then the generic incident text.
            if (!string.IsNullOrEmpty(retour.MessageErreur))
                message = retour.MessageErreur;
            else if (retour.IsAnnuled)
                message = Traduction.rs_TraitementAnnuled;
            else
                message = Traduction.rs_IncidentSurvenu;

            // Goes straight to the service, always topmost and with the detail closed.
            // DetailErreur is trimmed, and a null detail stays null. The call stack is offered
            // only when IsException is true.
            _messageboxservice.ShowMessage(message, icone, EnumBoutonsDialog.Ok, titre, true, retour.DetailErreur?.Trim(), false, retour.IsException, retour.PileAppel, null, null);
        }

        public static void ShowRetourAvecErreurEtWarning(RetourAvecErreurEtWarning retour)
        {
            // Message and Detail are repackaged as a RetourAvecErreur, and string.Empty keeps the
            // default title choice.
            ShowRetourAvecErreur(new RetourAvecErreur(false, retour.Message, retour.Detail), string.Empty);
        }

        public static void ShowException(Exception ex, bool isAvecPileAppel = true, string message = null)
        {
            // The exception, the stack flag and the optional message go into a RetourAvecErreur,
            // which ShowRetourAvecErreur then shows.
            ShowRetourAvecErreur(new RetourAvecErreur(ex, isAvecPileAppel, message), string.Empty);
        }

        public static EnumDialogResult ShowMessageWithCheckBox(String message, EnumCustomDialogIcons icon, ref bool checkBoxReturn, String messageCheckBox,
            EnumBoutonsDialog boutons, string caption = null, bool isTopmost = false)
        {
            // The service takes isTopmost before boutons, unlike this method's own parameter
            // order; checkBoxReturn is passed by ref so the service can set it.
            return _messageboxservice.ShowMessageWithCheckBox(message, icon, ref checkBoxReturn, messageCheckBox, isTopmost, boutons, caption);
        }

        public static bool ShowInputDialog(string label, string caption, string valeurdefaut, out string valeursaisie, string explication = null, Func<string, IRetourAvecErreur> validation = null)
        {
            return _messageboxservice.ShowInputDialog(label, caption, valeurdefaut, out valeursaisie, explication, validation);
        }

        public static bool ShowInputDialog2Valeurs(string label, string caption, string valeurdefaut, out string valeursaisie, string valeurdefaut2, string label2, out string valeurSaisie2, string explication1 = null, string explication2 = null)
        {
            return _messageboxservice.ShowInputDialog2Valeurs(label, caption, valeurdefaut, out valeursaisie, valeurdefaut2, label2, out valeurSaisie2, explication1, explication2);
        }

        public static bool ShowInputDialogForDouble(string label, string caption, double valeurdefaut, out double valeursaisie, string explication = null)
        {
            bool retour = false;
            string valeurRecu;
            bool erreurDouble;
            string libelleSansMessageErreur = label;
            do
            {
                // Each round shows valeurdefaut again, not the rejected text.
                // valeurdefaut.ToString and double.TryParse both use the current culture, so the
                // default text parses back.
                retour = _messageboxservice.ShowInputDialog(libelleSansMessageErreur, caption, valeurdefaut.ToString(), out valeurRecu, explication); // le libellé de la question est remplacé par le message d'erreur
                erreurDouble = !double.TryParse(valeurRecu, out valeursaisie);
                // From the second round on, the label is replaced by the "enter a number" text.
                // Example: typing "abc" fails TryParse, and the dialog reopens with that text as
                // its label.
                libelleSansMessageErreur = Traduction.rs_VeuillezSaisirUnNombre;
            } while (retour && erreurDouble);
            // Reached after a parse that succeeded. On cancel the loop ends with valeursaisie left
            // as TryParse set it, which is 0 when the text did not parse.
            if (retour)
                valeursaisie = double.Parse(valeurRecu);
            return retour;
        }

        public static bool ShowInputDialogForInt(string label, string caption, double valeurdefaut, out int valeursaisie, string explication = null)
        {
            bool retour = false;
            string valeurRecu;
            bool erreurEntier;
            string libelleSansMessageErreur = label;
            do
            {
                // The default is a double, so its text is what the user first sees. For example,
                // 3.0 prints as "3", which int.TryParse accepts.
                retour = _messageboxservice.ShowInputDialog(libelleSansMessageErreur, caption, valeurdefaut.ToString(), out valeurRecu, explication); // le libellé de la question est remplacé par le message d'erreur
                erreurEntier = !int.TryParse(valeurRecu, out valeursaisie);
                libelleSansMessageErreur = Traduction.rs_VeuillezSaisirUnNombre;
            } while (retour && erreurEntier);
            if (retour)
                valeursaisie = int.Parse(valeurRecu);
            return retour;
        }

        public static EnumDialogResult ShowSaveFileDialog(string titre, string nomFichier, string extension, string filter, bool isVerifierSiFichierExiste, out string filename, string repertoireInitial = "")
        {
            // The chosen path comes back through filename, filled in by the service; the dialog
            // result tells the caller whether to use it.
            return _messageboxservice.ShowSaveFileDialog(titre, nomFichier, extension, filter, isVerifierSiFichierExiste, out filename, repertoireInitial);
        }

        public static EnumDialogResult ShowOpenFileDialog(string titre, string extension, string filter, bool isVerifierSiFichierExiste, out string filename, string repertoireInitial = "")
        {
            return _messageboxservice.ShowOpenFileDialog(titre, extension, filter, isVerifierSiFichierExiste, out filename, repertoireInitial);
        }

        public static EnumDialogResult ShowFolderBrowserDialog(string titre, out string repertoire, string repertoireInitial = "")
        {
            return _messageboxservice.ShowFolderBrowserDialog(titre, out repertoire, repertoireInitial);
        }

        public static EnumDialogResult ShowSelectionBox<T>(out T retour, string titre, string libelleSaisie, string libelleBoutonOk, int width, Func<T, string> getLibelle, T valeurParDefaut, params T[] values)
        {
            // Forwards the generic selection list; getLibelle turns each value into its displayed
            // text, and the chosen value comes back through retour.
            return _messageboxservice.ShowSelectionBox(out retour, titre, libelleSaisie, libelleBoutonOk, width, getLibelle, valeurParDefaut, values);
        }
        public static void FermerFenetresSeondaires()
        {
            _messageboxservice.FermerFenetresSeondaires();
        }

        public static bool HasWindowOuvert()
        {
            return _messageboxservice.HasWindowOuvert();
        }
    }
}
