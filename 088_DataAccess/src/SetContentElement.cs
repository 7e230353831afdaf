/*
 * Set element variant whose value, when no value attribute is given, is entry.D() instead of the
 * captured output of child handlers.
 */
using System;
namespace DataAccess
{
	internal sealed class SetContentElement : SetElement2
	{
		private string handlerName;
		internal static ElementDefinition SetcKeyword;
		public SetContentElement(ParseNode node) : base(node)
		{
			this.handlerName = SetContentElement.SetcKeyword.Y(node);
		}

		public override string GetHandlerName()
		{
			return this.handlerName;
		}

		/// <summary>
		/// A value attribute is returned as is, without the FormatString rendering the base
		/// applies.
		/// </summary>
		protected internal override string GetValue(ExecutionContext context)
		{
			string result = "";
			if (base.fixedValue == null && this.entry != null)
			{
				result = this.entry.D();
			}
			else
			{
				if (base.fixedValue != null)
				{
					result = base.fixedValue;
				}
			}
			return result;
		}
		static SetContentElement()
		{
			SetContentElement.SetcKeyword = new ElementDefinition("setc", "mirorel:setc", "api:setc", "arc:setc", System.Array.Empty<string>());
		}
	}
}
