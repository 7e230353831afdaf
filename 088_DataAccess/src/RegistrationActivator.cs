/*
 * Validates registration arguments, requests a license over HTTPS and saves the returned text as a
 * .lic file in the given directory. A missing product key makes it a trial request, which needs
 * both Name and Email. RegisterLicense builds the query string and DownloadLicense performs the
 * GET and returns the body as text. The body must begin with "REGEDIT4" before it is written.
 */
using System;
using System.Data.CData.GoogleAnalytics;
using EvdeFen.Sql;

namespace DataAccess
{
	internal sealed partial class RegistrationActivator : CacheHandlerBase
	{
		public string GetDescription()
		{
			return null;
		}
		
		public void RegisterLicense(CacheContext pArgs)
		{
			string name = pArgs.GetValue("Name");
			string email = pArgs.GetValue("Email");
			string pkey = pArgs.GetValue("ProductKey");
			string floc = pArgs.GetValue("FileLocation");
			
			// Trial mode depends on the product key alone. Name and Email are optional for a keyed
			// request and are sent only when both are present.
			bool trial = StringUtil.IsNullOrEmpty(pkey);
			if(trial)
			{
				if(StringUtil.IsNullOrEmpty(name))
				{
					throw ErrorFactory.Create("", "The 'Name' is required.");
				}
				if(StringUtil.IsNullOrEmpty(email))
				{
					throw ErrorFactory.Create("", "The 'Email' is required.");
				}
			}
			if(StringUtil.IsNullOrEmpty(floc))
			{
				throw ErrorFactory.Create("", "The 'FileLocation' is required.");
			}
			
			if(false == StringUtil.Exists(floc))
			{
				throw ErrorFactory.Create("", "The location doesn't exist. '{0}'", floc);
			}
			if(false == StringUtil.IsDirectory(floc))
			{
				throw ErrorFactory.Create("", "The FileLocation should be a directory name.");
			}
			
			string prod = ProviderSettings.ProductCode;
			string bld = ProviderSettings.BuildNumber;
			string vers = ProviderSettings.ProviderInvariantName;
			
			string lang = ProviderSettings.GetPropertyValue("Lang");
			// An empty or "en" language uses the base host; any other value is added as a path
			// segment, so "de" gives the host followed by "/de".
			string host = StringUtil.IsNullOrEmpty(lang) || StringUtil.EqualsIgnoreCase("en", lang) ? "activation.vendor.example" : "activation.vendor.example/" + lang;
		 	
			string LIC = trial ? "trial license" : "license";

			string nid = NodeIdProvider.GetNodeId();
			TextBuffer url = new TextBuffer();
			// Values are appended here without escaping; DownloadLicense sets EncodeURL=true on
			// the request.
			url 
				.Append("https://")
				.Append(host)
				.Append("/lic/")
				.Append("?prod=").Append(prod)
				.Append("&nodeid=").Append(nid)
				.Append("&bld=").Append(bld)
				.Append("&c=").Append("1")
				.Append("&setup=").Append("true");
			
			if(trial)
			{
				url
					.Append("&a=").Append("itrial")
					.Append("&exp=").Append("0");
			}
			else
			{
				url
					.Append("&sno=").Append(pkey)
					.Append("&rtk=").Append("true")
					.Append("&a=").Append("xset");
			}
			
			if(false == StringUtil.IsNullOrEmpty(name) && false == StringUtil.IsNullOrEmpty(email))
			{
				url
					.Append("&name=").Append(name)
					.Append("&email=").Append(email)
					.Append("&canemail=").Append("0");
			}
			
			string vLIC_ = this.DownloadLicense(url.ToString(), LIC);
			// Any other response is reported with its whole text in the exception message.
			if(false == vLIC_.StartsWith("REGEDIT4"))
			{
				throw ErrorFactory.Create("", "Invalid {0} data: {1}", LIC, vLIC_);
			}
			
			// The file name is the provider invariant name plus ".lic", placed inside
			// FileLocation.
			string file = StringUtil.CombinePath(floc, vers + ".lic");
			try
			{
				FileWriter.WriteText(FileUtilitiesOptions.Default, vLIC_, file, 2, false);
			}
			catch(System.Exception vEx_)
			{
				throw ErrorFactory.Create("", "Unable to write {0} file: {1}", LIC, StringUtil.GetErrorMessage(vEx_), vEx_);
			}
		}
		
		private string DownloadLicense(string url, string license)
		{
			// Any failure while configuring or sending the request is rethrown with the license
			// kind in the message and the original exception attached.
			HttpDownloader reqowner_ = new HttpDownloader((IHttpContext) null, (object) this);
			try
			{
				reqowner_.Config("EncodeURL=true");
				reqowner_.SetTransferMode(1);
				reqowner_.SetOtherHeaders("x-skip-download: true");
				reqowner_.Get(url.ToString());
			}
			catch(System.Exception pE_)
			{
				throw ErrorFactory.Create("", "Unable to download {0} file: {1}", license, StringUtil.GetErrorMessage(pE_), pE_);
			}
			return StringUtil.ToText(reqowner_.GetTransferredData());
		}
	}
}
