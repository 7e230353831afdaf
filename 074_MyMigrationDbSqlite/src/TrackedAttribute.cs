/// <summary>
/// Parameterless attribute class that is itself marked with its own attribute.
/// </summary>
[TrackedAttribute]
internal sealed class TrackedAttribute : System.Attribute {
    public TrackedAttribute() {
    }
}
