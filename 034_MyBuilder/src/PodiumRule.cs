/*
 * Validates a podium property as soon as the rule is built. A disabled podium passes at once. An
 * enabled one needs an indicator and at least one direction, bottom or top, and then runs
 * ControleSuiteTests for each chosen direction. The first failure sets IsRespected to false and
 * supplies the description.
 */
using MyBuilder.Engine.Interface;
using MyBuilder.RUI.VueModele;
using MyException.FW.Classe;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

/// <summary>
/// Règle sur l'Indicateur d'un podium de donnée
/// </summary>
internal sealed partial class PodiumRule : RegleBase
{
    /// <summary>
    /// La propriété concernée
    /// </summary>
    private readonly ProprietePodiumDC? _propriete;

    /// <summary>
    /// Constructeur
    /// </summary>
    /// <param name="propriete">La propriété concernée</param>
    internal PodiumRule(ProprietePodiumDC propriete)
    {
        _propriete = propriete;

        Verifier();
    }

    /// <inheritdoc />
    protected override void InternalVerifier()
    {
        // A null property yields null here, not false, so it skips this early pass and fails at
        // the indicator check below.
        if (_propriete?.IsPodium == false)
        {
            IsRespected = true;
            Description = string.Empty;

            return;
        }

        if (_propriete?.Indicateur == null)
        {
            IsRespected = false;
            Description = Traduction.rs_ErreurPodium;

            return;
        }

        if (_propriete.IsParLeBas == false && _propriete.IsParLeHaut == false)
        {
            IsRespected = false;
            Description = Traduction.rs_ErreurPodium;

            return;
        }


        // The bottom direction is tested first, so when both directions fail, the bottom message
        // is the one reported.
        if (_propriete.IsParLeBas)
        {
            RetourAvecErreur retour = ControleSuiteTests(true);

            if (retour.IsOperationReussie == false)
            {
                IsRespected = false;
                Description = retour.MessageErreur;

                return;
            }
        }

        if (_propriete.IsParLeHaut)
        {
            RetourAvecErreur retour = ControleSuiteTests(false);

            if (retour.IsOperationReussie == false)
            {
                IsRespected = false;
                Description = retour.MessageErreur;

                return;
            }
        }

        // Reached only when every enabled direction passed its tests.
        IsRespected = true;
        Description = string.Empty;
    }
}
