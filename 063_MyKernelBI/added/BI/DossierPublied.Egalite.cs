using System;

namespace MyKernel.BI.BI.Classe;

public sealed partial class DossierPublied
{
    /// <summary>The same folder in full: the same name and the same name before translation.</summary>
    public bool IsEqualsComplet(DossierPublied autre) =>
        autre != null && string.Equals(Nom, autre.Nom, StringComparison.Ordinal) && string.Equals(NomAvantTraduction, autre.NomAvantTraduction, StringComparison.Ordinal);
}
