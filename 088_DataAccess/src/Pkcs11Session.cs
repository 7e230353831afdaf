using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace DataAccess
{
	/// <summary>
	/// CertificateManager's PKCS#11 token session (Windows only at every call): the library (PKCS11DllPath), a slot event
	/// without waiting (PKCS11CheckSlotEvent, -1 when none), the certificates of the tokens in the slots (PKCS11ListSlots:
	/// slot, label, SHA-1 thumbprint, valid now, subject, issuer, serial) and a store of type 20 or 23 opened with its PIN. The
	/// store text names the library and the slot as 089's PKCS11 store does (PKCS11_DLL_PATH, PKCS11_SLOT_ID; "name=value"
	/// parts, or "path;slot"), the first slot with a token when none is named. Over the Cryptoki functions of the library
	/// (C_GetFunctionList's table, Windows' packed structures and 32-bit CK_ULONG).
	/// </summary>
	internal sealed class Pkcs11Session
	{
		private const uint CKR_OK = 0, CKR_USER_ALREADY_LOGGED_IN = 0x100, CKR_CRYPTOKI_ALREADY_INITIALIZED = 0x191;
		private const uint CKA_CLASS = 0x0, CKA_LABEL = 0x3, CKA_VALUE = 0x11, CKO_CERTIFICATE = 1;
		private const uint CKF_SERIAL_SESSION = 4, CKU_USER = 1, CKF_DONT_BLOCK = 1;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate uint GetFunctionList(out IntPtr list);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate uint Initialize(IntPtr args);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate uint GetSlotList(byte tokenPresent, uint[] slots, ref uint count);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate uint OpenSession(uint slot, uint flags, IntPtr application, IntPtr notify, out uint session);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate uint SessionCall(uint session);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate uint Login(uint session, uint userType, byte[] pin, uint length);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate uint FindObjectsInit(uint session, IntPtr template, uint count);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate uint FindObjects(uint session, uint[] objects, uint max, out uint count);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate uint GetAttributeValue(uint session, uint handle, IntPtr template, uint count);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate uint WaitForSlotEvent(uint flags, out uint slot, IntPtr reserved);

		private readonly object owner;
		private readonly object syncRoot;
		private string libraryPath = "";
		private IntPtr library;
		private IntPtr functions;
		private uint session;
		private bool sessionOpen;
		private readonly List<SignerRecord> slots = new List<SignerRecord>();
		private readonly ObjectList3 certificates = new ObjectList3();

		public Pkcs11Session(object owner, object syncRoot)
		{
			this.owner = owner;
			this.syncRoot = syncRoot ?? new object();
		}

		public string GetLibraryPath() { return libraryPath; }

		public void SetLibraryPath(string path)
		{
			Close();
			libraryPath = path ?? "";
		}

		/// <summary>The slot of a token inserted or removed since the last look, -1 when none.</summary>
		public int CheckSlotEvent()
		{
			lock (syncRoot)
			{
				Load();
				uint slot;
				return Call<WaitForSlotEvent>(67)(CKF_DONT_BLOCK, out slot, IntPtr.Zero) == CKR_OK ? (int)slot : -1;
			}
		}

		public void RefreshSlots()
		{
			lock (syncRoot)
			{
				Load();
				slots.Clear();
				foreach (uint slot in TokenSlots())
				{
					uint opened;
					if (Call<OpenSession>(12)(slot, CKF_SERIAL_SESSION, IntPtr.Zero, IntPtr.Zero, out opened) != CKR_OK)
					{
						continue;
					}
					try
					{
						foreach (KeyValuePair<string, byte[]> certificate in ReadCertificates(opened))
						{
							System.Security.Cryptography.X509Certificates.X509Certificate2 x509 = System.Security.Cryptography.X509Certificates.X509CertificateLoader.LoadCertificate(certificate.Value);
							bool valid = DateTime.Now >= x509.NotBefore && DateTime.Now <= x509.NotAfter;
							slots.Add(new SignerRecord((int)slot, certificate.Key, x509.Thumbprint, valid, x509.Subject, x509.Issuer, x509.SerialNumber));
						}
					}
					finally
					{
						Call<SessionCall>(13)(opened);
					}
				}
			}
		}

		public List<SignerRecord> GetSlots() { return slots; }

		/// <summary>Opens the store's slot and logs in with the PIN (when given); its certificates are then GetCertificates'.</summary>
		public void Open(string store, string pin)
		{
			lock (syncRoot)
			{
				string path = null;
				string slotText = null;
				string[] parts = (store ?? "").Split(new char[] { ';', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < parts.Length; i++)
				{
					int equals = parts[i].IndexOf('=');
					string name = equals < 0 ? null : parts[i].Substring(0, equals).Trim();
					string value = equals < 0 ? parts[i].Trim() : parts[i].Substring(equals + 1).Trim();
					if (StringUtil.EqualsIgnoreCase(name, "PKCS11_DLL_PATH") || name == null && i == 0)
					{
						path = value;
					}
					else if (StringUtil.EqualsIgnoreCase(name, "PKCS11_SLOT_ID") || name == null && i == 1)
					{
						slotText = value;
					}
				}
				if (!StringUtil.IsNullOrEmpty(path) && path != libraryPath)
				{
					SetLibraryPath(path);
				}
				Load();
				List<uint> tokens = TokenSlots();
				uint slot;
				if (!uint.TryParse(slotText, out slot))
				{
					if (tokens.Count == 0)
					{
						throw new EdiException(702, "PKCS11: no token is present.");
					}
					slot = tokens[0];
				}
				Check(Call<OpenSession>(12)(slot, CKF_SERIAL_SESSION, IntPtr.Zero, IntPtr.Zero, out session), "C_OpenSession");
				sessionOpen = true;
				if (!StringUtil.IsNullOrEmpty(pin))
				{
					byte[] pinBytes = System.Text.Encoding.UTF8.GetBytes(pin);
					uint rv = Call<Login>(18)(session, CKU_USER, pinBytes, (uint)pinBytes.Length);
					if (rv != CKR_USER_ALREADY_LOGGED_IN)
					{
						Check(rv, "C_Login");
					}
				}
				certificates.Clear();
				foreach (KeyValuePair<string, byte[]> certificate in ReadCertificates(session))
				{
					certificates.Add(new CertificateHandle(certificate.Value));
				}
			}
		}

		public ObjectList3 GetCertificates() { return certificates; }

		/// <summary>Ends the session and the library's use (the library path is kept for the next use).</summary>
		public void Close()
		{
			lock (syncRoot)
			{
				if (sessionOpen)
				{
					Call<SessionCall>(13)(session);
					sessionOpen = false;
				}
				if (functions != IntPtr.Zero)
				{
					Call<Initialize>(1)(IntPtr.Zero);
					functions = IntPtr.Zero;
				}
				if (library != IntPtr.Zero)
				{
					NativeLibrary.Free(library);
					library = IntPtr.Zero;
				}
			}
		}

		private void Load()
		{
			if (functions != IntPtr.Zero)
			{
				return;
			}
			if (StringUtil.IsNullOrEmpty(libraryPath))
			{
				throw new EdiException(702, "PKCS11: the library path (PKCS11DllPath) is not set.");
			}
			library = NativeLibrary.Load(libraryPath);
			IntPtr list;
			Check(Marshal.GetDelegateForFunctionPointer<GetFunctionList>(NativeLibrary.GetExport(library, "C_GetFunctionList"))(out list), "C_GetFunctionList");
			functions = list;
			uint rv = Call<Initialize>(0)(IntPtr.Zero);
			if (rv != CKR_CRYPTOKI_ALREADY_INITIALIZED)
			{
				Check(rv, "C_Initialize");
			}
		}

		// The function at an index of CK_FUNCTION_LIST, after its 2-byte version (Windows packs the structure to 1 byte).
		private T Call<T>(int index) where T : Delegate
		{
			return Marshal.GetDelegateForFunctionPointer<T>(Marshal.ReadIntPtr(functions, 2 + index * IntPtr.Size));
		}

		private List<uint> TokenSlots()
		{
			uint count = 0;
			Check(Call<GetSlotList>(4)(1, null, ref count), "C_GetSlotList");
			uint[] list = new uint[count];
			Check(Call<GetSlotList>(4)(1, list, ref count), "C_GetSlotList");
			return new List<uint>(list).GetRange(0, (int)count);
		}

		// The label and DER of each certificate object the session sees.
		private List<KeyValuePair<string, byte[]>> ReadCertificates(uint opened)
		{
			List<KeyValuePair<string, byte[]>> result = new List<KeyValuePair<string, byte[]>>();
			IntPtr classValue = Marshal.AllocHGlobal(4);
			IntPtr template = Attributes(new uint[] { CKA_CLASS }, new IntPtr[] { classValue }, new uint[] { 4 });
			try
			{
				Marshal.WriteInt32(classValue, (int)CKO_CERTIFICATE);
				Check(Call<FindObjectsInit>(26)(opened, template, 1), "C_FindObjectsInit");
				List<uint> handles = new List<uint>();
				try
				{
					uint[] found = new uint[16];
					uint count;
					while (Call<FindObjects>(27)(opened, found, (uint)found.Length, out count) == CKR_OK && count > 0)
					{
						handles.AddRange(new List<uint>(found).GetRange(0, (int)count));
					}
				}
				finally
				{
					Call<SessionCall>(28)(opened);
				}
				foreach (uint handle in handles)
				{
					byte[] value = ReadAttribute(opened, handle, CKA_VALUE);
					if (value != null)
					{
						byte[] label = ReadAttribute(opened, handle, CKA_LABEL);
						result.Add(new KeyValuePair<string, byte[]>(label == null ? "" : System.Text.Encoding.UTF8.GetString(label), value));
					}
				}
			}
			finally
			{
				Marshal.FreeHGlobal(template);
				Marshal.FreeHGlobal(classValue);
			}
			return result;
		}

		// An attribute's bytes: its length asked first, then its value; null when the object has none.
		private byte[] ReadAttribute(uint opened, uint handle, uint type)
		{
			IntPtr template = Attributes(new uint[] { type }, new IntPtr[] { IntPtr.Zero }, new uint[] { 0 });
			IntPtr buffer = IntPtr.Zero;
			try
			{
				if (Call<GetAttributeValue>(24)(opened, handle, template, 1) != CKR_OK)
				{
					return null;
				}
				int length = Marshal.ReadInt32(template, 4 + IntPtr.Size);
				if (length <= 0)
				{
					return null;
				}
				buffer = Marshal.AllocHGlobal(length);
				Marshal.FreeHGlobal(template);
				template = Attributes(new uint[] { type }, new IntPtr[] { buffer }, new uint[] { (uint)length });
				if (Call<GetAttributeValue>(24)(opened, handle, template, 1) != CKR_OK)
				{
					return null;
				}
				byte[] value = new byte[length];
				Marshal.Copy(buffer, value, 0, length);
				return value;
			}
			finally
			{
				Marshal.FreeHGlobal(template);
				if (buffer != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(buffer);
				}
			}
		}

		// CK_ATTRIBUTEs packed to 1 byte: the type, the value's pointer, its length.
		private static IntPtr Attributes(uint[] types, IntPtr[] values, uint[] lengths)
		{
			int size = 8 + IntPtr.Size;
			IntPtr template = Marshal.AllocHGlobal(size * types.Length);
			for (int i = 0; i < types.Length; i++)
			{
				Marshal.WriteInt32(template, i * size, (int)types[i]);
				Marshal.WriteIntPtr(template, i * size + 4, values[i]);
				Marshal.WriteInt32(template, i * size + 4 + IntPtr.Size, (int)lengths[i]);
			}
			return template;
		}

		private static void Check(uint rv, string function)
		{
			if (rv != CKR_OK)
			{
				throw new EdiException(702, "PKCS11: " + function + " failed with error 0x" + rv.ToString("X") + ".");
			}
		}
	}
}
