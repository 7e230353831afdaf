using System;

namespace ODataProvider
{
	internal  class CsrfTokenFetchOperation : ODataRequestBuilder, CommandBase 
	{
 public string GetBody()
 {
  return "";
 }
		public void Execute(IStreamContext e)
		{
			string mstrid = "";
			string text = "";
			string text2 = "";
			string text3 = e.pp("url");
			string text4 = StringUtil.Nm(e.pp("tokenheader")) ? "X-CSRF-Token" : e.pp("tokenheader");
			((ODataEntryReader)e.pe()).OUz(true);
			ODataConnection2 connection = (ODataConnection2)e.DV("connection");
			base.Initialize(e);
			EvdeFen.Sql.SqlParser query = (EvdeFen.Sql.SqlParser)e.DV("query");
			if (StringUtil.Nm(text3))
			{
				text3 = connection.GetConnectionProperty("url");
			}
			for (int i = 0; i < this.Payload.Dc("header:name"); i++)
			{
				if (this.Payload.Lq("header:name", i).Equals("X-CSRF-Token"))
				{
					this.Payload.Mw("header:name", null, i);
					this.Payload.Mw("header:value", null, i);
					break;
				}
			}
			RequestConfig config = new RequestConfig(this.Payload, connection.GetLogger());
			config.SetUrl(text3);
			config.AddHeader(text4, "Fetch");
			config.GetCookies().C("JSESSIONID");
			MetadataRequest request = new MetadataRequest(config);
			request.C();
			ArgumentList headers = request.P();
			ArgumentList cookies = request.f();
			KeyEnumerator headerKeys = headers.m();
			while (headerKeys.OUI())
			{
				string text5 = (string)headerKeys.OUL();
				if (text5.ToLower().StartsWith(text4.ToLower()))
				{
					mstrid = text4 + ": " + headers.B(text5).ToString();
					text2 = headers.B(text5).ToString();
					break;
				}
			}
			KeyEnumerator cookieKeys = cookies.m();
			while (cookieKeys.OUI())
			{
				string text6 = (string)cookieKeys.OUL();
				string text7 = cookies.B(text6).ToString();
				int num = text7.IndexOf(";");
				if (num > -1)
				{
					text7 = StringUtil2.d(text7, 0, num);
				}
				if (!StringUtil.Nm(text))
				{
					text += "; ";
				}
				text = text + text6 + "=" + text7;
			}
			HashUtil.u(text, this.Payload);
			if (!StringUtil.Nm(mstrid) || !StringUtil.Nm(text))
			{
				e.hz("success", "True");
				e.hz("", mstrid);
				e.hz("", text);
				connection.SetConnectionProperty("_sapcsrftoken", text2);
				connection.SetConnectionProperty("_sapcookie", text);
			}
			else
			{
				e.hz("success", "False");
			}
			e.pY();
		}
	}
}
