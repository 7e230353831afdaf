/*
 * Rule over one diffused workbook that fails while its obsolete-element count is non-zero, with a
 * plural or singular message depending on that count.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using MyMessenger.BI.BI.Classe;
using MyTranslation.FW;

namespace MyMessenger.RUI.VueModele.Regles;

public sealed class RegleClasseurContientElementObsolete : RegleBase
{
    private readonly FichierDiffused _classeur;

    internal RegleClasseurContientElementObsolete(FichierDiffused classeur)
    {
        _classeur = classeur;
    }

    protected override void InternalVerifier()
    {
        if (_classeur.NombreElementsObsoletes != 0)
        {
            IsRespected = false;
            // A count of 3 gives the plural message formatted with 3, and a count of 1 gives the
            // fixed singular text. A negative count also takes the singular text.
            Description = _classeur.NombreElementsObsoletes > 1 ? string.Format(Traduction.rs_ClasseurContient0ElementsObsoletes, _classeur.NombreElementsObsoletes) : Traduction.rs_ClasseurContientUnElementObsolete;
        }
        else
        {
            IsRespected = true;
            Description = string.Empty;
        }
    }
}
