/*
 * Rule that collects error returns passed to AddErrors and fails when at least one has been
 * collected. The description lists each error message on its own line. Errors add up across calls
 * and this class never removes them, so later verifications keep reporting earlier errors.
 */
using System.Collections.Generic;
using System.Linq;
using MyException.FW.Interface;
using MyKernel.RUI.VueModele;

using TradMyMessenger = MyTranslation.FW.Traduction;

namespace MyMessenger.RUI.VueModele.Regles;

public sealed class RegleExtensionEnErreur : RegleBase
{
    private readonly List<IRetourAvecErreur> _listeRetourAvecErreur;

    internal RegleExtensionEnErreur()
    {
        _listeRetourAvecErreur = new List<IRetourAvecErreur>();
    }

    private List<IRetourAvecErreur> GetListeRetourAvecErreur()
    {
        return _listeRetourAvecErreur;
    }

    internal void AddErrors(IEnumerable<IRetourAvecErreur> listeRetourAvecErreur)
    {
        GetListeRetourAvecErreur().AddRange(listeRetourAvecErreur);
    }

    protected override void InternalVerifier()
    {
        if (GetListeRetourAvecErreur().Any())
        {
            IsRespected = false;
            // For example, two errors with messages "A" and "B" give the description "A", a
            // newline, then "B".
            Description = string.Join(System.Environment.NewLine, GetListeRetourAvecErreur().Select(r => r.MessageErreur));
        }
        else
        {
            IsRespected = true;
            Description = string.Empty;
        }
    }
}
