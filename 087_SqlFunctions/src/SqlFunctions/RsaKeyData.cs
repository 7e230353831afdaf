/*
 * Holds the parts of an RSA key, each in its own ByteBuffer, and copies them into an RSAParameters
 * struct for the platform RSA classes. The constructor allocates every buffer before ResetBuffers
 * runs on them, so no buffer field is left null. FillParameters copies only the parts whose buffer
 * passes its a() check and then always hands the struct to AlgorithmFactory.RW. ResetBuffers and
 * HasNoData let a caller clear the key and test whether any part is loaded.
 */
using System.Security.Cryptography;

namespace SqlFunctions
{
	internal sealed class RsaKeyData : KeyDataBase
	{
		private ByteBuffer exponent;
		private ByteBuffer modulus;
		private ByteBuffer primeP;
		private ByteBuffer primeQ;
		private ByteBuffer dp;
		private ByteBuffer dq;
		private ByteBuffer inverseQ;
		private ByteBuffer privateExponent;
		private ByteBuffer auxiliary;
		private ByteBuffer auxiliaryExtra;
		/// <summary>
		/// Starts at 0 and changes only through SetFormat; nothing else in this class reads it.
		/// </summary>
		private int format;

		public RsaKeyData()
		{
			this.exponent = new ByteBuffer();
			this.modulus = new ByteBuffer();
			this.primeP = new ByteBuffer();
			this.primeQ = new ByteBuffer();
			this.dp = new ByteBuffer();
			this.dq = new ByteBuffer();
			this.inverseQ = new ByteBuffer();
			this.privateExponent = new ByteBuffer();
			this.auxiliary = new ByteBuffer();
			this.auxiliaryExtra = new ByteBuffer();
			this.ResetBuffers();
			this.format = 0;
		}

		public byte[] ExponentBytes()
		{
			return this.GetBytes(this.exponent);
		}

		public byte[] ModulusBytes()
		{
			return this.GetBytes(this.modulus);
		}

		public byte[] PrimeQBytes()
		{
			return this.GetBytes(this.primeQ);
		}

		public byte[] PrimePBytes()
		{
			return this.GetBytes(this.primeP);
		}

		public byte[] DpBytes()
		{
			return this.GetBytes(this.dp);
		}

		public byte[] DqBytes()
		{
			return this.GetBytes(this.dq);
		}

		public byte[] InverseQBytes()
		{
			return this.GetBytes(this.inverseQ);
		}

		public byte[] DBytes()
		{
			return this.GetBytes(this.privateExponent);
		}

		public int GetFormat()
		{
			return this.format;
		}

		public void SetFormat(int format)
		{
			this.format = format;
		}

		public void PopulateParameters(ref RSAParameters parameters)
		{
			this.FillParameters(ref parameters, true);
		}

		/// <summary>
		/// Parts whose buffer fails the a() check are skipped, not cleared, so the struct keeps any
		/// value it already held for them; with includePrivate false only Exponent and Modulus are
		/// considered.
		/// </summary>
		public void FillParameters(ref RSAParameters parameters, bool includePrivate)
		{
			if (this.exponent.a() > 0)
			{
				parameters.Exponent = this.ExponentBytes();
			}
			if (this.modulus.a() > 0)
			{
				parameters.Modulus = this.ModulusBytes();
			}
			if (includePrivate)
			{
				if (this.privateExponent.a() > 0)
				{
					parameters.D = this.DBytes();
				}
				if (this.primeP.a() > 0)
				{
					parameters.P = this.PrimePBytes();
				}
				if (this.primeQ.a() > 0)
				{
					parameters.Q = this.PrimeQBytes();
				}
				if (this.dp.a() > 0)
				{
					parameters.DP = this.DpBytes();
				}
				if (this.dq.a() > 0)
				{
					parameters.DQ = this.DqBytes();
				}
				if (this.inverseQ.a() > 0)
				{
					parameters.InverseQ = this.InverseQBytes();
				}
			}
			AlgorithmFactory.RW(ref parameters);
		}

		public void ResetBuffers()
		{
			this.exponent.v();
			this.modulus.v();
			this.primeP.v();
			this.primeQ.v();
			this.dp.v();
			this.dq.v();
			this.inverseQ.v();
			this.privateExponent.v();
			this.auxiliary.v();
			this.auxiliaryExtra.v();
		}

		/// <summary>
		/// Checks the eight key parts only; auxiliary and auxiliaryExtra are ignored here even
		/// though ResetBuffers clears them.
		/// </summary>
		public bool HasNoData()
		{
			return this.modulus.a() <= 0 && this.exponent.a() <= 0 && this.primeP.a() <= 0 && this.primeQ.a() <= 0 && this.dp.a() <= 0 && this.dq.a() <= 0 && this.inverseQ.a() <= 0 && this.privateExponent.a() <= 0;
		}

		private byte[] GetBytes(ByteBuffer buffer)
		{
			return buffer.e();
		}

		/// <summary>
		/// MemberwiseClone is shallow: the copy shares the same ByteBuffer objects, so resetting or
		/// filling one instance's buffers also changes the other's.
		/// </summary>
		public override object Clone()
		{
			return this.MemberwiseClone();
		}
	}
}
