// NodeBase<T>, the base of StatementNode (ODataProvider.StatementNode.cs), held by no part, as 088's twin DelegatingWrapper<T>
// (the base of 088's StatementNode): the node above it (Vw, 088's GetInner), and rk, a converter applied to the node
// by its Traverse (088's Apply and ApplyCore; a null converter leaves the node as it is).
namespace ODataProvider {
    internal abstract class NodeBase<T> : IChainNode<T> {
        private readonly IChainNode<T> parent;

        protected NodeBase(IChainNode<T> parent) {
            this.parent = parent;
        }

        public void rk<R>(IConverter<R, T> converter) {
            if (converter != null) {
                Traverse(converter);
            }
        }

        protected abstract void Traverse<R>(IConverter<R, T> converter);

        public IChainNode<T> Vw() {
            return parent;
        }
    }
}
