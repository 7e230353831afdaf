/// <summary>
/// Abstract fixed-size record, its size passed to the base, whose subclasses get, set and compare
/// values.
/// </summary>
internal abstract class ValueAccessor : FixedSizeRecord {
    private System.Type valueType;

    public ValueAccessor(int size)
      : base(size) {
    }

    public abstract object GetValue();

    public abstract void SetValue(object value);

    public abstract bool IsCompatibleWith(ValueAccessor other);
}
