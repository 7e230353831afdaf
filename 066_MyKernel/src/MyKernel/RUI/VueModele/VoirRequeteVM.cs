/*
 * Holds a fixed title and an editable request text, and announces each real change of the text
 * through its own event and through a property-change notification.
 */
using System;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;

namespace MyKernel.RUI.VueModele;

/// <summary>Vue-modèle de la vue VoirRequete : logique de la vue VoirRequeteUC.</summary>
public sealed class VoirRequeteVM : VueModeleBase
{
    #region Fields

    /// <summary>
    /// Computed once when the type is initialised and reused by every setter notification.
    /// </summary>
    private static readonly string NomProprieteRequete =
        ReflexionHelper<VoirRequeteVM>.GetNomMembreAvecAjout<string>(x => x.Requete);

    private string requete;

    #endregion

    #region Constructors

    public VoirRequeteVM(string titre, string requete)
    {
        Titre = titre;
        // Sets the field directly, so construction raises no change notifications.
        this.requete = requete;
    }

    #endregion

    #region Properties publiques

    public string Titre { get; }

    public string Requete
    {
        get => requete;
        set
        {
            // String equality compares contents, so assigning the same text raises nothing.
            if (value == requete) return;

            requete = value;
            // RequeteChanged fires before the property-change notification.
            RequeteChanged?.Invoke(this, EventArgs.Empty);
            OnPropertyChanged(NomProprieteRequete);
        }
    }

    #endregion

    #region Events

    public event EventHandler<EventArgs> RequeteChanged;

    #endregion
}
