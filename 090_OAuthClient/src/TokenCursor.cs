/*
 * Walks the token array from an ISchemaResolver as consecutive records of 19 tokens; MoveNext must
 * return true before GetToken is used. For example, 38 tokens give two records, at offsets 0 and
 * 19.
 */
using System;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Security.Cryptography;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	internal class TokenCursor
	{
		private string[] tokens;
		private int offset;
		public TokenCursor(ISchemaResolver b)
		{
			tokens = b.GetTokens();
			// Starts one record before the array, so the first MoveNext lands on offset 0.
			offset = -19;
		}
		public bool MoveNext()
		{
			if (tokens == null)
			{
				return false;
			}
			int b;
			int c = 19;
			b = offset + c;
			if (b >= tokens.Length)
			{
				return false;
			}
			offset = b;
			return true;
		}
		public bool ParseFlag()
		{
			try
			{
				// Field 8 is read as a boolean that defaults to true; any parse error also yields
				// true.
				return StringUtil2.ParseBool(GetToken(8), true);
			}
			catch (Exception)
			{
				return true;
			}
		}
		public string GetToken(int b)
		{
			// Field indexes outside 0 to 18 return null.
			if (-1 < b && b < 19)
			{
				return tokens[offset + b];
			}
			return null;
		}
	}
}
