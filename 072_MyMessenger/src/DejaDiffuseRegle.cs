using System;
using System.Collections.Generic;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

/// <summary>
/// Règle vérifiant qu'un fichier n'est pas déjà diffusé.
/// </summary>
internal sealed class DejaDiffuseRegle : RegleBase
{
    #region Attributs

    private readonly Func<string> m_GetNomFichier;
    private readonly List<string> m_FichiersDiffuses;
    private readonly Func<bool> m_IsActive;
    private readonly Func<bool> m_IsVerificationNecessaire;

    #endregion

    #region Constructeurs

    internal DejaDiffuseRegle(Func<string> getNomFichier, List<string> fichiersDiffuses, Func<bool> isActive, Func<bool> isVerificationNecessaire)
    {
        m_GetNomFichier = getNomFichier;
        m_FichiersDiffuses = fichiersDiffuses;
        m_IsActive = isActive;
        m_IsVerificationNecessaire = isVerificationNecessaire;
    }

    #endregion

    #region Méthodes

    /// <summary>
    /// Outside verification, or while inactive, the rule is always respected with no message.
    /// </summary>
    protected override void InternalVerifier()
    {
        if (m_IsVerificationNecessaire() && m_IsActive())
        {
            string nomFichier = m_GetNomFichier();
            // The rule is broken whenever the file is in the broadcast list; a null list
            // of broadcast files never breaks it.
            if (m_FichiersDiffuses != null && m_FichiersDiffuses.Contains(nomFichier))
            {
                IsRespected = false;
                Description = string.Format(Traduction.rs_LeFichierXEstDejaDiffuse, nomFichier);
                return;
            }
        }
        IsRespected = true;
        Description = string.Empty;
    }

    #endregion
}
