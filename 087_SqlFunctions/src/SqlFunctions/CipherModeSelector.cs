/*
 * A SymmetricCipher, created with algorithm id 0, whose mode is its algorithm id. Changing the
 * mode rebuilds the algorithm and applies a fixed key size for some ids; the class also exposes a
 * TeaAlgorithm property.
 */
using SqlFunctions;

namespace SqlFunctions
{
	internal sealed class CipherModeSelector : SymmetricCipher
	{
		public CipherModeSelector(object listener, object context) : base(listener, context, 0)
		{
		}

		public void SetMode(int mode)
		{
			if (GetAlgorithmId() != mode)
			{
				SetAlgorithmId(mode);
				CreateAlgorithm();
				ApplyModeFlags();
			}
		}

		public int GetMode()
		{
			return GetAlgorithmId();
		}

		protected internal override string HandleProperty(ConfigItem item)
		{
			if (item.Is("TeaAlgorithm"))
			{
				if (item.IsGet())
				{
					return string.Concat((object)GetTeaAlgorithm());
				}
				SetTeaAlgorithm(item.GetInt());
			}
			else
			{
				return base.HandleProperty(item);
			}
			return "";
		}

		/// <summary>
		/// Only ids 1, 5, 6 and 8 set a key size here (448, 128, 2048 and 192). Any other id keeps
		/// whatever CreateAlgorithm chose.
		/// </summary>
		public void ApplyModeFlags()
		{
			switch (GetMode())
			{
			case 1:
				SetAlgorithmKeySize(448);
				return;
			case 5:
				SetAlgorithmKeySize(128);
				return;
			case 6:
				SetAlgorithmKeySize(2048);
				return;
			case 8:
				SetAlgorithmKeySize(192);
				return;
			}
		}
	}
}
