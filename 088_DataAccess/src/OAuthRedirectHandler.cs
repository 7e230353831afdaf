using System;
using System.Text;
namespace DataAccess
{
	/// <summary>
	/// Listens for the OAuth callback and reads the tokens from it.
	/// </summary>
	sealed class OAuthRedirectHandler : HttpRequestHandlerBase, IHttpServerEvents
	{
		private HttpServer _server;
		OAuthSettings params_Renamed;
		private bool FBroken;
		private bool isTokenRetrieved;
		private string htmlResponse = "";
		private string errorResponse = "";
		private TextBuffer localResponseContent = new TextBuffer();

		/// <summary>
		/// Initializes a new instance of the OAuthRedirectHandler class.
		/// </summary>
		public OAuthRedirectHandler(OAuthSettings p)
		{
			_server = new HttpServer(this);
			_server.Y(3);
			_server.l(65536);
			_server.C(true);
			params_Renamed = p;
		}

		/// <summary>
		/// Return the OAuth settings.
		/// </summary>
		public OAuthSettings GetSession()
		{
			return params_Renamed;
		}

		/// <summary>
		/// Sets whether the component is listening.
		/// </summary>
		public void SetActive(bool ticks)
		{
			FBroken = ticks;
		}

		/// <summary>
		/// Gets whether the component is listening.
		/// </summary>
		public bool IsActive()
		{
			return FBroken;
		}


		/// <summary>
		/// Makes the component listen for an oauth callback.
		/// </summary>
		public void Start()
		{
			this.SetActive(true);
			this._server.D(true);
		}

		/// <summary>
		/// Makes the component quit listening for a callback.
		/// </summary>
		public void Stop()
		{
			this.SetActive(false);
			this._server.h();
		}

		/// <summary>
		/// Closes the callback server.
		/// </summary>
		public void Close()
		{
			this._server.b();
		}

		/// <summary>
		/// Sets the connection timeout for the OAuth Callback Server.
		/// </summary>
		public void SetTimeout(int ticks)
		{
			this._server.x(ticks);
		}

		/// <summary>
		/// Gets the connection timeout for the OAuth Callback Server.
		/// </summary>
		public int GetTimeout()
		{
			return this._server.a();
		}

		/// <summary>
		/// Sets the host of the OAuth Callback Server.
		/// </summary>
		public void SetHost(string privdat)
		{
			this._server.T(privdat);
		}

		/// <summary>
		/// Gets the host of the OAuth Callback Server.
		/// </summary>
		public string GetHost()
		{
			return this._server.M();
		}

		/// <summary>
		/// Returns whether the success response has been sent.
		/// </summary>
		public bool HasResponseSent()
		{
			return this.isTokenRetrieved;
		}

		/// <summary>
		/// Returns whether the callback server is running.
		/// </summary>
		public bool IsRunning()
		{
			return this._server.x();
		}

		/// <summary>
		/// Sets the connection backlog of the OAuth Callback Server.
		/// </summary>
		public void SetBacklog(int priority)
		{
			this._server.Y(priority);
		}

		/// <summary>
		/// Loads the protected data into the callback server.
		/// </summary>
		public void LoadProtectedData()
		{
			string privdat = "tG4WDTIdlQUMYxUzpgs4KZHM+9Bl/XYAwMgu69SP9F7k99OzcHPKGxIRmQJBUDgAZorJ0HXoKDmVZjDNeaVDOxDpoUwrHp9ywKGlBbo9ZLz1s68egxxMZwItJHOEftvzTA1qTrQPoIADYI3N6iL5EayldWI7cGYcG5UPSX3wJvPFwgxBvpq2OIoTSnsqEq4d42wn5oH5/GvB9+7yio8zPoWJFRhLC0o8TemoA2LrkempiRAUskWDpDM92WoiynLHfmBxj/hQW7bsyWC+5k3q79vQUGh/5icGLYo/MItzdY/McPQYjRgNJbYp++58Jph9USZ9NWwhczxCDNo8FTcwKUr3BCaFjysJgO1+BUGx1ReB8+v00//GBe4geq5kNwYXdZqKx1zpVAmN+hA9hMyOt5FNvmjPn01Rk0nRWGjN4hf+4HkieIRPoOTgIwsUuT2cxDTgwB+/TiY/9zlsszcDw192OTNB5Pra8jms0AXUwABPcleeJqJb6N0epfco+pexwS3I/pku6Kl97vVNjWmzaByc/LSDSD3jD4Adasq7xHhgFPJSFBsSKpzqXLC6V2rr7uR1o1WByhG9rJplaNmYuQK8DIWAriO7aImXdse7uhirk+a1qvaYV3egWKvXlUO9Zj7s+3jOy3H1Z/Mg4W93hHEl3qrmkBpBZdGhSsZIy4FCKLTPyrYFJKoLAra3BUIL873hBSpZr5jLa2A4L8MIZ4GghbfmjW+Xr/2xnteMQ4KHYcPxP699c8EliT1hBGcGFM+RYe/IGNczLTvoaHG/JEOFjTuAA0S2Qu85vb81iXtvVDVo+4l+0NFWOlO1GCdWY83NpYsbZ/0pAiAPLpxlWvmFHjS9FgbqKtw6kqnKAkqP/QPA8LoeIr87uIKc2+WOh3ZC2tnk2AZJhgjYbYQVUFrD2Qou8LRkBHuFDet8L0grJxehY5cWMB6nU78DFn7ZxFJ7Vr+5fFkRcPGSOc7SahsU98e02rzHgCjSQIWV+eIpN5HSOLJqh+Jv4kNV5UiCnxEC0Num7t4fADRB1emPn0RpdS24J25/IMhn1hqowZoX/4qS1IUPIA/q+v1W7+ZJJrQuXBw0O6dfon4FMFVkIBiN/BoQTjn4rU4KWV5+vjzkjyb8QFDBI+RyvSpzIf1+bOjmNrwD3tsariVTDAp+NvZWiAchhnEpkvTnh1vCKpWmgzsJvkT6+R6eazL/bpohBV3WVbrzXFMIr8iOGSWn25mv8MbUiJjgUsefMzP7/Its4IG7q+PIMjXCKKrq+mOTIEMuM1ICJ52uzOa6dW3C0wmlrcFd1l4TvgrYIrsvgEZo4IqFhDBOav2nTq++nPHe4EvgdBpkcZBY3tuNQzTc2+HIfj+1/YK9eAHk5TeBjF5UfyRQW4tLe4Xj8o2S9U23i9nyMbTQQW+v9YbsgccOGj9+/5B4ZLWLoKrChip0mrBrejmjzAa7BS30iFzliRqZpr7X/FB9a9mfGglfUjLF1CRlZU7KjMcTp6UuRBFTNpENvQFwyHm0ZdMaS+dYn4y1Z2omB5JTxU7KzJEMxsVvriACjEJuLH3tfc2wCFUW5SwSxghM5uxAmCqEoEej7D0wsMS6deoxZ5WFDrI64eX8sG9MB5UJen/OBAVuooAdTM7QJbL2B2U99EHzqZi9+TFARvSjNTEk9eFxz2qOXRj+RPOvmnzAuoskJ1W4qisRTEL+TJNIkYzWQUqRP1DdoaplmBQ30w0ZjszVREol7E54wAC0ffMU0kntczO0G0Ej4yZHiKkDVa374c5O5wZN8oMtThsBy8886UOk+mVw3IupH2O55xf+chnEvIVYdVVR0VYfktXJO0ASsfeWDHMn1EgSl8EK82VIb348CoINAZWmUtSWNMpp0RvbkRamhMCvNwts8p7vPEetm5LeP8UMc5uvm8VYcWfm3zWSp1kC7tFUnXiBCKj8ItwHtcTZO59h18F7f/e1sVQnQlw7fXJWixuZbmpn2Md1XOC+SfiQHRVKiA==";
			byte[] data = Encoding.ASCII.GetBytes("PROTECTED_DATA_KEY");
			try
			{
				byte[] privDat = CryptoHashing.V(StringUtil.sx(data), privdat);
				_server.x(7, privDat, "test", "*");
			}
			catch (System.Exception)
			{
			}
		}

		/// <summary>
		/// The input for a successful oauth response.
		/// </summary>
		public void SetSuccessPage(string h)
		{
			htmlResponse = h;
		}

		/// <summary>
		/// The input for a failed oauth response.
		/// </summary>
		public void SetErrorPage(string h)
		{
			errorResponse = h;
		}

		/// <summary>
		/// Reads a resource from the callback server.
		/// </summary>
		public string ReadResource(string name)
		{
			return _server.R(name);
		}

		/// <summary>
		/// Parses the response for access tokens, returns the token if found
		/// </summary>
		private string ParseTokenResponse(string theURL)
		{
			int URLStart = theURL.IndexOf('?');
			if (URLStart > 0)
			{
				bool usePlus = theURL.Contains("&melmetro=true");
				string values = StringSlicer.T(theURL, theURL.IndexOf('?') + 1, theURL.IndexOf(' ', URLStart));
				ObjectList keys = new ObjectList();
				ObjectList vals = new ObjectList();
				try
				{
					StringUtil.V(values, keys, vals, 1, new string[]{"&", "="}, true);
				}
				catch (ProviderException)
				{
					// ignore
				}

				for (int i = 0; i < keys.f(); i++)
				{
					string key = (string) keys.f(i);
					string val = (string) vals.f(i);
					if (!StringUtil.IsNullOrEmpty(key))
					{
						string ret = val;
						try
						{
							ret = StringUtil.ad(val);
							if (usePlus)
							{
								ret = StringUtil.My(ret);
							}
						}
						catch (System.Exception)
						{
							// ignore
						}

						if (params_Renamed.l().Equals(key))
						{
							params_Renamed.U(ret);
							return ret;
						}

						if (key.Equals("error"))
						{
							params_Renamed.Nf(ret);
						}
						else if (key.Equals("error_description"))
						{
							params_Renamed.Np(ret);
						}
						else if (key.Equals("error_uri"))
						{
							params_Renamed.NJ(ret);
						}
					}
				}
			}

			return "";
		}

		/// <summary>
		/// Stores the query parameters of the response as additional params.
		/// </summary>
		private void ParseAdditionalParams(string theURL)
		{
			int URLStart = theURL.IndexOf('?');
			if (URLStart > 0)
			{
				string values = StringSlicer.T(theURL, theURL.IndexOf('?') + 1, theURL.IndexOf(' ', URLStart));
				ObjectList keys = new ObjectList();
				ObjectList vals = new ObjectList();
				try
				{
					StringUtil.V(values, keys, vals, 1, new string[]{"&", "="}, true);
				}
				catch (ProviderException)
				{
					// ignore
				}

				for (int i = 0; i < keys.f(); i++)
				{
					string key = (string) keys.f(i);
					string val = (string) vals.f(i);
					if (!StringUtil.IsNullOrEmpty(val))
					{
						try
						{
							val = StringUtil.ad(val);
						}
						catch (ProviderException)
						{
							// ignore
						}

						params_Renamed.mY().Y(key, val);
					}
				}
			}
		}

		/// <summary>
		/// Parses the response for access tokens
		/// </summary>
		private string ParseTokenResponseOAuth2_0(string theURL)
		{
			int URLStart = theURL.IndexOf('?');
			string token = "";
			if (StringUtil.II(params_Renamed.C(), "1.0").Equals("2.0") && URLStart > 0)
			{
				bool usePlus = theURL.IndexOf("&melmetro=true") > -1;
				string values = StringSlicer.T(theURL, theURL.IndexOf('?') + 1, theURL.IndexOf(' ', URLStart));
				ObjectList keys = new ObjectList();
				ObjectList vals = new ObjectList();
				try
				{
					StringUtil.V(values, keys, vals, 1, new string[]{"&", "="}, true);
				}
				catch (ProviderException)
				{
					// ignore
				}

				for (int i = 0; i < keys.f(); i++)
				{
					string key = (string) keys.f(i);
					string val = (string) vals.f(i);
					try
					{
						val = StringUtil.ad(val);
					}
					catch (System.Exception)
					{
						continue;
					}

					if (key.Equals("access_token"))
					{
						token = val;
						if (usePlus)
						{
							try
							{
								params_Renamed.o(StringUtil.My(val));
							}
							catch (System.Exception)
							{
							}
						}
						else
						{
							params_Renamed.o(val);
						}
					}

					if (key.Equals("refresh_token"))
					{
						params_Renamed.xD(val);
					}

					if (key.Equals("expires_in"))
					{
						try
						{
							params_Renamed.xs(StringUtil.Kh(val, -1));
						}
						catch (System.Exception)
						{
							// Thrown if expires_in is not an int.
						}
					}
				}
			}

			return token;
		}

		/// <summary>
		/// Dummy event handler, can be ignored.
		/// </summary>
		public void OnConnectionOpened(string connectionId, int code, string description)
		{
		}

		/// <summary>
		/// Dummy event handler, can be ignored.
		/// </summary>
		public void OnStatusReceived(string connectionId, int code, bool[] cancel)
		{
		}

		/// <summary>
		/// Parses callback.
		/// </summary>
		public void OnDataReceived(string connectionId, byte[] data, bool last)
		{
			try
			{
				if (data.Length != 0)
				{
					string content = StringUtil.YC(data, "UTF-8");
					localResponseContent.Append(content);

					if (!last)
					{
						return;
					}

					content = localResponseContent.ToString();
					localResponseContent.Truncate(0);

					if (content.StartsWith("GET ") && !StringUtil.CQ(content, "favicon.ico", true) && !isTokenRetrieved)
					{
						string response = "HTTP/1.1 200 OK\r\nContent-Type: text/html\r\n";
						string token = "";
						ParseAdditionalParams(content);
						if (StringUtil.Iq(this.GetSession().C(), "2.0") && StringUtil.Iq(this.GetSession().mq(), "implicit"))
						{
							token = ParseTokenResponseOAuth2_0(content);
						}
						else
						{
							token = this.ParseTokenResponse(content);
						}

						if (!StringUtil.IsNullOrEmpty(token))
						{
							response = response + "Content-Length: " + htmlResponse.Length + "\r\n\r\n";
							response += htmlResponse;
							isTokenRetrieved = true;
							_server.f(connectionId, response);
							this.SetActive(false);
						}
						else if (content.Contains("&redirect=1") || content.Contains("error="))
						{
							response = response + "Content-Length: " + errorResponse.Length + "\r\n\r\n";
							response += errorResponse;
							isTokenRetrieved = false;
							_server.f(connectionId, response);
							this.SetActive(false);
						}
						else
						{
							string redirect = "<script lang='javascript'>var url = window.location.toString();if (url.indexOf(\"#\") > -1) {url = url + \"&redirect=1\";window.location=url.replace(/#/, \"?\");}</script>";
							response = response + "Content-Length: " + redirect.Length + "\r\n\r\n";
							response += redirect;
							_server.f(connectionId, response);
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				this.SetActive(false);
				_server.f(connectionId, "ERROR:" + ex.Message);
			}
		}

		/// <summary>
		/// Dummy event handler, can be ignored.
		/// </summary>
		public void OnConnectionClosed(string connectionId, int code, string text)
		{
		}

		/// <summary>
		/// Dummy event handler, can be ignored.
		/// </summary>
		public void OnMessageSent(string connectionId, int code, string text)
		{
		}

		/// <summary>
		/// Dummy event handler, can be ignored.
		/// </summary>
		public void OnRequestStarted(string connectionId)
		{
		}

		/// <summary>
		/// Dummy event handler, can be ignored.
		/// </summary>
		public void OnHeaderSet(string connectionId, string text)
		{
		}

		/// <summary>
		/// Dummy event handler, can be ignored.
		/// </summary>
		public void OnFileReceived(string connectionId, byte[] data, string name, string path, string type, bool[] cancel)
		{
		}

		/// <summary>
		/// Dummy event handler, can be ignored.
		/// </summary>
		public void OnParametersChanged(string connectionId, string method, string path, int[] codes, string[] names, string[] values, string[] types)
		{
		}
	}
}
