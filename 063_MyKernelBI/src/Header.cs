internal partial struct Header
{
    /// <summary>
    /// Written only through SetValeur and read only through GetValeur in the code shown here.
    /// </summary>
    private int value;
    private readonly byte flags;

    public Header(int value, byte flags)
    {
        this.SetValeur(value);
        this.flags = flags;
    }

    public override bool Equals(object obj)
    {
        // Null or any non-Header object gives false; a boxed Header is unboxed and compared
        // through IsEgal.
        if (obj is Header)
        {
            Header other = (Header)obj;
            return this.IsEgal(other);
        }
        return false;
    }

    public static bool operator ==(Header left, Header right)
    {
        return left.IsEgal(right);
    }

    public static bool operator !=(Header left, Header right)
    {
        // Defined as the negation of == so both operators always agree.
        return !(left == right);
    }

    public override int GetHashCode()
    {
        // Only GetValeur feeds the hash, so flags never change it.
        return this.GetValeur().GetHashCode();
    }

    public override string ToString()
    {
        return this.GetValeur().ToString();
    }
}
