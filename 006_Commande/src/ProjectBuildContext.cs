using MyBuilder.BI.BI.Classe;

internal static class ProjectBuildContext {
    /// <summary>
    /// Never assigned or read here, so it stays null.
    /// </summary>
    private static ManagerProjetBuilder _managerProjetBuilder;
}
