/*
 * Holds one version string, the Version data member, that can be serialized as a data contract,
 * and gives it value semantics. Equals, GetHashCode and the == and != operators all combine a
 * fixed type tag with an ordinal comparison of Version. Two instances are therefore equal exactly
 * when their version strings match. ToString prints the same single member, and Clone copies it
 * through the private constructor.
 */
using System.Text;
using System.Runtime.Serialization;

namespace MyUpdater.FW.Classe;

/// <summary>
/// With a data contract serializer, these names fix the serialized element names, and IsRequired
/// makes reading fail when Version is missing.
/// </summary>
[DataContract(Name = nameof(MyVersionUpdater), Namespace = "TelbeZa.DataContract")]
public sealed class MyVersionUpdater : IEquatable<MyVersionUpdater>
{
    [DataMember(Name = nameof(Version), IsRequired = true)]
    public string Version { get; set; }

    private MyVersionUpdater(MyVersionUpdater original)
    {
        Version = original.Version;
    }

    public MyVersionUpdater()
    {

    }

    /// <summary>
    /// The class is sealed, so this tag is always the same; it is kept in both Equals and
    /// GetHashCode so the two stay consistent.
    /// </summary>
    private Type EqualityContract => typeof(MyVersionUpdater);

    public override string ToString()
    {
        StringBuilder stringBuilder =
            new StringBuilder(nameof(MyVersionUpdater));
        stringBuilder.Append(" {");
        // PrintMembers always returns true, so the text reads like "MyVersionUpdater { Version =
        // 1.2 }".
        if (PrintMembers(stringBuilder))
        {
            stringBuilder.Append(' ');
        }
        stringBuilder.Append('}');
        return stringBuilder.ToString();
    }

    private bool PrintMembers(StringBuilder builder)
    {
        // This throws InsufficientExecutionStackException instead of letting a deep call chain
        // overflow the stack.
        System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append($" {nameof(Version)} = ");
        // A null Version appends nothing here, which gives "MyVersionUpdater { Version =  }".
        builder.Append((object?)Version);
        return true;
    }

    public static bool operator !=(MyVersionUpdater? left, MyVersionUpdater? right) => !(left == right);

    public static bool operator ==(MyVersionUpdater? left, MyVersionUpdater? right)
        => left is null ? right is null : left.Equals(right);

    /// <summary>
    /// The default string comparer hashes a null Version to 0, so a null version still gets a
    /// stable hash.
    /// </summary>
    public override int GetHashCode()
        => EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 +
        EqualityComparer<string>.Default.GetHashCode(Version);

    public override bool Equals(object? obj) => Equals(obj as MyVersionUpdater);

    public bool Equals(MyVersionUpdater? other) =>
        ReferenceEquals(this, other) || other is not null &&
        EqualityContract == other.EqualityContract &&
        EqualityComparer<string>.Default.Equals(Version, other.Version);

    public MyVersionUpdater Clone() => new MyVersionUpdater(this);
}
