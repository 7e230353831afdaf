/*
 * Records one diffusion's usage: a fixed identifier, a renamable name, an item list and a single
 * owner. The item list starts empty and is never replaced. The owner is read publicly but set only
 * through SetProprietaireDiffusion.
 */
namespace MyServer.Service.Classe.Scan;

public sealed class UtilisationDiffusion
{
    private readonly GalroVik.FW.Diagnostics.EspionGC _gc;
    private readonly string _idDiffusion;
    private string _nomDiffusion;
    private readonly List<DiagnosticJournal> _clauses;
    private UtilisationUtilisateurGroupe _proprietaireDiffusion;

    internal UtilisationDiffusion()
    {
        _gc = GalroVik.FW.Diagnostics.EspionGC.Creer(this, GalroVik.FW.Helper.EnumLogHelper.IsActived(GalroVik.FW.Helper.EnumJournalDiagnostic.Memoire));
        _clauses = [];
    }

    public string IdDiffusion
    {
        get => _idDiffusion;
        init => _idDiffusion = value;
    }

    internal string GetDiffusionName() => _nomDiffusion;
    internal void SetDiffusionName(string value) => _nomDiffusion = value;
    internal List<DiagnosticJournal> GetItems() => _clauses;
    /// <summary>
    /// ScanneurProjet copies this owner's fields into impact items as a non-group user.
    /// </summary>
    public UtilisationUtilisateurGroupe ProprietaireDiffusion => _proprietaireDiffusion;
    internal void SetProprietaireDiffusion(UtilisationUtilisateurGroupe value) => _proprietaireDiffusion = value;
}
