using System.Runtime.InteropServices;

namespace Builder.AddIn.Classe
{
    /// <summary>What the add-in exposes to the Builder and to macros through COMAddIn.Object.</summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IMacroMessages
    {
        void Launch(string parametres, bool isAttendre = false);
        void ActionFinie();
        void UpdateIcons();
    }
}
