namespace ODataProvider {
    /// <summary>
    /// A node of the statement tree that the query builders walk: Vw is the parent node (null at the
    /// root), rk hands the node and its children, children first, to a converter.
    /// </summary>
    internal interface IChainNode<T> {
        IChainNode<T> Vw();

        void rk<R>(IConverter<R, T> converter);
    }
}
