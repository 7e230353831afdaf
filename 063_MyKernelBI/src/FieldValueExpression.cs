using System.Reflection;

/// <summary>
/// Contains the information about a field member
/// and the object instance it belongs to.
/// </summary>
internal sealed partial class FieldValueExpression : MemberAccessor
{
    private object instance;

    private FieldInfo field;

    private MemberAccessor enclosing;

    /// <summary>
    /// Creates a new instance of the <see cref="FieldValueExpression"/> type.
    /// </summary>
    /// <param name="fieldInfo">The <see cref="FieldInfo"/> field to track.</param>
    /// <param name="instance">The instance containing the tracked field.</param>
    public FieldValueExpression(FieldInfo fieldInfo, object instance)
        : this()
    {
        // Both arguments are checked and then stored.
        EnsureNotNull(fieldInfo);
        EnsureNotNull(instance);
        this.field = fieldInfo;
        this.instance = instance;
    }

    /// <summary>
    /// Creates a new instance of the <see cref="FieldValueExpression"/> type.
    /// </summary>
    /// <param name="fieldInfo">The <see cref="FieldInfo"/> field to track.</param>
    /// <param name="instance">The instance containing the tracked field.</param>
    /// <param name="enclosingReference">The <see cref="MemberAccessor"/> instance for the enclosing type.</param>
    public FieldValueExpression(FieldInfo fieldInfo, object instance, MemberAccessor enclosingReference)
        : this(fieldInfo, instance)
    {
        // The check runs only after the two-argument constructor has checked fieldInfo and
        // instance.
        EnsureNotNull(enclosingReference);
        this.enclosing = enclosingReference;
    }

    /// <summary>
    /// The value 18 passed to the base constructor sets the kind of this accessor.
    /// </summary>
    private FieldValueExpression() : base(18)
    {
    }
}
