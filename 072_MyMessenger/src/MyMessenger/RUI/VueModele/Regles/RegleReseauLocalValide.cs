/*
 * Rule that passes only when the project's connection identifier has both a non-empty login and a
 * non-empty encrypted password. Either way, the description reports whether the local network is
 * configured.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;

using TradMyMessenger = MyTranslation.FW.Traduction;

namespace MyMessenger.RUI.VueModele.Regles;

public sealed class RegleReseauLocalValide : RegleBase
{
    private readonly Projet _projet;

    public RegleReseauLocalValide(Projet projet)
    {
        _projet = projet;
    }

    protected override void InternalVerifier()
    {
        IsRespected = !string.IsNullOrEmpty(_projet.IdentifiantConnexion.Login) && !string.IsNullOrEmpty(_projet.IdentifiantConnexion.PasswordCrypted);
        Description = IsRespected ? TradMyMessenger.rs_ReseauLocalConfigured : TradMyMessenger.rs_ReseauLocalNonConfigured;
    }
}
