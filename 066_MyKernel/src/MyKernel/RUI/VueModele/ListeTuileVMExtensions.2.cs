namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// Extensions sur les listes de tuiles
    /// </summary>
    public static partial class ListeTuileVMExtensions
    {
    }
}
