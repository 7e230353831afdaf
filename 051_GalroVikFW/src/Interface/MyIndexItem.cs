namespace GalroVik.FW.Interface
{
    /// <summary>
    /// An element with its position; its key (in an IndexKeyedCollection) is the element.
    /// </summary>
    public sealed class MyIndexItem<T> : IMyIndex<T>
    {
        public MyIndexItem(T element, int index)
        {
            Element = element;
            Index = index;
        }

        public T Element { get; }

        public int Index { get; }

        public T GetKey() => Element;
    }
}
