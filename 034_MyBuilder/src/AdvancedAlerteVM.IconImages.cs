using MyTableur.FW.FW.MyEnum;

internal sealed partial class AdvancedAlerteVM
{
    /// <summary>
    /// The picture of the n-th icon of the alert's icon set, among the Builder's images.
    /// </summary>
    private string GetImageIcone(int numero) => ImagesGraphique.Uri(GetTypeAlerte() + "_" + numero);

    private string GetImageIcone1() => GetImageIcone(1);
    private string GetImageIcone2() => GetImageIcone(2);
    private string GetImageIcone3() => GetImageIcone(3);
    private string GetImageIcone4() => GetImageIcone(4);
    private string GetImageIcone5() => GetImageIcone(5);
}
