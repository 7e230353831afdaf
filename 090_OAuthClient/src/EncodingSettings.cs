/*
 * Holds preset separator and prefix strings in two private fields.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
	internal class EncodingSettings
	{
        private string separator = "=";
        private String prefix = "";
        internal EncodingSettings()
		{
		}
	} //class EncodingSettings
}
