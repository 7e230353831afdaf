using System;
using System.Globalization;

namespace OAuthClient
{
internal sealed class ProxyCredentials : PgpOperationBase
{

	public string AuthorizationHeader="";//current authorization header

	public ProxyCredentials()
	{
	}

	public ProxyCredentials(string host,int port) : this(host,port,"","",0,false)
	{
	}

	public ProxyCredentials(string host,int port,string userName,string password,int schemeCode,bool autoDetect)
	{
		SetHost(host);
		SetPassword(password);
		SetPort(port);
		SetSchemeCode(schemeCode);
		SetUserName(userName);
		SetAutoDetectProxy(autoDetect);
	}

#region Connection parameters	
	/// <summary>
	/// Gets the name of the authentication method.
	/// </summary>
	public string GetMethodName(){return GetMethodNameOf(this.authMethod);}
	
	/// <summary>
	/// Gets the authentication method.
	/// </summary>
	public int GetAuthMethod(){return this.authMethod;}

	/// <summary>
	/// Gets the current authorization header.
	/// </summary>
	public string GetAuthorizationHeader(){return this.AuthorizationHeader;}
	
	/// <summary>
	/// Gets the password for the proxy server authentication.
	/// </summary>
	public string GetPassword(){return this.password;}
	
	/// <summary>
	/// Gets the port number to connect to.
	/// </summary>
	public int GetPort(){return this.port;}
	
	/// <summary>
	/// Gets the proxy host.
	/// </summary>
	public string GetHost(){return this.host;}
	
	/// <summary>
	/// Gets the proxy type.
	/// </summary>
	public int GetSchemeCode(){return this.proxyType;}
	
	/// <summary>
	/// An unset proxy type counts as type 3 when the caller asks for a default.
	/// </summary>
	public int GetSchemeCodeOrDefault(bool useDefault)
	{
		if(this.proxyType==0 & useDefault)
			return 3;
		return this.proxyType;
	}
	
	/// <summary>
	/// Gets the user name for the proxy server authentication.
	/// </summary>
	public string GetUserName(){return this.userName;}

	/// <summary>
	/// Gets whether the proxy settings are detected automatically.
	/// </summary>
	public bool IsAutoDetectProxy(){return this.autoDetect;}
#endregion

#region Connection properties
	/// <summary>
	/// Sets the authentication method.
	/// </summary>
	public void SetAuthMethod(int method)
	{
		// Changing the method drops the cached header; switching to 3 (none) also clears the
		// credentials.
		if(this.authMethod!=method)
		{
			this.AuthorizationHeader="";
			if(method==3)//none
				this.userName=this.password="";
		}
		this.authMethod=method;
	}
	
	/// <summary>
	/// Sets the current authorization header.
	/// </summary>
	public void SetAuthorizationHeader(string value)
	{
		this.AuthorizationHeader=value==null?"":value;	
		// Setting a header directly switches the method to 2, so later credential changes do not
		// overwrite it.
		this.authMethod=2;
	}

	/// <summary>
	/// Sets the password for the proxy server authentication.
	/// </summary>
	public void SetPassword(string value)
	{
		this.password=StringUtil.g(value);
		UpdateAuthorizationHeader();
	}

	/// <summary>
	/// Sets the port number to connect to.
	/// </summary>
	public void SetPort(int value){this.port=value;}

	/// <summary>
	/// Sets the proxy host.
	/// </summary>
	public void SetHost(string value)
	{
		this.host=(value!=null)?value:"";
	}

	/// <summary>
	/// Sets the proxy type.
	/// </summary>
	public void SetSchemeCode(int value){this.proxyType=value;}

	/// <summary>
	/// Sets the user name for the proxy server authentication.
	/// </summary>
	public void SetUserName(string value)
	{
		this.userName=StringUtil.g(value);
		UpdateAuthorizationHeader();
	}

	/// <summary>
	/// Sets the enabled flag.
	/// </summary>
	public void SetEnabled(bool value){this.enabled=value;}
	
	/// <summary>
	/// Sets the domain.
	/// </summary>
	public void SetDomain(string value)
	{
		this.domain=value;
	}
	
	/// <summary>
	/// Gets the domain.
	/// </summary>
	public string GetDomain()
	{
		return this.domain;
	}
	
	/// <summary>
	/// Sets whether automatic proxy detection is enabled.
	/// </summary>
	public void SetAutoDetectProxy(bool value)
	{
		if(value){
		// Auto-detection is never supported; true always throws and the flag stays false.
		throw new CryptoException(702,"Automatic proxy detection functionality is not available in "+ByteDefaults.S()+".");
		}
		this.autoDetect=value;	
	}
#endregion	

#region Public Static Methods

	/// <summary>
	/// Retrieves the Authentication type as a string.
	/// </summary>
	/// <param name="method">One of the proxy authentication types.</param>
	/// <returns>A string describing the authentication type.</returns>
	public static string GetMethodNameOf(int  method)
	{
	switch(method)
	{
	 case 0:return "Basic";
	 case 1:return "Digest";
	 case 2:return "Proprietary";		
	 case 3:return "None";
	 case 4:return "NTLM";
	 case 5:return "Negotiate";
	 case 6:return "Automatic";
	}
	return "";
	}	

	/// <summary>
	/// Gets the proxy to use for a URL.
	/// </summary>
	/// <param name="url">Fully qualified URL.</param>
	/// <param name="config">A proxy configuration.</param>
	public static string GetProxyFor(string url,ByteBuffer config)
	{
		if(ConfigBase.g())
		return (ProxyResolver.Y(url,config));			
		return "";
	}

	public static bool IsProxyEnabled(bool value){
	return false;
	}

	public static string GetProxyNameFor(bool value){
	return "";
	}
	
	public static bool IsBypassedByPort(string host,int port,string scheme){
	return false;
	}

	/// <summary>
	/// Indicates if an address should bypass the proxy server.
	/// </summary>
	/// <param name="bypassList">A list of server addresses that should be excluded from the proxy server.
	/// Use the following guidelines for specifying bypass lists:
	/// <list type="bullet">
	///	<item>
	///		<description>Separate entries with a semi-colon.</description>
	///	</item>
	///	<item>
	///		<description>Use an asterisk (*) as a wildcard character in entries.</description>
	///	</item>
	/// </list>
	/// <para>Examples:</para>
	/// <para>"192.168.1.10"</para>
	/// <para>"192.168.1.1;192.168.1.2;192.168.1.3;"</para>
	/// <para>"*.*.*.*" excludes an IP address with dots.</para>
	/// <para>"www.example.com;*.example.com;192.168.1.*" excludes all local
	/// addresses beginning with 192.168.1, the specific host www.example.com, and all
	/// hosts that end in example.com.
	/// </para>
	/// </param>
	/// <param name="host">Host name of the web server for the request.</param>
	/// <param name="port">Connection port number.</param>
	/// <param name="scheme">URL scheme.</param>	
	/// <returns>True if bypassing the proxy server, false to use the proxy server.</returns>
	public static bool IsBypassed(string bypassList,string host,int port,string scheme)
	{
		try
		{
			if(bypassList==null || bypassList.Trim().Length==0)
				return false; // Not bypassing - use the proxy server
			
			// Entries are trimmed and lowercased; empty ones from trailing ";" are dropped.
			string[] aparamswitches=bypassList.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			for(int i=0;i<aparamswitches.Length;i++)
			{
				aparamswitches[i]=aparamswitches[i].Trim().ToLower(CultureInfo.InvariantCulture);	
			}
			if(aparamswitches.Length==0)
				return false; // Not bypassing - use the proxy server
			
			if(scheme!=null && scheme.Trim().Length>0)
			{
				// Check for matching scheme
				scheme=scheme.Trim().ToLower(CultureInfo.InvariantCulture);
				if(!scheme.EndsWith("://",StringComparison.Ordinal))
					scheme+="://";
				for(int i=0;i<aparamswitches.Length;i++)
				{
					if(aparamswitches[i].Equals(scheme))
						return true; // Bypassing the proxy server
				}
			}

			if(port>0)
			{
				for(int i=0;i<aparamswitches.Length;i++)
				{
					// A bare number entry bypasses by port, e.g. "8080" matches port 8080 for any
					// host.
					if(aparamswitches[i].Equals(port+""))
						return true; // Bypassing the proxy server
				}
			}

			if(host!=null && host.Trim().Length>0)
			{
				host=host.Trim().ToLower(CultureInfo.InvariantCulture);
				for(int i=0;i<aparamswitches.Length;i++)
				{			
					if(aparamswitches[i].ToLower(CultureInfo.InvariantCulture).Equals(host))
						return true; // Bypassing the proxy server
					if(aparamswitches[i].Contains("*"))
					{ // Dealing with a wildcard
						bool matched=false;
						string hostname=host;
						string bypassname=aparamswitches[i];
						while(hostname.Length>0 && bypassname.Length>0)
						{
							if(bypassname=="*")
							{
								matched=true;
								break;
							}
							if(bypassname[0]=='*')
							{ // Leading wildcard
								while(bypassname.Length>0 && bypassname[0]=='*')
									bypassname=StringUtil.hi(bypassname,1);
								if(bypassname.Length==0)
								{ // Leading wildcard, always matches
									matched=true;
									break;
								}
								int ialloclen=bypassname.IndexOf("*",StringComparison.Ordinal);
								string prefix=ialloclen<0?bypassname:StringUtil.c(bypassname,0,ialloclen);
								int n=hostname.IndexOf(prefix,StringComparison.Ordinal);
								// The literal part after a "*" does not occur in the host, so this
								// entry does not match.
								if(n<0)
									break;
								hostname=StringUtil.hi(hostname,n);
							}
							else
							{ // No leading wildcard
								int ialloclen=bypassname.IndexOf("*",StringComparison.Ordinal);
								if(ialloclen<0)
								{
									matched=bypassname.Equals(hostname);
									break;
								}
								if(!StringUtil.c(hostname,0,ialloclen).Equals(StringUtil.c(bypassname,0,ialloclen)))
									break;
								hostname=StringUtil.hi(hostname,ialloclen);
								bypassname=StringUtil.hi(bypassname,ialloclen);
							}
						}
						if(matched)
							return true; // Bypassing the proxy server
					}
				}
			}		
	
			return false;	// Not bypassing - use the proxy server
		}
		catch(System.Exception)
		{
			return false; // Not bypassing - use the proxy server	
		}	
	}

#endregion

#region Private Helper Methods

	private void UpdateAuthorizationHeader()
	{
		// Only Basic builds a header: "Basic " plus the encoded "user:password"; other methods
		// keep the current header.
		if(this.userName.Length==0 || this.password.Length==0)
		{
			this.AuthorizationHeader="";
			return;
		}
		switch(this.authMethod)
		{
			case 0://Basic
				this.AuthorizationHeader="Basic "+StringUtil.l(1,this.userName+":"+this.password);
			break;
		}
	}
#endregion

/// <summary>
/// Creates a shallow copy.
/// </summary>
public override object Clone()
{	
// Shallow copy; strings are immutable so the copy is independent for every field.
return this.MemberwiseClone();
}

private string host = ""; //server name
private int    port   = 80; //port
private string userName = "";//username
private string password = ""; //password
private int    proxyType;//proxytype
private int    authMethod;//authtype
private bool   autoDetect;
private string domain="";
private bool enabled=true;

}
}
