/*
 * Builds the parameter help for the function argument under the cursor in a formula editor, acting
 * as an AvalonEdit overload provider. The constructor parses the formula with the Irony grammar,
 * collects the parse nodes around the cursor index, finds the enclosing function call and resolves
 * its name in the given language. When the name resolves, a FormuleVM parameter panel for the
 * argument position becomes CurrentContent. Any parse failure or exception leaves Formule and
 * CurrentContent null.
 */
using System;
using System.Collections.Generic;
using ICSharpCode.AvalonEdit.CodeCompletion;
using Irony.Parsing;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Formule.Helper;
using GalroVik.RUI.VueModele;
using MyTranslation.FW.MyEnum;

namespace MyKernel.RUI.VueModele
{
    public sealed class ProviderParametreFormuleVM : VueModeleBase, IOverloadProvider
    {
        private object? _CurrentContent;
        private readonly EnumLangue _Langue;
        private EnumFormule? _Formule;
        private bool _IsNotify;
        private int _SelectedIndex;

        public ProviderParametreFormuleVM(string formule, EnumLangue langue, int index)
        {
            try
            {
                LanguageData _LanguageData = new LanguageData(new GrammaireFormule());
                Parser _Parser = new Parser(_LanguageData);
                _Langue = langue;

                // The length check keeps text[index] inside the string in ContainsAccolade; as a
                // result, a cursor at the very end of the text gets no help.
                if (formule.Length > index && _LanguageData.CanParse())
                {
                    ParseTree parseTree = _Parser.Parse(formule);
                    if (!parseTree.HasErrors())
                    {
                        List<ParseTreeNode> parseTreeNodes = new List<ParseTreeNode>();
                        // Children are added before their parent, so parseTreeNodes runs from the
                        // deepest node that contains the cursor up to the root.
                        PreTraiter(index, parseTree.Root, parseTreeNodes, 0, formule);
                        if (parseTreeNodes.Count > 0)
                        {
                            // Starting at 1 skips the deepest node. The first FunctionCall whose
                            // first child is a token and whose span ends past the cursor is taken
                            // as the enclosing call.
                            for (int i = 1; i < parseTreeNodes.Count; i++)
                            {
                                if (parseTreeNodes[i].Term.Name == "FunctionCall" && parseTreeNodes[i].ChildNodes[0].Token != null && parseTreeNodes[i].Span.EndPosition > index)
                                {
                                    // vérifier si c'est la 3éme fonction imbriqué si c'est le cas, alors on donne l'index d'appel de cette fonction
                                    // sinon d'appel de la première fonction
                                    if (i >= 2)
                                    {
                                        // Here i - 1 is the child of the call that holds the
                                        // cursor and i - 2 is the node below it, so IndexOf gives
                                        // that node's position among the children, which is used
                                        // as the argument index.
                                        PreTraiter(parseTreeNodes[i].ChildNodes[0].Token.ValueString, parseTreeNodes[i - 1].ChildNodes.IndexOf(parseTreeNodes[i - 2]));
                                    }
                                    else
                                    {
                                        PreTraiter(parseTreeNodes[i].ChildNodes[0].Token.ValueString, 0);
                                    }
                                    return;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Si parfois l'index ou les token est faux pour Irony il déclenche des exceptions
            }
        }

        public EnumFormule? Formule => _Formule;

        /// <summary>
        /// Recursive walk that collects every node whose span, or a child's span, contains the
        /// cursor, so the argument (Formule) sits right under its ExpressionList.
        /// </summary>
        private static bool PreTraiter(int indexAccolade, ParseTreeNode parseTreeNode, ICollection<ParseTreeNode> parents, int lastIndex, string formule)
        {
            bool isEnfantTrouve = false;
            ParseTreeNode? precedent = null;
            foreach (ParseTreeNode node in parseTreeNode.ChildNodes)
            {
                // Each child after the first receives the end of its previous sibling as
                // lastIndex, so the cursor is matched against the gap after that sibling rather
                // than against the child's own start.
                isEnfantTrouve |= PreTraiter(indexAccolade, node, parents, GetNewIndex(lastIndex, precedent, formule), formule);
                precedent = node;
            }

            if (isEnfantTrouve || ContainsAccolade(parseTreeNode.Span, indexAccolade, lastIndex, formule))
            {
                parents.Add(parseTreeNode);
                return true;
            }

            return false;
        }

        private static int GetNewIndex(int lastIndex, ParseTreeNode? node, string text)
        {
            if (node == null)
            {
                return lastIndex;
            }
            // One following space is skipped. If the node ends at the last character, this index
            // lies past the text, and the resulting exception is absorbed by the constructor's
            // catch.
            if (text[node.Span.EndPosition] == ' ')
            {
                return node.Span.EndPosition + 1;
            }
            return node.Span.EndPosition;
        }

        private static bool ContainsAccolade(SourceSpan span, int indexAccolade, int lastIndex, string text)
        {
            // si c'est une formule on ignore
            if (text[indexAccolade] == '(')
            {
                return false;
            }

            // Trailing spaces extend the span. Example: a node ending at 8 and followed by two
            // spaces gives end 10, so with lastIndex 6 it matches cursors from 7 through 10.
            int end = span.EndPosition;
            while (text.Length > end && text[end] == ' ')
            {
                end++;
            }
            // A lastIndex of 0 means no earlier sibling has set a bound, so the node's own start,
            // inclusive, is used instead.
            if (lastIndex != 0)
            {
                return indexAccolade > lastIndex && indexAccolade <= end;
            }
            else
            {
                return indexAccolade >= span.Location.Position && indexAccolade <= end;
            }
        }

        internal bool GetIndicateurMiseAJour()
        {
            return _IsNotify;
        }
        private void Notify(bool isNotify)
        {
            _IsNotify = isNotify;
        }


        /// <summary>
        /// Count, CurrentHeader and CurrentIndexText return constants; only CurrentContent and
        /// SelectedIndex carry data.
        /// </summary>
        public int Count => 0;

        public object CurrentContent
        {
            get => _CurrentContent;
            private set
            {
                // Setting the content also raises the flag read by GetIndicateurMiseAJour; nothing
                // in this class resets it.
                Notify(true);
                _CurrentContent = value;
            }
        }

        public object CurrentHeader => null;

        public string CurrentIndexText => null;

        public int SelectedIndex
        {
            get => _SelectedIndex;
            set => _SelectedIndex = value;
        }

        private void PreTraiter(string rubanDeFormule, int indexAccolade)
        {
            _Formule = FormuleBIHelper.GetEnumFormuleByNom(rubanDeFormule, _Langue);
            // SelectedIndex stays -1 unless the name resolves to a formula in _Langue, in which
            // case it becomes the argument index passed in.
            SelectedIndex = -1;
            if (_Formule != null)
            {
                FormuleVM formuleVm = new FormuleVM(_Formule.Value, _Langue, null, true);
                object obj = formuleVm.BuildParameterPanel(indexAccolade);
                CurrentContent = obj;
                SelectedIndex = indexAccolade;
            }
        }
    }
}
