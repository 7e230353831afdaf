namespace DataAccess
{
	/// <summary>
	/// The script's last element (mirorel:last), run once after an enum's or a call's items: EnumerateNode takes
	/// it from its children (Visit) and runs it or writes its code after the items (RenderLast, HandleCommand). Its form is
	/// that of its sibling FirstElement (RssFeedProcessor.cs), as 087's LastKeyword is FirstKeyword's: directly inside a
	/// call or an enum, with no attributes, its children run in order, a provider error told to the context and thrown.
	/// </summary>
	internal sealed class LastNode : IQueryHandler
	{
		private string name;

		private ParseNode node;

		internal static ElementDefinition Definition = new ElementDefinition("last", "mirorel:last", "api:last", "arc:last", System.Array.Empty<string>());

		public LastNode(ParseNode a)
		{
			node = a;
			name = Definition.Y(a);
			ScriptExecutor.b(node.x());
			if (!(node.x().jve is ForNode) && !(node.x().jve is EnumerateNode)) {
				throw new FormatterError(GetHandlerName(), GetHandlerName() + " can only be within " + ElementDefinition.D(GetHandlerName(), "call") + " or " + ElementDefinition.D(GetHandlerName(), "enum") + ".", node);
			}
			if (a.X != null && a.X.f() != 0) {
				throw new FormatterError(GetHandlerName(), GetHandlerName() + " should not have any attributes.", node);
			}
		}

		public void HandleQuery(ExecutionContext a)
		{
			a.xj(node.L);
			a.p(this);
			try {
				var b = node.l().C();
				while (b.XtN()) {
					var d = (IQueryHandler)((ParseNode)b.XtX()).jve;
					if (d != null) {
						d.HandleQuery(a);
					}
				}
			} catch (ProviderException e) {
				a.D(this, e);
				throw;
			} finally {
				a.C(this);
			}
		}

		public string GetHandlerName()
		{
			return name;
		}

		public void HandleCommand(CodeEmitter a)
		{
			if (a is CodeEmitter2) {
				EmitCode((CodeEmitter2)a);
				return;
			}
			a.p(GetHandlerName());
		}

		private void EmitCode(CodeEmitter2 a)
		{
			a.q(GetHandlerName()).b();
			var b = node.l().C();
			while (b.XtN()) {
				var d = (IQueryHandler)((ParseNode)b.XtX()).jve;
				if (d != null) {
					d.HandleCommand(a);
				}
			}
		}
	}
}
