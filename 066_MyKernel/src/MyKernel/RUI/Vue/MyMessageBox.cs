using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Threading;
using App.Views;
using MyCore.FW.Helper;
using MyException.FW;
using MyException.FW.Interface;
using GalroVik.FW;
using GalroVik.FW.Constantes;
using GalroVik.FW.Interface;
using GalroVik.FW.MyEnum;
using GalroVik.FW.Win;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue.Fenetres;
using MyKernel.RUI.Vue.Fenetres;
using MyApp = System.Windows.Application;
using Cursor = System.Windows.Input.Cursor;

namespace MyKernel.RUI.Vue
{
    /// <summary>
    /// Dialog service. Every public method stops the splash screen first, then builds and shows the
    /// dialog inside a lambda passed to Invoquer at Normal priority. Values for out or ref
    /// parameters come back in a Tuple because the lambda cannot assign them.
    /// </summary>
    public sealed class MyMessageBox : IMessageBoxService
    {
        /// <summary>
        /// One static lock guards the window list of every instance, so adds and removes from all
        /// instances are serialized together.
        /// </summary>
        private static readonly object _Lock = new object();
        /// <summary>
        /// Last folder chosen in a folder picker, shared by all instances; empty until a first OK.
        /// volatile because it is read and written without the lock.
        /// </summary>
        private static volatile string _Path = string.Empty;
        /// <summary>
        /// Dialogs currently shown modally by this instance; only touched under _Lock.
        /// </summary>
        private readonly List<MyWindow> _Windows = new List<MyWindow>();

        #region Methodes Ouvertures de fenetres

        /// <summary>Affiche une fenêtre contenant le message envoyé. Avec des paramètrages possibles</summary>
        /// <param name="message">Message à afficher à l'utilisateur</param>
        /// <param name="icon">Type de MessageBox. Permettant d'obtenir les icones, la couleur de la fenêtre ainsi que le message audio de windows. Par défaut: Info</param>
        /// <param name="boutons">Boutons à afficher dans la message box</param>
        /// <param name="caption">Entête de la fenêtre</param>
        /// <param name="isTopmost">Mettre la fenêtre en premier plan ?</param>
        /// <param name="detail">Détail permettant d'obtenir plus d'informations. S'affiche si Afficher le détail est cochée. Par défaut est vide</param>
        /// <param name="isOuvrirDetail">Affiche le détail automatiquement</param>
        /// <param name="isAvecPileAppel">Affiche la pile d'appel générée automatiquement</param>
        /// <param name="pileAppel">Pile d'appel. Si vide est généré</param>
        /// <param name="libelleAutre">Libellé du bouton Autre</param>
        /// <param name="libelleAnnuler">Libellé du bouton Annuler</param>
        /// <returns>Permet de récupèrer le résultat du bouton cliqué par l'utilisateur.</returns>
        public EnumDialogResult ShowMessage(string message, EnumCustomDialogIcons icon, EnumBoutonsDialog boutons, string caption,
            bool isTopmost, string detail, bool isOuvrirDetail, bool isAvecPileAppel, string pileAppel, string libelleAutre, string libelleAnnuler)
        {
            // The splash screen is stopped on the calling thread, before the lambda is handed to
            // Invoquer.
            SplashScreenManager.Arreter();

            Func<EnumDialogResult> func = () =>
            {
                EnumDialogResult tmp = ShowMessageSimple2(message, null, icon, boutons, caption, isTopmost, detail, isAvecPileAppel, isOuvrirDetail,
                    pileAppel, libelleAutre, null, libelleAnnuler);
                return tmp;
            };

            EnumDialogResult resultat = func.Invoquer<EnumDialogResult>(DispatcherPriority.Normal);
            return resultat;
        }

        public EnumDialogResult ShowMessageAvecMessageExplicite(string message, string messageExplicite,
            EnumCustomDialogIcons icon, EnumBoutonsDialog boutons, bool isTopmost,
            string caption = null, string detail = null, bool isAvecPileAppel = false, string pileAppel = null,
            string libelleAutre = null, string libelleAnnuler = null, string libelleBoutonOk = null)
        {
            SplashScreenManager.Arreter();

            Func<EnumDialogResult> func = () =>
            {
                EnumDialogResult tmp = ShowMessageSimple2(message, messageExplicite, icon, boutons, caption, isTopmost, detail, isAvecPileAppel, false,
                    pileAppel, libelleAutre, libelleBoutonOk, libelleAnnuler);
                return tmp;
            };

            EnumDialogResult resultat = func.Invoquer<EnumDialogResult>(DispatcherPriority.Normal);
            return resultat;
        }

        public EnumDialogResult ShowMessageWithCheckBox(string message, EnumCustomDialogIcons icon, ref bool checkBoxReturn,
         string messageCheckBox, bool isTopmost, EnumBoutonsDialog boutons, string caption = null)
        {
            SplashScreenManager.Arreter();
            // Lambdas cannot capture ref or out parameters, so the value is copied here and the
            // new state returned through the tuple.
            bool isCoche = checkBoxReturn;

            Func<Tuple<EnumDialogResult, bool>> func = () =>
            {
                Tuple<EnumDialogResult, bool> tmp = ShowMessageWithCheckBoxInterne(message, icon, boutons, isTopmost, messageCheckBox, isCoche, caption);
                return tmp;
            };
            Tuple<EnumDialogResult, bool> retour = func.Invoquer<Tuple<EnumDialogResult, bool>>(DispatcherPriority.Normal);
            // The checkbox state is written back whatever button closed the dialog.
            checkBoxReturn = retour.Item2;
            return retour.Item1;
        }

        /// <summary>Affiche une boite de dialogue avec la possibilité de saisir une valeur</summary>
        /// <param name="label">Label de la zone de saisie</param>
        /// <param name="caption">Caption de la fenêtre</param>
        /// <param name="valeurdefaut">Valeur par défaut dans la zone de saisie</param>
        /// <param name="valeursaisie">Valeur saisie par l'utilisateur, si l'utilisateur a annulé la valeur est à null</param>
        /// <param name="explication">Explication de la zone de saisie</param>
        /// <returns></returns>
        public bool ShowInputDialog(string label, string caption, string valeurdefaut, out string valeursaisie, string explication = null, Func<string, IRetourAvecErreur> validation = null)
        {
            SplashScreenManager.Arreter();
            Func<Tuple<EnumDialogResult, string>> func = () =>
            {
                Tuple<EnumDialogResult, string> tmp = ShowInputDialogInterne(caption, label, EnumBoutonsDialog.OkCancel, valeurdefaut, explication, validation);
                return tmp;
            };
            Tuple<EnumDialogResult, string> retour = func.Invoquer<Tuple<EnumDialogResult, string>>(DispatcherPriority.Normal);
            valeursaisie = retour.Item2;
            // valeursaisie is assigned from the window whatever the button; only the return value
            // tells OK apart from the rest.
            return retour.Item1 == EnumDialogResult.Ok;
        }

        /// <summary>Affiche une fenêtre de saisie avec deux fonctions de validation</summary>
        /// <param name="label">Label de la zone de saisie</param>
        /// <param name="caption">Caption de la fenêtre</param>
        /// <param name="valeurdefaut">Valeur par défaut dans la zone de saisie</param>
        /// <param name="valeursaisie">Valeur saisie par l'utilisateur, si l'utilisateur a annulé la valeur est à null</param>
        /// <returns></returns>
        public bool ShowInputDialog2Valeurs(string label, string caption, string valeurdefaut, out string valeursaisie, string valeurdefaut2, string label2, out string valeurSaisie2,
            string explication1 = null, string explication2 = null)
        {
            SplashScreenManager.Arreter();
            Func<Tuple<EnumDialogResult, string, string>> func = () =>
            {
                // Arguments are positional: explication2 lands in the overload's explication2 slot
                // and explication1 in its explication slot, so explication1 goes with the first
                // field and explication2 with label2.
                Tuple<EnumDialogResult, string, string> tmp = ShowInputDialogInterne(caption, label, valeurdefaut, EnumBoutonsDialog.OkCancel, explication2, label2, explication1, valeurdefaut2);
                return tmp;
            };
            Tuple<EnumDialogResult, string, string> retour = func.Invoquer<Tuple<EnumDialogResult, string, string>>(DispatcherPriority.Normal);
            valeursaisie = retour.Item2;
            valeurSaisie2 = retour.Item3;
            return retour.Item1 == EnumDialogResult.Ok;
        }

        /// <summary>Permettant de lancer une fenêtre de type SaveFileDialog</summary>
        /// <param name="titre">Titre de la fenêtre</param>
        /// <param name="nomFichier">Nom du fichier par défaut (Si string.empty ou null pas de défaut)</param>
        /// <param name="extension">Extension des fichiers enregistrés (Si string.empty ou null pas de défaut)</param>
        /// <param name="filter">Permet de setter la fenêtre pour qu'elle n'affiche que certaines catégories de fichiers. Vous pouvez utiliser les constantes
        /// de GalroVik.FW.Win.Constantes.EnumFileDialogFilter suivant les extensions souhaitées. Voir GalroVik.FW.Win.Constantes.EnumFileDialogFilter pour les extensions</param>
        /// <param name="isVerifierSiFichierExiste">Vérifie si le fichier existe</param>
        /// <param name="filename">Fichier sélectionné par l'utilisateur</param>
        /// <param name="repertoireInitial">Répertoire initial du Dialog</param>
        /// <returns>Nom du fichier sélectionné par l'utilisateur</returns>
        public EnumDialogResult ShowSaveFileDialog(string titre, string nomFichier, string extension, string filter, bool isVerifierSiFichierExiste, out string filename, string repertoireInitial)
        {
            SplashScreenManager.Arreter();
            Func<Tuple<EnumDialogResult, string>> func = () =>
            {
                Tuple<EnumDialogResult, string> tmp = ShowSaveFileDialogInterne(new SaveFileDialog(), titre, nomFichier, extension, filter, isVerifierSiFichierExiste, repertoireInitial);
                return tmp;
            };
            Tuple<EnumDialogResult, string> retour = func.Invoquer<Tuple<EnumDialogResult, string>>(DispatcherPriority.Normal);
            // On cancel filename is an empty string.
            filename = retour.Item2;
            return retour.Item1;
        }

        /// <summary>Permettant de lancer une fenêtre de type OpenFileDialog</summary>
        /// <param name="titre">Titre de la fenêtre</param>
        /// <param name="extension">Extension des fichiers enregistrés (Si string.empty ou null pas de défaut)</param>
        /// <param name="filter">Permet de setter la fenêtre pour qu'elle n'affiche que certaines catégories de fichiers. Vous pouvez utiliser les constantes
        /// de GalroVik.FW.Win.Constantes.EnumFileDialogFilter suivant les extensions souhaitées. Voir GalroVik.FW.Win.Constantes.EnumFileDialogFilter pour les extensions</param>
        /// <param name="isVerifierSiFichierExiste">Vérifie si le fichier existe</param>
        /// <param name="filename">Fichier sélectionné par l'utilisateur</param>
        /// <param name="repertoireInitial">Répertoire initial du Dialog</param>
        /// <returns>Nom du fichier sélectionné par l'utilisateur</returns>
        public EnumDialogResult ShowOpenFileDialog(string titre, string extension, string filter, bool isVerifierSiFichierExiste, out string filename, string repertoireInitial)
        {
            SplashScreenManager.Arreter();
            Func<Tuple<EnumDialogResult, string>> func = () =>
            {
                // Open and save share one helper through the FileDialog base class; an open dialog
                // gets a null file name.
                Tuple<EnumDialogResult, string> tmp = ShowSaveFileDialogInterne(new OpenFileDialog(), titre, null, extension, filter, isVerifierSiFichierExiste, repertoireInitial);
                return tmp;
            };
            Tuple<EnumDialogResult, string> retour = func.Invoquer<Tuple<EnumDialogResult, string>>(DispatcherPriority.Normal);
            filename = retour.Item2;
            return retour.Item1;
        }
        /// <summary>Permettant de lancer une fenêtre de type FolderBrowserDialog</summary>
        /// <param name="titre">Titre de la fenêtre</param>
        /// <param name="repertoire">Répertoire sélectionné par l'utilisateur</param>
        /// <param name="repertoireInitial">Répertoire initial</param>
        /// <returns>Répertoire sélectionné par l'utilisteur</returns>
        public EnumDialogResult ShowFolderBrowserDialog(string titre, out string repertoire, string repertoireInitial)
        {
            SplashScreenManager.Arreter();
            Func<Tuple<EnumDialogResult, string>> func = () =>
            {
                Tuple<EnumDialogResult, string> tmp = ShowFolderBrowserDialogInterne(new FolderBrowserDialog(), titre, repertoireInitial);
                return tmp;
            };
            Tuple<EnumDialogResult, string> retour = func.Invoquer<Tuple<EnumDialogResult, string>>(DispatcherPriority.Normal);
            // On cancel repertoire is an empty string.
            repertoire = retour.Item2;
            return retour.Item1;
        }

        /// <summary>Affiche une fenêtre avec les valeurs d'une énum pour choisir une valeur</summary>
        ///<param name="retour">valeur sélectionnée par l'utilisateur. Si l'utilisateur annule, la valeur est égal à la valeur par défaut</param>
        /// <param name="titre">Titre de la fenêtre</param>
        /// <param name="libelleSaisie">Libellé au dessus du combo box</param>
        /// <param name="libelleBoutonOk">Libellé du bouton OK</param>
        /// <param name="width">Taille de la fenêtre en largeur</param>
        /// <param name="getLibelle">Fonction qui permet de récupérer le libellé de l'enum</param>
        /// <param name="valeurParDefaut">Valeur par défaut</param>
        /// <param name="values">Valeurs de l'enum à afficher dans le combobox</param>
        /// <returns>Valeur sélectionnée par l'utilisateur, si l'utilisateur annule, la valeur est égal à la valeur par défaut</returns>
        public EnumDialogResult ShowSelectionBox<T>(out T retour, string titre, string libelleSaisie, string libelleBoutonOk,
            int width, Func<T, string> getLibelle, T valeurParDefaut, params T[] values)
        {
            SplashScreenManager.Arreter();
            Func<Tuple<EnumDialogResult, T>> func = () =>
            {
                var tmp = ShowSelectionBoxInterne(titre, libelleSaisie, libelleBoutonOk, width, getLibelle, valeurParDefaut, values);
                return tmp;
            };
            Tuple<EnumDialogResult, T> result = func.Invoquer<Tuple<EnumDialogResult, T>>(DispatcherPriority.Normal);
            // retour is the window's ValeurSelectionnee for every button, not only OK.
            retour = result.Item2;
            return result.Item1;
        }

        private Tuple<EnumDialogResult, T> ShowSelectionBoxInterne<T>(string titre, string libelleSaisie, string libelleBoutonOk,
            int width, Func<T, string> getLibelle, T valeurParDefaut, T[] values)
        {
            // SelectionDialogWindow works on object, so the labelling function and the values are
            // boxed here and the chosen value cast back to T on return.
            Func<object, string> getLibelleObject = (o) => getLibelle((T)o);
            // Select is lazy; values is enumerated only when the window reads it.
            IEnumerable<object> valuesObject = values.Select(l => (object)l);
            SelectionDialogWindow winSelection = new SelectionDialogWindow(titre, libelleSaisie, libelleBoutonOk,
                width, getLibelleObject, valeurParDefaut, valuesObject);
            winSelection.SetOwner(GetWindowQuiDoitEtreParent());
            // The override cursor is saved before being cleared and put back after the dialog
            // closes, so a cursor set by the caller survives the dialog.
            Cursor old = Mouse.OverrideCursor;
            WindowHelper.SetCursorNull();
            // Registered before ShowDialog and removed after it returns, so
            // FermerFenetresSeondaires and HasWindowOuvert see only dialogs still open. The lock
            // is never held across ShowDialog, which blocks until the window closes.
            lock (_Lock)
            {
                _Windows.Add(winSelection);
            }
            winSelection.ShowDialog();
            lock (_Lock)
            {
                _Windows.Remove(winSelection);
            }
            WindowHelper.SetCursor(old);
            if (winSelection.GetDialogResult() == EnumDialogResult.Ok)
            {
                return new Tuple<EnumDialogResult, T>(winSelection.GetDialogResult(), (T)winSelection.ValeurSelectionnee);
            }
            else
            {
                return new Tuple<EnumDialogResult, T>(winSelection.GetDialogResult(), (T)winSelection.ValeurSelectionnee);
            }
        }

        #endregion Methodes Ouvertures de fenetres

        #region Méthodes privées

        private Tuple<EnumDialogResult, string> ShowSaveFileDialogInterne(FileDialog dialog, string titre, string nomFichier, string extension, string filter,
            bool isVerifierSiFichierExiste, string repertoireInitial)
        {
            string retour = String.Empty;
            dialog.AutoUpgradeEnabled = true;
            dialog.ValidateNames = true;
            dialog.Title = titre;
            // An empty initial directory is left unset so the dialog's own default applies.
            if (!string.IsNullOrEmpty(repertoireInitial)) { dialog.InitialDirectory = repertoireInitial; }
            dialog.DefaultExt = extension;
            // WinForms throws ArgumentException for a filter not made of "label|pattern" pairs;
            // null or empty shows all files.
            dialog.Filter = filter;
            dialog.FileName = nomFichier;
            dialog.CheckFileExists = isVerifierSiFichierExiste;
            Cursor old = Mouse.OverrideCursor;
            WindowHelper.SetCursorNull();
            DialogResult dialogResult = dialog.ShowDialog();
            WindowHelper.SetCursor(old);
            // Yes is treated like OK; every other result maps to Cancel with an empty string.
            if (dialogResult == DialogResult.OK || dialogResult == DialogResult.Yes)
            {
                retour = dialog.FileName;
                return new Tuple<EnumDialogResult, string>(EnumDialogResult.Ok, retour);
            }
            return new Tuple<EnumDialogResult, string>(EnumDialogResult.Cancel, retour);
        }

        private Tuple<EnumDialogResult, string> ShowFolderBrowserDialogInterne(FolderBrowserDialog dialog, string titre, string repertoireInitial)
        {
            string retour = String.Empty;
            // Browsing is rooted at the computer level so every drive can be reached.
            dialog.RootFolder = Environment.SpecialFolder.MyComputer;
            dialog.Description = titre;
            if (!string.IsNullOrEmpty(repertoireInitial))
            {
                dialog.SelectedPath = repertoireInitial;
            }
            else
            {
                // With no initial folder, the last folder chosen through this service is proposed;
                // empty on first use.
                dialog.SelectedPath = _Path;
            }
            Cursor old = Mouse.OverrideCursor;
            WindowHelper.SetCursorNull();
            DialogResult dialogResult = dialog.ShowDialog();
            WindowHelper.SetCursor(old);
            if (dialogResult == DialogResult.OK || dialogResult == DialogResult.Yes)
            {
                retour = dialog.SelectedPath;
                // Remembered only on OK or Yes, so a cancel keeps the previous folder.
                _Path = retour;
                return new Tuple<EnumDialogResult, string>(EnumDialogResult.Ok, retour);
            }
            return new Tuple<EnumDialogResult, string>(EnumDialogResult.Cancel, retour);
        }

        private Tuple<EnumDialogResult, bool> ShowMessageWithCheckBoxInterne(string message, EnumCustomDialogIcons icon, EnumBoutonsDialog boutons, bool isTopmost,
            string messageCheckBox, bool isCheckBoxChecked, string caption)
        {
            MessageDialog fenetre = new MessageDialog(message, null, boutons, isCheckBoxChecked, messageCheckBox, icon, isTopmost, caption);
            fenetre.SetOwner(GetWindowQuiDoitEtreParent());
            Cursor oldCursor = Mouse.OverrideCursor;
            WindowHelper.SetCursorNull();
            lock (_Lock)
            {
                _Windows.Add(fenetre);
            }
            fenetre.ShowDialog();
            lock (_Lock)
            {
                _Windows.Remove(fenetre);
            }
            WindowHelper.SetCursor(oldCursor);
            return new Tuple<EnumDialogResult, bool>(fenetre.GetResult(), fenetre.IsCheckBoxChecked);
        }

        private EnumDialogResult ShowMessageSimple2(string message, string messageExplicite, EnumCustomDialogIcons icon, EnumBoutonsDialog boutons,
           string caption, bool isTopmost, string detail, bool isAvecPileAppel, bool isOuvrirDetail, string pileAppel, string libelleAutre,
           string libelleBoutonOk, string libelleAnnuler)
        {
            MessageDialog fenetre = new MessageDialog(message, messageExplicite, icon, boutons, caption, isTopmost, detail, isAvecPileAppel,
                isOuvrirDetail, pileAppel, libelleAutre, libelleBoutonOk, libelleAnnuler);
            fenetre.SetOwner(GetWindowQuiDoitEtreParent());
            Cursor oldCursor = Mouse.OverrideCursor;
            WindowHelper.SetCursorNull();
            lock (_Lock)
            {
                _Windows.Add(fenetre);
            }
            // The catch keeps the list removal and cursor restore running when ShowDialog throws;
            // the exception is only written to the console and the result read from the window is
            // still returned.
            try
            {
                fenetre.ShowDialog();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            lock (_Lock)
            {
                _Windows.Remove(fenetre);
            }
            WindowHelper.SetCursor(oldCursor);
            return fenetre.GetResult();
        }

        private Tuple<EnumDialogResult, string> ShowInputDialogInterne(string caption, string label, EnumBoutonsDialog boutons,
            string valeurDefaut, string explication, Func<string, IRetourAvecErreur> validation = null)
        {
            DialogWindow fenetre = new DialogWindow(boutons, label, caption, valeurDefaut, explication, null, null, null, EnumCustomDialogIcons.None, validation);
            fenetre.SetOwner(GetWindowQuiDoitEtreParent());
            Cursor oldCursor = Mouse.OverrideCursor;
            WindowHelper.SetCursorNull();
            lock (_Lock)
            {
                _Windows.Add(fenetre);
            }
            fenetre.ShowDialog();
            lock (_Lock)
            {
                _Windows.Remove(fenetre);
            }
            WindowHelper.SetCursor(oldCursor);
            return Tuple.Create(fenetre.GetDialogResult(), fenetre.Valeur1);
        }

        private Tuple<EnumDialogResult, string, string> ShowInputDialogInterne(string caption, string label, string valeurDefaut, EnumBoutonsDialog boutons,
            string explication2, string label2, string explication, string valeurDefaut2)
        {
            DialogWindow fenetre = new DialogWindow(boutons, label, caption, valeurDefaut, explication, label2, explication2,
                valeurDefaut2, EnumCustomDialogIcons.None, null);
            fenetre.SetOwner(GetWindowQuiDoitEtreParent());
            Cursor oldCursor = Mouse.OverrideCursor;
            WindowHelper.SetCursorNull();
            lock (_Lock)
            {
                _Windows.Add(fenetre);
            }
            fenetre.ShowDialog();
            lock (_Lock)
            {
                _Windows.Remove(fenetre);
            }
            WindowHelper.SetCursor(oldCursor);
            return Tuple.Create(fenetre.GetDialogResult(), fenetre.Valeur1, fenetre.Valeur2);
        }

        /// <summary>
        /// Returns null when there is no application, no main window, or IsIn rejects the
        /// dispatcher thread state against Running and Background; the dialog then opens without an
        /// owner.
        /// </summary>
        private static Window GetWindowQuiDoitEtreParent()
        {
            // ICI ON NE PEUT PAS INVOQUER LE DISPATCHEUR PARCE QUE LES MESSAGEBOX BLOQUENT LE THREAD DONC ON RISQUE UN DEADLOCK
            if (MyApp.Current is null || MyApp.Current.MainWindow is null || !MyApp.Current.Dispatcher.Thread.ThreadState.IsIn(System.Threading.ThreadState.Running, System.Threading.ThreadState.Background))
            {
                return null;
            }
            // The last visible window in Application.Windows that is not the splash becomes the
            // owner; null when none is visible.
            Window lastOuvert = MyApp.Current.Windows.OfType<Window>().LastOrDefault(l => l.IsVisible && !(l is SplashWindow));
            return lastOuvert;
        }

        /// <summary>
        /// Ferme les fenêtres ouvertes sauf le splashscreen et la fenêtre principale
        /// Utiliser avec prudence
        /// </summary>
        public void FermerFenetresSeondaires()
        {
            // The lock is held for the whole loop, so no other thread can add or remove a window
            // while the list is walked.
            lock (_Lock)
            {
                foreach (var win in _Windows)
                {
                    try
                    {
                        // WPF throws when DialogResult is set on a window not shown modally; the
                        // empty catch lets Close still run for such windows.
                        win.DialogResult = false;
                    }
                    catch { }
                    win.Close();
                }
                // After the clear, the Remove calls made when each ShowDialog returns find nothing
                // and do nothing.
                _Windows.Clear();
            }
            MethodesNatives.EnumThreadWndProc threadDelegate = new MethodesNatives.EnumThreadWndProc(CheckWindow);
            // Only top-level windows owned by the calling thread are enumerated, so the splash is
            // reached only when this runs on the thread that created it.
            MethodesNatives.EnumThreadWindows(MethodesNatives.GetCurrentThreadId(), threadDelegate, IntPtr.Zero);
            // Keeps the callback delegate reachable until EnumThreadWindows returns; otherwise the
            // GC could collect it while native code is still calling it.
            GC.KeepAlive(threadDelegate);
        }

        /// <summary>
        /// Counts only message, input and selection dialogs; file and folder pickers are never
        /// added to the list.
        /// </summary>
        public bool HasWindowOuvert()
        {
            lock (_Lock)
            {
                return _Windows.Count > 0;
            }
        }

        private static bool CheckWindow(IntPtr hwnd, IntPtr lParam)
        {
            // A class name longer than the buffer comes back truncated and will not match the
            // constant.
            StringBuilder classname = new StringBuilder(260);
            MethodesNatives.GetClassName(hwnd, classname, classname.Capacity);
            // Every window whose class matches is closed; the callback always returns true so
            // enumeration continues past a match.
            if (classname.ToString() == Constantes.MACLASSEDUSPLASHSCREEN)
            {
                // SendMessage is synchronous: it returns once the splash window has processed
                // WM_CLOSE.
                MethodesNatives.SendMessage(hwnd, MethodesNatives.WM_CLOSE, IntPtr.Zero, IntPtr.Zero);  // X close button
            }
            // <-- iterate through all the windows owned by the thread
            return true;
        }
        #endregion Méthodes privées
    }
}
