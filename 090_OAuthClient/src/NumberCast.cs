using MelmeTro;
using System;
using System.Globalization;

namespace OAuthClient
{
	/// <summary>
	/// CastNumber casts number values to string literals.
	/// </summary>
	internal sealed class NumberCast : ValueCast
	{
		/// <summary>
		/// TheCast object.
		/// </summary>
		/// <param name="obj">The value to cast.</param>
		/// <param name="se">The settings data relevant to the caster.</param>
		/// <returns>The cast value</returns>
        public object mv(object obj, CastContext se)
		{			
			if (obj == null){
				return System.DBNull.Value;
			}

			try
            {
				lock (SessionSettings.ity)
				{
					SessionSettings.ity.sj(new CultureInfo(se.apa));
					return SessionSettings.ity.Dy(obj);
				}
			} catch (Exception e)
            {
                throw new MIRORELException("NumberValueCast", e.Message);
            }
		}
    }
}
