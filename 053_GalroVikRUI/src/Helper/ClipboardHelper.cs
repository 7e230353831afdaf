/*
 * Copies text to the system clipboard and swallows any exception from the clipboard call, so a
 * failed copy goes unnoticed.
 */
using System;
using System.Windows;

namespace GalroVik.RUI.Helper;

public static class ClipboardHelper
{
    public static void SetText(string texte)
    {
        try
        {
            Clipboard.SetText(texte);
        }
        catch (Exception)
        {
        }
    }
}
