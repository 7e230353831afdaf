/*
 * Holds three integers, each assigned in the constructor through its own setter.
 */
#nullable disable

internal sealed partial class Triplet
{
    private int first;
    private int second;
    private int third;

    internal Triplet(int first, int second, int third)
    {
        this.SetFirst(first);
        this.SetSecond(second);
        this.SetThird(third);
    }
}
