namespace MyKernel.RUI.VueModele
{
    public abstract partial class ProprieteVueModeleDCBase<T>
    {
        /// <summary>
        /// The element that the properties edit.
        /// </summary>
        public T Element => _Element;
    }
}
