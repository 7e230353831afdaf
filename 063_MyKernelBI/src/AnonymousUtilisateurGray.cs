/// <summary>
/// Subclass of UtilisateurGrayBase that passes null as the base's second argument and always
/// returns an empty Cle.
/// </summary>
internal sealed class AnonymousUtilisateurGray : MyKernel.BI.Securite.Classe.UtilisateurGrayBase {
    public AnonymousUtilisateurGray(MyKernel.BI.BI.Interface.IFournisseurModele a) : base(a, null) {
    }
    public override string Cle {
        get {
            return string.Empty;
        }
    }
}
