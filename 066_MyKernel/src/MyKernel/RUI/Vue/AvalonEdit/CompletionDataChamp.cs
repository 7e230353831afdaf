/*
 * Supplies one entry of the AvalonEdit completion list, built from a named, described item.
 * Content shows the name with each occurrence of the filter text, set beforehand through
 * SetFilterText, in bold. Complete writes the name over the segment, minus any leading brackets
 * already typed, and then may move the caret past a following closing parenthesis.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using MyKernel.RUI.VueModele.Interface;

namespace MyKernel.RUI.Vue.AvalonEdit;

/// <summary>
///     Implements AvalonEdit ICompletionData interface to provide the entries in the
///     completion drop down.
/// </summary>
public sealed class CompletionDataChamp(IDescriptionNommed descriptionNommed) : ICompletionData
{
    private readonly string description = descriptionNommed.Description;
    private string filterText;
    private readonly string name = descriptionNommed.Nom;

    internal string GetFilterText()
    {
        return filterText;
    }

    internal void SetFilterText(string value)
    {
        filterText = value;
    }

    public void Complete(TextArea textArea, ISegment completionSegment,
        EventArgs insertionRequestEventArgs)
    {
        textArea.Document.Replace(completionSegment, GetCompletionText(completionSegment, textArea.Document.Text));
        var i = 0;
        var value = textArea.Document.Text;
        // Scans from the segment end. A ';' stops the scan without moving the caret. A ')' moves
        // the caret forward by the characters scanned plus one: for "ab)" after the segment, i is
        // 2 and the shift is 3.
        for (var j = completionSegment.EndOffset; value.Length > j + i; i++)
        {
            if (value[j + i] == ';')
            {
                break;
            }

            if (value[j + i] == ')')
            {
                textArea.Caret.Column += i + 1;
                break;
            }
        }
    }

    public object Content
    {
        get
        {
            if (!string.IsNullOrEmpty(GetFilterText()))
            {
                // Splitting the lowered name by the lowered filter gives the pieces between
                // matches. For the name "SumTotal" and the filter "t", the pieces are "sum", "o"
                // and "al", which display as Sum, bold T, o, bold t, al.
                var array = Text.ToLower().Split([
                    GetFilterText().ToLower()
                ], StringSplitOptions.None);
                var stackPanel = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(0.0)
                };
                {
                    var num = 0;
                    var stackPanel2 = stackPanel;
                    var flag = true;
                    var array2 = array;
                    foreach (var text in array2)
                    {
                        // Each piece after the first follows a match, which is shown in bold with
                        // the name's own casing.
                        if (!flag)
                        {
                            stackPanel2.Children.Add(new TextBlock
                            {
                                Text = Text.Substring(num, GetFilterText().Length),
                                FontWeight = FontWeights.Bold
                            });
                            num += GetFilterText().Length;
                        }

                        stackPanel2.Children.Add(new TextBlock
                        {
                            Text = Text.Substring(num, text.Length)
                        });
                        num += text.Length;
                        flag = false;
                    }

                    // Split always returns at least one piece, so the panel is returned whenever a
                    // filter is set.
                    if (!flag)
                    {
                        object result = stackPanel;
                        return result;
                    }
                }
            }

            object result2 = Text;
            return result2;
        }
    }

    public object Description => description;

    public ImageSource Image => null;

    public double Priority => 0.0;

    public string Text => name;

    /// <summary>
    /// For names starting with either of two looked-up prefixes, drops leading characters the user
    /// already typed as '[' just before the segment. Only the first prefix allows two brackets to
    /// be dropped.
    /// </summary>
    private string GetCompletionText(ISegment segment, string document)
    {
        if (Text.StartsWith(TextLookup.abt(1998385484), StringComparison.OrdinalIgnoreCase))
        {
            if (segment.Offset > 1 && document[segment.Offset - 1] == '[' && document[segment.Offset - 2] == '[')
            {
                return Text.Substring(2, Text.Length - 2);
            }

            if (segment.Offset > 0 && document[segment.Offset - 1] == '[')
            {
                return Text.Substring(1, Text.Length - 1);
            }
        }

        if (Text.StartsWith(TextLookup.abt(1998385479), StringComparison.OrdinalIgnoreCase) && segment.Offset > 0 &&
            document[segment.Offset - 1] == '[')
        {
            return Text.Substring(1, Text.Length - 1);
        }

        return Text;
    }
}
