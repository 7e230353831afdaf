using MyException.FW.Classe;
using GalroVik.FW.Events;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyMessenger.BI.BI.Classe;
using MyMessenger.Engine.Processus;

/// <summary>
/// Members of the job that its other part calls and that the snapshot does not hold: the
/// distribution, its progress states (the system's state for the whole send, the user's for the current step) and
/// the end of the send that the expedition waits for.
/// </summary>
internal sealed partial class DiffusionLocalJob
{
    private readonly TaskCompletionSource<EnumEtatProgression> _fin = new(TaskCreationOptions.RunContinuationsAsynchronously);

    internal DiffusionLocal Diffusion => _expediteur;

    /// <summary>The state that the send ended in.</summary>
    internal Task<EnumEtatProgression> Fin => _fin.Task;

    /// <summary>Sends the distribution and waits for its end.</summary>
    internal Task<EnumEtatProgression> ExpedierAsync(PersistanceProjetBase persistanceProjet, ProjetMessenger projetMessenger, ManagerReportExpedition managerReport, CancellationToken cancellationToken)
    {
        ExpedierDetache(persistanceProjet, projetMessenger, managerReport, 0, string.Empty, cancellationToken);
        return Fin;
    }

    /// <summary>The project is open when its configuration and its users are there.</summary>
    private RetourAvecErreur VerifierOuvertureEnvironnement() =>
        _projet?.GetConfiguration() == null || _projet.Projet == null ? new RetourAvecErreur(false, "Distribution: the project is not open") : RetourAvecErreur.OperationReussie;

    private static void InitialiserProjet(Projet projet, PersistanceProjetBase persistanceProjet)
    {
        projet.DossierDestinationServeur ??= (persistanceProjet.GetConfiguration() as ConfigurationMySystemLocal)?.CheminMySystem;
    }

    /// <summary>The state of the current step, for the user.</summary>
    private void EcrireEtatProgression(EnumEtatProgression etat, string? destinataire, string description, int? progression)
    {
        _etatProgressionDestinataireUtilisateur = etat;
    }

    /// <summary>The state of the whole send.</summary>
    private void EcrireEtatProgression(string destinataire, string description, EnumEtatProgression etat)
    {
        _etatProgressionDestinataireSysteme = etat;
    }

    /// <summary>No step stays running or pending.</summary>
    private void AnnulerEtatProgressions()
    {
        if (_etatProgressionDestinataireUtilisateur is EnumEtatProgression.EnCours or EnumEtatProgression.EnAttente)
            _etatProgressionDestinataireUtilisateur = EnumEtatProgression.Annule;
    }

    /// <summary>The end of the send: its state is completed, with warnings or with errors as its steps went.</summary>
    private void EcrireFinProgression(ProjetMessenger projetMessenger)
    {
        _etatProgressionDestinataireSysteme = _etatProgressionDestinataireSysteme switch
        {
            EnumEtatProgression.Erreur => EnumEtatProgression.TermineAvecErreur,
            EnumEtatProgression.Probleme => EnumEtatProgression.TermineAvecProbleme,
            EnumEtatProgression.Annule => EnumEtatProgression.Annule,
            _ => EnumEtatProgression.Termine
        };
        _fin.TrySetResult(_etatProgressionDestinataireSysteme);
    }

    private void OnDebutEnvoi(object? sender, EventArgs<DateTime> e) => _etatProgressionDestinataireSysteme = EnumEtatProgression.EnCours;

    private void OnFinEnvoi(object? sender, EventArgs e) => _etatProgressionDestinataireUtilisateur = EnumEtatProgression.Termine;

    private void OnEtatProgressionChange(object? sender, DiffusionEventArgs e) => EcrireEtatProgression(e.Libelle, e.Description, e.Etat);

    private void OnEtatProgressionDetailChange(object? sender, DiffusionEventArgs e)
    {
        EcrireEtatProgression(e.Etat, e.Libelle, e.Description, e.Progression);
        // An error of a step makes the whole send end in error; a warning, with warnings.
        if (e.Etat is EnumEtatProgression.Erreur || e.Etat is EnumEtatProgression.Probleme && _etatProgressionDestinataireSysteme != EnumEtatProgression.Erreur)
            _etatProgressionDestinataireSysteme = e.Etat;
    }

    private void OnEtatProgressionFin(object? sender, DiffusionEventArgs e) => _etatProgressionDestinataireUtilisateur = e.Etat;
}

/// <summary>Text pieces that the job puts between a message and its detail.</summary>
internal static class FonctionsEx
{
    internal static readonly string DernierSautDeLigne = Environment.NewLine;
}
