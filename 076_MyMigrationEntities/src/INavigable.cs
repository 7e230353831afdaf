/// <summary>
/// Gives one uniform property for reaching a linked entity of type T.
/// </summary>
internal interface INavigable<T>
{
    T Navigation { get; set; }
}
