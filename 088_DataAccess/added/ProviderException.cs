using System;

namespace DataAccess {

// A copy, as it stands, of ProviderException in src/DataAccess.5.cs, which stays out with the knot; the files that throw it build
// with this copy. Delete it when DataAccess.5.cs builds.
internal class ProviderException : System.Exception {

	private string _code;
	private string _dr;

	public ProviderException(String cs, String m) : base(m) {
			_code = cs;
			_dr = (cs == null ? "" : cs) + " -- " + m;
	}
    
	public ProviderException(String cs, String m, System.Exception e) : base (m, e) {
			_code = cs;
			_dr = (cs == null ? "" : cs) + " -- " + m;
	}
	
	public ProviderException(String cs, String m, String details) : base(m) {
			_code = cs;
			_dr = details;
	}

	public string GetMessageText() {
		return this.Message;
	}

	public string GetDetails() {
		return this._dr;
	}

	public void SetDetails(string dr) {
		this._dr = dr;
	}

	public string GetErrorCode() {
		return _code;
	}

	[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
	public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
		if (info == null)
			throw new System.ArgumentNullException("info");

		info.AddValue("GetDetails", GetDetails());
		info.AddValue("GetCode", GetErrorCode());

		base.GetObjectData(info, context);
	}
}

}
