using MyKernel.BI.BI.Interface;

namespace MyKernel.BI.BI.Classe;

public sealed partial class DossierPublied
{
    /// <summary>Fournisseur des modèles du dossier (donné au constructeur public).</summary>
    public IFournisseurModele? Owner { get; private set; }
}
