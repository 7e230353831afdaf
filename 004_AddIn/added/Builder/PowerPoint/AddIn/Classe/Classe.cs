using System.Runtime.InteropServices;

namespace Builder.PowerPoint.AddIn.Classe
{
    /// <summary>The products that the add-in finds beside it and starts.</summary>
    public enum EnumProduitAddIn
    {
        Builder,
        Cyritia,
        Messenger
    }

    /// <summary>What the add-in exposes to the Builder and to macros through COMAddIn.Object.</summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IMacroMessages
    {
        void Past(bool isRedim);
        void UpdateSlide();
        void UpdatePresentation();
    }
}
