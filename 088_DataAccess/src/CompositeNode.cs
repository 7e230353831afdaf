namespace DataAccess
{
	internal partial interface CompositeNode
	{
		// 087's ChildNode.IsEmpty (WindowColumn's size and hop): the node's value is null
		bool NQ() => IsNull();
		// 087's ChildNode.GetValueData: the node's value
		object Ny() => GetValue();
	}
}
