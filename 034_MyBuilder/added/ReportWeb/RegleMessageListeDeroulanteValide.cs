using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace MyBuilder.RUI.VueModele.Regles;

/// <summary>
/// Rule on one of the two messages of a drop-down list report, the input prompt or the error alert: its title
/// and its text must fit the lengths the list offers, and a titled message needs its text.
/// </summary>
public sealed class RegleMessageListeDeroulanteValide : RegleBase
{
    private readonly ProprieteListeDeroulanteVM _liste;
    private readonly bool _isMessageSaisie;

    internal RegleMessageListeDeroulanteValide(ProprieteListeDeroulanteVM liste, bool isMessageSaisie)
    {
        _liste = liste;
        _isMessageSaisie = isMessageSaisie;
    }

    protected override void InternalVerifier()
    {
        string titre = _isMessageSaisie ? _liste.TitreMessageSaisie : _liste.TitreMessageErreur;
        string message = _isMessageSaisie ? _liste.MessageSaisie : _liste.MessageErreur;
        int titreMax = _isMessageSaisie ? _liste.TitreMessageSaisieMaxLength : _liste.TitreMessageErreurMaxLength;
        int messageMax = _isMessageSaisie ? _liste.MessageSaisieMaxLength : _liste.MessageErreurMaxLength;

        IsRespected = true;
        Description = string.Empty;
        if ((titre?.Length ?? 0) > titreMax)
        {
            IsRespected = false;
            Description = string.Format(Traduction.rs_CaracteresXonX, titre.Length, titreMax);
        }
        else if ((message?.Length ?? 0) > messageMax)
        {
            IsRespected = false;
            Description = string.Format(Traduction.rs_CaracteresXonX, message.Length, messageMax);
        }
        else if (!string.IsNullOrEmpty(titre) && string.IsNullOrEmpty(message))
        {
            IsRespected = false;
            Description = Traduction.rs_MessageDoitEtreRenseigneSiTitre;
        }
    }
}
