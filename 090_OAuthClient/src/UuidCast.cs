/*
 * Upper-cases the result of Dy on the value, after sj is given a culture built from se.apa.
 */
using MelmeTro;
using System;
using System.Globalization;

namespace OAuthClient
{
	/// <summary>
	/// Casts UUID values to upper-case string literals.
	/// </summary>
	internal sealed class UuidCast : ValueCast
	{
        public object mv(object obj, CastContext se)
		{			
			if (obj == null){
				return System.DBNull.Value;
			}

            try
            {
                // The lock keeps one call's sj and Dy steps together on the shared object.
                lock (SessionSettings.ity)
                {
                    SessionSettings.ity.sj(new CultureInfo(se.apa));
                    return SessionSettings.ity.Dy(obj).ToUpper();
                }
			} catch (Exception e)
            {
                throw new MIRORELException("UUID2VarcharCast", e.Message);
            }
        }
	}
}
