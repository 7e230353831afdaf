namespace EvdeFen.Sql
{
    // Interface for any element that can appear as part of a SQLQuery.
    // This interface is used primarily so that Visitors can be employed by the SQLQuery engine.
    public interface ISqlElement
    {
        // The method that is called internally by IQuery to invoke specific methods on the visitor.
        void Accept(ISqlQueryVisitor visitor);
    }
}
