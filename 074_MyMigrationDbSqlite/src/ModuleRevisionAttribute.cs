/// <summary>
/// Module-level attribute, at most one per module and not inherited, recording the integer revision
/// given to its constructor.
/// </summary>
[MarkerAttribute2]
[System.AttributeUsage(System.AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
internal sealed class ModuleRevisionAttribute : System.Attribute {
    public readonly int Revision;

    public ModuleRevisionAttribute(int revision) {
        this.Revision = revision;
    }
}
