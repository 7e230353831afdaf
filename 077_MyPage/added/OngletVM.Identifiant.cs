namespace MyPage.RUI.VueModele;

public sealed partial class OngletVM
{
    public string IdOnglet => ObjetBinded.Identifiant;
}
