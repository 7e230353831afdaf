namespace MyBuilder.Engine.Processus;

/// <summary>The keys of a report cell's comment that ProcessusReporting reads.</summary>
internal static class MyBuilderTagConstante
{
    /// <summary>Set on the comment of a cell tagged from a model.</summary>
    internal const string CommentaireTagTypeReportModele = "TagTypeReportModele";

    /// <summary>The detail flag, under the key of ProprieteGenerale.IsDetail.</summary>
    internal const string CommentaireIsDetail = "IsDetail";

    /// <summary>The older key of the detail flag.</summary>
    internal const string ErreurCheckDetail = "CheckDetail";
}
