/*
 * Wraps one formula as a view model that the formula list binds to and that AvalonEdit's
 * completion window shows through ICompletionData. Built-in formulas take their name, parameter
 * list and display text from their EnumFormule value for a given language, and LoadText rereads
 * them when the language changes. The other constructor builds a parameterless entry from a plain
 * name. The search text kept in isNull drives the bold highlighting in Content,
 * BuildParameterPanel renders the call signature with one parameter in bold, and Complete inserts
 * the call skeleton into the editor. A double-click command raises a private event that gets at
 * most one handler, through SubscribeInvalidated.
 */
#region Using

using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule.Helper;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;

using MyKernel.BI.Helper;
using MyTranslation.FW.MyEnum;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using System.Windows.Media;

#endregion

namespace MyKernel.RUI.VueModele
{
    public sealed class FormuleVM : SelectedBaseVM, ICompletionData, IRecherchable
    {
        #region Fields

        private readonly EnumFormule               enumFormule;
        /// <summary>
        /// True only for entries built from the language-aware constructor; LoadText does nothing
        /// for the others, so their name and text stay as given.
        /// </summary>
        private readonly bool                      isFormuleIntern;
        private string                             nom;
        /// <summary>
        /// Property names are computed once and reused by each setter's OnPropertyChanged call and
        /// by NotifyTextAndHelpChanged.
        /// </summary>
        internal static readonly string            NomPropertyName = ReflexionHelper<FormuleVM>.GetNomMembreAvecAjout(_ => _.Nom);
        private string                             texteFormule;
        private static readonly string             PropertyTexteFormuleName = ReflexionHelper<FormuleVM>.GetNomMembreAvecAjout(_ => _.TexteFormule);
        private string                             aide;
        private static readonly string             PropertyAideName = ReflexionHelper<FormuleVM>.GetNomMembreAvecAjout(_ => _.Aide);
        private List<string>                       parametres;
        /// <summary>
        /// Holds the current search text, not a null marker: Content bolds each case-insensitive
        /// occurrence of it in Text, and an empty value turns highlighting off.
        /// </summary>
        private string                             isNull;
        private readonly bool                       isIntegreeSQL;
        private readonly bool                       isIntegreeExcel;
        private ICommand                            formuleDoubleCliqueCommand;

        #endregion

        #region Constructeur

        /// <summary>
        /// Built-in entry: name, parameters and text come from LoadText for language n, and x is
        /// passed on to the SQL compatibility check.
        /// </summary>
        internal FormuleVM(EnumFormule e, EnumLangue n, ISelecteur t, bool x) : base(t)
        {
            enumFormule = e;
            isFormuleIntern = true;

            LoadText(n);
            Aide = e.GetAide();

            isIntegreeExcel = e.IsCompatibleExcel();
            isIntegreeSQL = e.IsCompatibleSQL(x);
        }

        /// <summary>
        /// Name-only entry: n serves as both Nom and TexteFormule, the parameter list is empty so
        /// no parentheses are ever completed, and x seeds the search text.
        /// </summary>
        internal FormuleVM(EnumFormule e, string n, ISelecteur t, string x="") : base(t)
        {
            enumFormule = e;
            isFormuleIntern = false;
            TexteFormule = n;
            Aide = e.GetAide();
            Nom = n;

            isIntegreeExcel = false;
            isIntegreeSQL = false;

            Parametres = new List<string>();

            isNull = x;
        }

        #endregion

        #region Langue

        public string Nom
        {
            get => nom;
            set
            {
                nom = value;
                OnPropertyChanged (NomPropertyName);
            }
        }

        #endregion

        public string TexteFormule
        {
            get => texteFormule;
            private set
            {
                texteFormule = value;
                OnPropertyChanged (PropertyTexteFormuleName);
            }
        }
        public string Aide
        {
            get => aide;
            private set
            {
                aide = value;
                OnPropertyChanged (PropertyAideName);
            }
        }

        public List<string> Parametres
        {
            get => parametres;
            private set => parametres = value;
        }

        public bool HasParametre => Parametres.Count > 0; 

        /// <summary>
        /// Changes only the field, raising no notification, so Content shows the new highlighting
        /// the next time it is read.
        /// </summary>
        internal void SetSearchText(string n)
        {
            isNull = n;
        }


        /// <summary>
        /// Builds the call skeleton: the name, then parentheses holding "@," passed to Repeter with
        /// one less than the number of parameters not ending in ":", because those ending in ":"
        /// are not counted as arguments.
        /// </summary>
        internal string GetCompletionText()
        {
            return Nom + (HasParametre ? "(" + "@,".Repeter(Parametres.Count(_=>!_.EndsWith(":"))-1) + ")" : string.Empty);
        }
        

        public bool IsCompatibleSQL => isIntegreeSQL;
        public bool IsCompatibleExcel => isIntegreeExcel;

        #region RefreshLangue

        /// <summary>
        /// Expects the enum's text array to hold the name first and the parameters after it. An
        /// empty array still resets TexteFormule but keeps the previous name and parameters.
        /// </summary>
        internal void LoadText(EnumLangue n)
        {
            if (!isFormuleIntern) return;
            string[] f = enumFormule.GetTexteFormule(n);
            TexteFormule = FormuleBIHelper.GetTexteFormuleToString(f);
            if (f.Length != 0)
            {
                Nom = f[0];
                Parametres = f.Skip(1).ToList();
            }
        }
        #endregion





        #region DoubleCommand

        /// <summary>
        /// Created on first read and then cached, so bindings always get the same command instance.
        /// </summary>
        public ICommand FormuleDoubleCliqueCommand => formuleDoubleCliqueCommand ?? (formuleDoubleCliqueCommand = new DelegateCommand(() =>
                                                                    {
                                                                        DoubleClicked();
                                                                    }));

        #endregion


        #region DoubleCliked (public pour VueModèle)

        private EventHandler DoubleCliked;
        /// <summary>
        /// Adds a handler without a lock: it combines against a snapshot and retries until
        /// CompareExchange shows that no other thread replaced the field in between.
        /// </summary>
        private void DoubleClicked(EventHandler value)
        {
            var handler = DoubleCliked;
            EventHandler compareValue;
            do
            {
                compareValue = handler;
                var newValue = (EventHandler)Delegate.Combine(compareValue, value);
                handler = System.Threading.Interlocked.CompareExchange(ref DoubleCliked, newValue, compareValue);
            } while (handler != compareValue);
        }

        /// <summary>
        /// Mirrors the add loop, removing the handler with the same compare-and-retry step.
        /// </summary>
        private void UnDoubleClicked(EventHandler value)
        {
            var handler = DoubleCliked;
            EventHandler compareValue;
            do
            {
                compareValue = handler;
                var newValue = (EventHandler)Delegate.Remove(compareValue, value);
                handler = System.Threading.Interlocked.CompareExchange(ref DoubleCliked, newValue, compareValue);
            } while (handler != compareValue);
        }

        private void DoubleClicked()
        {
            DoubleCliked?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Subscribes only when no handler is attached yet, so later calls are ignored and the
        /// first handler keeps receiving double-clicks.
        /// </summary>
        internal void SubscribeInvalidated(EventHandler e)
        {
            if (DoubleCliked==null)
            {
                DoubleClicked (e);
            }
        }

        #endregion
        

        /// <summary>
        /// Replaces the typed segment with the skeleton from GetCompletionText, then, only when
        /// parameters exist, moves the caret back into the parentheses.
        /// </summary>
        void ICompletionData.Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs)
        {
            textArea.Document.Replace(completionSegment, GetCompletionText());
            if (HasParametre)
            {
                int nb = Parametres.Count(_ => !_.EndsWith (":"));
                // Steps the caret back from the end of the inserted text so it lands inside the
                // parentheses, by two columns per parameter not ending in ":" less one; e.g. two
                // such parameters move it 3 columns left.
                textArea.Caret.Column -= nb * 2 - 1;
            }
        }

        public ImageSource Image => null;

        public string Text => TexteFormule;

        /// <summary>
        /// Returns plain Text unless search text is set. The lowercased text is split on the
        /// lowercased search string, and those piece lengths are used to cut the original Text, so
        /// each match keeps its original casing in bold.
        /// </summary>
        public object Content
        {
            get
            {
                if (!string.IsNullOrEmpty(isNull))
                {
                    // Split returns at least one element, so the loop below runs and the panel is
                    // returned whenever search text is set. For example, Text "SommeSi" with
                    // search "som" splits into "" and "mesi", which gives the pieces "", bold
                    // "Som" and "meSi".
                    string[] texte = Text.ToLower().Split(new[] { isNull.ToLower() },StringSplitOptions.None);

                    var sp = new StackPanel {Orientation = Orientation.Horizontal,Margin=new Thickness(0) };
        
                    // Running offset into Text. It advances by a match length before each piece
                    // after the first, because a match sat between every two pieces.
                    int acc = 0; 
                    var first = true;
                    foreach (var item in texte)
                    {
                        if (!first)
                        {
                            sp.Children.Add(new TextBlock { Text = Text.Substring(acc, isNull.Length), FontWeight = FontWeights.Bold});
                            acc += isNull.Length;
                        }
                        sp.Children.Add(new TextBlock { Text = Text.Substring(acc, item.Length) });
                        acc += item.Length;
                        first = false;
                    }
                    if (!first)
                    {
                        return sp;
                    }
                }
                return Text;
            }
        }

        /// <summary>
        /// Renders "Nom(p1, p2, …)" with the parameter at index i in bold, for use as the signature
        /// hint while arguments are typed.
        /// </summary>
        internal object BuildParameterPanel(int i)
        {
            IReadOnlyList<string> l;
            // This formula cycles through numbered pairs of its first two parameters. For i = 3, r
            // = 1 and s = 2, so both are labelled "2:" and the second is bolded; the list is
            // completed by AjouterEnFin with the last parameter.
            if (enumFormule == EnumFormule.IncrustationSqlRequeteSql)
            {
                int r = i % 2;
                int          s = i / 2 + 1;
                i = r;
                l = Parametres.Take(2).Select(_=>s+":"+_).AjouterEnFin(Parametres[Parametres.Count-1]).ToList();
            }
            else
            {
                l = Parametres;
            }

            // An index past the end bolds the last entry instead; for example, i = 5 with three
            // parameters becomes 2.
            if (l.Count <= i)
            {
                i = l.Count-1;
            }

            var sp = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0) };
            var escape = true;
            sp.Children.Add(new TextBlock { Text = $"{Nom}(" });
            for (var j = 0; j < l.Count; j++)
            {
                if (!escape)
                {
                    sp.Children.Add(new TextBlock { Text = ", " });
                }

                escape = false;
                sp.Children.Add(new TextBlock { Text = l[j], FontWeight = j == i ? FontWeights.Bold : FontWeights.Normal });
            }

            sp.Children.Add(new TextBlock {Text = ")"});

            return sp;
        }

        object ICompletionData.Description => Aide;

        double ICompletionData.Priority => 0;

        /// <summary>
        /// Raises change notices for the text and help without changing their values, so bound
        /// views read them again.
        /// </summary>
        internal void NotifyTextAndHelpChanged()
        {
            OnPropertyChanged(PropertyTexteFormuleName);
            OnPropertyChanged(PropertyAideName);
        }

        /// <summary>
        /// Matches a case-insensitive substring of the name only; TexteFormule and Aide are not
        /// searched.
        /// </summary>
        public bool IsMatchRecherche(string recherche, bool isRechercherGroupe=false)
        {
            return Nom.Contains(recherche, StringComparison.OrdinalIgnoreCase);
        }
    }
}
