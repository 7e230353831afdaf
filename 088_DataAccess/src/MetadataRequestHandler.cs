/*
 * Asks the Data API for the dimension and metric metadata of one property at
 * properties/<id>/metadata. The ID is 0 when no propertyid input is given.
 */
using DataAccess;
using System;


namespace DataAccess
{
	internal partial class MetadataRequestHandler : AnalyticsRequestHandler, CacheHandlerBase
	{
		public virtual string GetDefaultSuffix()
		{
			return null;
		}
		public virtual void SendMetadataRequest(CacheContext context)
		{
			string url = AnalyticsRequestHandler.DataApiUrl;
			string propertyId = "0";
			if (!StringUtil.IsNullOrEmpty(context.GetInput("propertyid")))
			{
				propertyId = context.GetInput("propertyid");
			}                ;
			// A value already containing "properties" is used unchanged.
			if (!propertyId.Contains("properties"))
			{
				propertyId = "properties/" + propertyId;
			}                ;
			url = url + propertyId + "/metadata";
			this.ExecuteRequest(context, url, "");
		}
		public MetadataRequestHandler() : base()
		{
		}
	}
}
