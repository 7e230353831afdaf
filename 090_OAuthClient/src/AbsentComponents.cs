// The components that SslConfigurator (src/OAuthClient.SslValidation.cs) tests a component against, to set its config, its accepted server
// certificate or its certificate store, and that no part of this build holds (the library's other protocol and
// crypto components, 80 names: a type test against any of them is false here).
// DAm, the S3 component, is the S3 client ConnectionBase (src/S3ConnectionBase.cs).
global using DmD = OAuthClient.AbsentComponent;
global using DuZ = OAuthClient.AbsentComponent;
global using DmC = OAuthClient.AbsentComponent;
global using DGk = OAuthClient.AbsentComponent;
global using DGC = OAuthClient.AbsentComponent;
global using DGv = OAuthClient.AbsentComponent;
global using DGZ = OAuthClient.AbsentComponent;
global using DLh = OAuthClient.AbsentComponent;
global using DLD = OAuthClient.AbsentComponent;
global using DLX = OAuthClient.AbsentComponent;
global using DLG = OAuthClient.AbsentComponent;
global using DLW = OAuthClient.AbsentComponent;
global using DLT = OAuthClient.AbsentComponent;
global using SessionAdapter = OAuthClient.AbsentComponent;
global using PemKeyAdapter = OAuthClient.AbsentComponent;
global using LinkAdapter = OAuthClient.AbsentComponent;
global using TransferAdapter = OAuthClient.AbsentComponent;
global using CallbackAdapter = OAuthClient.AbsentComponent;
global using StreamAdapter = OAuthClient.AbsentComponent;
global using KdfCipherAdapter = OAuthClient.AbsentComponent;
global using DataAdapter = OAuthClient.AbsentComponent;
global using ChannelAdapter = OAuthClient.AbsentComponent;
global using SignalAdapter = OAuthClient.AbsentComponent;
global using FileAdapter = OAuthClient.AbsentComponent;
global using ListAdapter = OAuthClient.AbsentComponent;
global using ValueAdapter = OAuthClient.AbsentComponent;
global using Duv = OAuthClient.AbsentComponent;
global using DIh = OAuthClient.AbsentComponent;
global using DIG = OAuthClient.AbsentComponent;
global using DIu = OAuthClient.AbsentComponent;
global using DIm = OAuthClient.AbsentComponent;
global using DIT = OAuthClient.AbsentComponent;
global using DIv = OAuthClient.AbsentComponent;
global using DIZ = OAuthClient.AbsentComponent;
global using Dmh = OAuthClient.AbsentComponent;
global using DmG = OAuthClient.AbsentComponent;
global using Dmu = OAuthClient.AbsentComponent;
global using Dmm = OAuthClient.AbsentComponent;
global using DmT = OAuthClient.AbsentComponent;
global using Dmo = OAuthClient.AbsentComponent;
global using Dmk = OAuthClient.AbsentComponent;
global using Dmv = OAuthClient.AbsentComponent;
global using DmZ = OAuthClient.AbsentComponent;
global using DAh = OAuthClient.AbsentComponent;
global using DAD = OAuthClient.AbsentComponent;
global using DAX = OAuthClient.AbsentComponent;
global using DAu = OAuthClient.AbsentComponent;
global using DAW = OAuthClient.AbsentComponent;
global using DAT = OAuthClient.AbsentComponent;
global using DAo = OAuthClient.AbsentComponent;
global using DAk = OAuthClient.AbsentComponent;
global using DAv = OAuthClient.AbsentComponent;
global using DAZ = OAuthClient.AbsentComponent;
global using DWh = OAuthClient.AbsentComponent;
global using DWD = OAuthClient.AbsentComponent;
global using DWX = OAuthClient.AbsentComponent;
global using DWG = OAuthClient.AbsentComponent;
global using DWu = OAuthClient.AbsentComponent;
global using DWm = OAuthClient.AbsentComponent;
global using DWW = OAuthClient.AbsentComponent;
global using DWT = OAuthClient.AbsentComponent;
global using DWo = OAuthClient.AbsentComponent;
global using DWk = OAuthClient.AbsentComponent;
global using DWC = OAuthClient.AbsentComponent;
global using DWv = OAuthClient.AbsentComponent;
global using DWZ = OAuthClient.AbsentComponent;
global using DjD = OAuthClient.AbsentComponent;
global using DjX = OAuthClient.AbsentComponent;
global using DjG = OAuthClient.AbsentComponent;
global using Dju = OAuthClient.AbsentComponent;
global using Djm = OAuthClient.AbsentComponent;
global using DjW = OAuthClient.AbsentComponent;
global using DjT = OAuthClient.AbsentComponent;
global using Djo = OAuthClient.AbsentComponent;
global using Djk = OAuthClient.AbsentComponent;
global using DjC = OAuthClient.AbsentComponent;
global using Djv = OAuthClient.AbsentComponent;
global using ConnectionMonitor = OAuthClient.AbsentComponent;
global using XmppClient = OAuthClient.AbsentComponent;
global using UploadClient = OAuthClient.AbsentComponent;

namespace OAuthClient
{
	/// <summary>
	/// A component that this build does not hold: no object is of this type, so SslConfigurator's tests against the names
	/// above never pick it; its members are the ones those tests call, and each refuses.
	/// </summary>
	internal sealed class AbsentComponent
	{
		private AbsentComponent()
		{
		}

		public string AddOption(string setting) { throw Absent(); }

		public string B(string setting) { throw Absent(); }

		public string D(string setting) { throw Absent(); }

		public string Decrypt(string setting) { throw Absent(); }

		public string E(string setting) { throw Absent(); }

		public string Evaluate(string setting) { throw Absent(); }

		public string F(string setting) { throw Absent(); }

		public string Fetch(string setting) { throw Absent(); }

		public string H(string setting) { throw Absent(); }

		public string Load(string setting) { throw Absent(); }

		public string LoadCertificateFile(string setting) { throw Absent(); }

		public string Lookup(string setting) { throw Absent(); }

		public string M(string setting) { throw Absent(); }

		public string N(string setting) { throw Absent(); }

		public string Of(string setting) { throw Absent(); }

		public string Op(string setting) { throw Absent(); }

		public string Open(string setting) { throw Absent(); }

		public string P(string setting) { throw Absent(); }

		public string Peek(string setting) { throw Absent(); }

		public string Poll(string setting) { throw Absent(); }

		public string Pull(string setting) { throw Absent(); }

		public string Push(string setting) { throw Absent(); }

		public string Query(string setting) { throw Absent(); }

		public string Read(string setting) { throw Absent(); }

		public string ReadValue(string setting) { throw Absent(); }

		public string Resolve(string setting) { throw Absent(); }

		public string S(string setting) { throw Absent(); }

		public string Send(string setting) { throw Absent(); }

		public string SendRaw(string setting) { throw Absent(); }

		public string Transform(string setting) { throw Absent(); }

		public string Translate(string setting) { throw Absent(); }

		public string V(string setting) { throw Absent(); }

		public string W(string setting) { throw Absent(); }

		public string Y(string setting) { throw Absent(); }

		public string a(string setting) { throw Absent(); }

		public string c(string setting) { throw Absent(); }

		public string dI(string setting) { throw Absent(); }

		public string dd(string setting) { throw Absent(); }

		public string g(string setting) { throw Absent(); }

		public string j(string setting) { throw Absent(); }

		public string k(string setting) { throw Absent(); }

		public string l(string setting) { throw Absent(); }

		public string o(string setting) { throw Absent(); }

		public string q(string setting) { throw Absent(); }

		public string r(string setting) { throw Absent(); }

		public string t(string setting) { throw Absent(); }

		public string u(string setting) { throw Absent(); }

		public string x(string setting) { throw Absent(); }

		public void F(int storeType, string store, string password, string subject) { throw Absent(); }

		public void H(int storeType, string store, string password, string subject) { throw Absent(); }

		public void N(int storeType, string store, string password, string subject) { throw Absent(); }

		public void PushRecord(int storeType, string store, string password, string subject) { throw Absent(); }

		public void S(int storeType, string store, string password, string subject) { throw Absent(); }

		public void SendMessage(int storeType, string store, string password, string subject) { throw Absent(); }

		public void SendRecord(int storeType, string store, string password, string subject) { throw Absent(); }

		public void SetServerCertificate(int storeType, string store, string password, string subject) { throw Absent(); }

		public void V(int storeType, string store, string password, string subject) { throw Absent(); }

		public void W(int storeType, string store, string password, string subject) { throw Absent(); }

		public void Y(int storeType, string store, string password, string subject) { throw Absent(); }

		public void c(int storeType, string store, string password, string subject) { throw Absent(); }

		public void j(int storeType, string store, string password, string subject) { throw Absent(); }

		public void l(int storeType, string store, string password, string subject) { throw Absent(); }

		public void q(int storeType, string store, string password, string subject) { throw Absent(); }

		public void wA(int storeType, string store, string password, string subject) { throw Absent(); }

		public void x(int storeType, string store, string password, string subject) { throw Absent(); }

		private static System.Exception Absent() { return new System.NotSupportedException("This component is not held by this build."); }
	}
}
