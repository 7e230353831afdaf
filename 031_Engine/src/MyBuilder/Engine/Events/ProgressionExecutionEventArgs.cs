/*
 * Carries one execution progress notification: either a step label with a progress value and a
 * request-running flag, or a cancellation token. Each constructor fills only its own fields and
 * leaves the others at their defaults.
 */
using System;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;

namespace MyBuilder.Engine.Events;

public sealed class ProgressionExecutionEventArgs : EventArgs
{
    private readonly MessageRessource libelleEtape;

    private readonly int progression;

    private readonly bool isRequeteEnCours;

    private readonly Jeton jetonAnnulation;

    /// <summary>
    /// Progress defaults to 0 and the request flag to false when they are not passed. The token
    /// field is not set here.
    /// </summary>
    public ProgressionExecutionEventArgs(MessageRessource libelleEtape, int progression = 0, bool isRequeteEnCours = false)
    {
        this.libelleEtape = libelleEtape;
        this.progression = progression;
        this.isRequeteEnCours = isRequeteEnCours;
    }

    /// <summary>
    /// Used only inside this assembly; the label is not set, progress stays 0 and the request flag
    /// stays false.
    /// </summary>
    internal ProgressionExecutionEventArgs(Jeton jetonAnnulation)
    {
        this.jetonAnnulation = jetonAnnulation;
    }

    public MessageRessource LibelleEtape
    {
        get
        {
            return libelleEtape;
        }
    }

    public int Progression
    {
        get
        {
            return progression;
        }
    }

    public bool IsRequeteEnCours
    {
        get
        {
            return isRequeteEnCours;
        }
    }

    public Jeton JetonAnnulation
    {
        get
        {
            return jetonAnnulation;
        }
    }
}
