using MyKernel.BI.BI.Interface;

namespace MyData.RUI.VueModele
{
    /// <summary>
    /// A field group that a rename of the destination's group is carried to.
    /// </summary>
    public interface ChampGroupeTarget : INomModifiable
    {
    }
}
