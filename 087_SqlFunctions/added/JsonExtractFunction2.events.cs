namespace SqlFunctions
{
	/// <summary>JSON_EXTRACT's handlers of the reader's events (IJsonHandler), under their names in JsonExtractFunction2.</summary>
	internal partial class JsonExtractFunction2
	{
		void IJsonHandler.StartDocument() { this.OnStart(); }

		void IJsonHandler.EndDocument() { this.OnEnd(); }

		void IJsonHandler.StartElement(string name) { this.StartValue(name); }

		void IJsonHandler.EndElement(string name) { this.EndValue(name); }

		void IJsonHandler.Characters(string text) { this.SetScalarValue(text); }

		void IJsonHandler.Comment(string text) { this.OnComment(text); }

		void IJsonHandler.IgnorableWhitespace(string text) { this.OnKeyword(text); }

		void IJsonHandler.Error(int code, string description) { this.OnIndexedToken(code, description); }
	}
}
