/*
 * Holds password-based key derivation inputs: password, salt and derived-key bytes, plus cost
 * factor, iteration count, key length, parallelism and an allow-empty-password option. The
 * constructor sets the numeric defaults before ResetState. ResetState clears only the byte buffers
 * and the derivation switch, so numeric settings and allowEmptyPassword persist. Only
 * AllowEmptyPassword is handled by name here, and all other options go to the base handler.
 */
namespace DataAccess
{
	internal sealed partial class PasswordSettings : EmptyBytes
	{
		private int costFactor;
		private int iterationCount;
		private int keyLength;
		private int parallelism;
		private bool useKeyDerivation;
		protected internal PasswordListener listener;
		private bool allowEmptyPassword;
		private ByteBuffer2 password = new ByteBuffer2();
		private ByteBuffer2 salt = new ByteBuffer2();
		private ByteBuffer2 derivedKey = new ByteBuffer2();

		public PasswordSettings(object listenerObject, object owner) : base(owner)
		{
			if (listenerObject is PasswordListener) {
				listener = (PasswordListener)listenerObject;
			}
			// The defaults are cost factor 0, 10000 iterations, key length 1024 and parallelism 1.
			costFactor = 0;
			iterationCount = 10000;
			keyLength = 1024;
			parallelism = 1;
			allowEmptyPassword = false;
			ResetState();
		}

		public void SetCostFactor(int value)
		{
			costFactor = value;
		}

		public void SetParallelism(int value)
		{
			parallelism = value;
		}

		public void SetIterationCount(int value)
		{
			iterationCount = value;
		}

		public void SetKeyLength(int value)
		{
			keyLength = value;
		}

		public void SetPassword(byte[] value)
		{
			password.b(value);
		}

		public void SetSalt(byte[] value)
		{
			salt.b(value);
		}

		public void SetUseKeyDerivation(bool value)
		{
			useKeyDerivation = value;
		}

		public bool GetAllowEmptyPassword()
		{
			return allowEmptyPassword;
		}

		public void SetAllowEmptyPassword(bool value)
		{
			allowEmptyPassword = value;
		}

		protected internal string GetSetOption(SettingRequest request)
		{
			if (request.a("AllowEmptyPassword")) {
				if (request.S()) {
					return GetAllowEmptyPassword().ToString();
				}
				SetAllowEmptyPassword(request.b());
				// A write returns "", matching the other option handlers.
				return "";
			}
			return base.Qj(request);
		}

		protected internal void ResetState()
		{
			password.l();
			salt.l();
			derivedKey.l();
			useKeyDerivation = false;
		}
	}
}
