namespace ODataProvider {
	// A copy of the class HttpHeader2 that src/ODataProvider/ODataProvider.4.cs declares (a request header's name
	// and value, written as "name: value"). That file is still out of the build (its other classes name the
	// connection knot), so this copy of its lines compiles instead, for BatchRequestBuilder.cs; it goes when
	// that file builds.
	internal  class HttpHeader2 
	{
		public HttpHeader2(string name, string value)
		{
			this.name = name;
			this.value = value;
		}
		public void SetValue(string value)
		{
			this.value = value;
		}
		public string Format()
		{
			return this.name + ": " + this.value;
		}
		private string name;
		private string value;
	}
}
