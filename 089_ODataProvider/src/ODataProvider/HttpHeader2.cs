using System;

namespace ODataProvider 
{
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
