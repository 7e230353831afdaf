using MyKernel.BI.BI.Interface;

namespace MyData.RUI.VueModele.Interface
{
    /// <summary>
    /// A field of a model as the model editor shows it, in a source table or in the destination.
    /// </summary>
    public interface IChampModeleBaseVM<T>
    {
    }

    /// <summary>
    /// A single field of a model (not a group), as the field property actions change it.
    /// </summary>
    public interface IChampModeleVM
    {
    }

    /// <summary>
    /// A field group that a rename of the destination's group is carried to.
    /// </summary>
    public interface ChampGroupeTarget : INomModifiable
    {
    }
}
