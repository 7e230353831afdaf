// RelatedEntityOperation (src/ODataProvider/RelatedEntityOperation.cs, a partial class) hears the rows of the operation it runs (ODataAssociationRemover, given itself as the
// listener) under its own name: ProcessEntry is OnRowRead, its one member of that signature.
namespace ODataProvider {
	internal partial class RelatedEntityOperation {
		void IOperationListener.ProcessEntry(DataRow2 row) { this.OnRowRead(row); }
	}
}
