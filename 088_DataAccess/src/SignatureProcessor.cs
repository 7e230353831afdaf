/*
 * Handles signature settings for a processor. GetProperty dispatches on a setting name to read or
 * write fields of a shared SignatureState or the relationship value, and passes any other name to
 * the base class. Notifications from the base are forwarded to the owner when the owner is a
 * SignatureListener. The constructor runs Reset to set the starting defaults.
 */
namespace DataAccess
{
	internal sealed partial class SignatureProcessor : SignatureProcessorBase
	{
		private int mode;

		private int signatureRelationship;

		private bool flag;

		private SignatureListener listener = null;

		private SignatureState signatureState = new SignatureState();

		private StringList stringList = new StringList();

		private ByteBuffer2 pathBuffer = new ByteBuffer2();

		private DigestState digestState = new DigestState();

		private ObjectList3 objects = new ObjectList3();

		public SignatureProcessor(object owner, object context)
			: base(owner, context)
		{
			// Only an owner implementing SignatureListener is kept; otherwise listener stays null
			// and every Notify method below does nothing.
			if (owner is SignatureListener)
			{
				listener = (SignatureListener)owner;
			}
			try
			{
				// An EdiException thrown by Reset is caught and ignored, so construction still
				// completes.
				Reset();
			}
			catch (EdiException)
			{
			}
			flag = false;
		}

		protected internal override string GetProperty(SettingRequest request)
		{
			// In each branch, the current value is returned when S() is true; otherwise the value
			// from T() is stored and the method falls through to return an empty string.
			if (request.a("SignatureID"))
			{
				if (request.S())
				{
					return GetSignatureId();
				}
				SetSignatureId(request.T());
			}
			else if (request.a("SignatureXML"))
			{
				if (request.S())
				{
					return GetSignatureXml();
				}
				SetSignatureXml(request.T());
			}
			else if (request.a("KeyInfoXML"))
			{
				if (request.S())
				{
					return signatureState.fow.P.f();
				}
				signatureState.fow.P.M(request.T());
			}
			else if (request.a("KeyName"))
			{
				if (request.S())
				{
					return signatureState.fow.i.f();
				}
				signatureState.fow.i.M(request.T());
			}
			else if (request.a("SignatureRelationship"))
			{
				if (request.S())
				{
					return signatureRelationship + "";
				}
				signatureRelationship = request.J();
			}
			else if (request.a("SignerCertCount") && request.S())
			{
				// Read-only: when S() is false the combined condition fails, so the request falls
				// to the final else and goes to base.GetProperty.
				return signatureState.fow.fol.Y() + "";
			}
			else if (request.a("SignerCertEncoded") && request.S())
			{
				int index = request.a();
				// An index out of range gives an empty string rather than failing; with two
				// certificates, index 2 or -1 returns empty.
				if (index < 0 || index >= signatureState.fow.fol.Y())
				{
					return "";
				}
				return signatureState.fow.fol.a(index);
			}
			else if (request.a("WSTrustXMLSig"))
			{
				if (request.S())
				{
					return signatureState.fov.ToString() ?? "";
				}
				signatureState.fov = request.b();
			}
			else
			{
				// Names not matched above are handled by the base class.
				return base.GetProperty(request);
			}
			return "";
		}

		public override void NotifyStateChange(int state, string message)
		{
			if (listener != null)
			{
				listener.vG(state, message);
			}
		}

		public void NotifyFlag(string message, bool value)
		{
			if (listener != null)
			{
				listener.vI(message, value);
			}
		}

		public override void NotifyMessage(string message)
		{
			if (listener != null)
			{
				listener.IG(message);
			}
		}

		public override void NotifyData(long position, int offset, int length, bool[] result)
		{
			if (listener != null)
			{
				listener.tr(position, offset, length, result);
			}
		}

		public string GetSignatureId()
		{
			return signatureState.i.f();
		}

		public string GetSignatureXml()
		{
			return signatureState.V.f();
		}

		public void SetSignatureId(string value)
		{
			signatureState.i.M(value);
		}

		public void SetSignatureXml(string value)
		{
			signatureState.V.M(value);
		}

		public override void Reset()
		{
			base.Reset();
			mode = 1;
			signatureRelationship = 0;
			// Any field that is null is recreated, so the calls below always have an object to
			// work on.
			if (signatureState == null)
			{
				signatureState = new SignatureState();
			}
			if (stringList == null)
			{
				stringList = new StringList();
			}
			if (digestState == null)
			{
				digestState = new DigestState();
			}
			if (pathBuffer == null)
			{
				pathBuffer = new ByteBuffer2();
			}
			stringList.i();
			digestState.o();
			IG(2);
			signatureState.sK();
			signatureState.w(((DigestNameResolver)this).U());
			pathBuffer.M("/");
		}
	}
}
