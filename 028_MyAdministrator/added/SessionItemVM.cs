using System;
using MyIdentity.BI.Classe;
using MyKernel.RUI.VueModele;

/// <summary>
/// One workstation using a user's licence: its machine name followed by the suffix the list gives it.
/// </summary>
internal sealed class SessionItemVM : NommableValeurVM<SessionSysteme>
{
    internal SessionItemVM(SessionSysteme session, Func<SessionSysteme, string> fnObtenirNomPosteSuffixe)
        : base(session, s => s.Machine + fnObtenirNomPosteSuffixe(s), null)
    {
    }
}
