/*
 * Maps numeric error codes to fixed English messages and wraps those messages in plain
 * System.Exception objects.
 */
using System;

namespace OAuthClient
{
	internal sealed class ErrorMessages3
	{
		internal static Exception CreateException(int code)
		{
			return new Exception(GetErrorMessage(code));
		}

		/// <summary>
		/// The message and detail are joined by a colon with no space: code 200 with detail "x"
		/// gives "The connection is already open.:x".
		/// </summary>
		internal static Exception CreateDetailedException(int code, string detail)
		{
			return new Exception(GetErrorMessage(code) + ":" + detail);
		}

		/// <summary>
		/// Any code not listed yields the empty string. CreateException then builds an exception
		/// with an empty message, and CreateDetailedException builds one whose message starts with
		/// ":".
		/// </summary>
		internal static string GetErrorMessage(int code)
		{
			switch (code)
			{
				case 101:
					return "The command could not be executed within the specified timeout.";
				case 240:
					return "You must specify a connection object before executing the command.";
				case 201:
					return "Cannot execute a command on a closed connection.";
				case 200:
					return "The connection is already open.";
				case 301:
					return "Cannot access values on result set without calling Read() at least once.";
				case 300:
					return "Cannot read a closed data reader.";
				case 302:
					return "Cannot read past the last record in the result set.";
				case 450:
					return "The specified command cannot be executed when offline.";
				case 401:
					return "Unable to resolve the function name.";
				case 402:
					return "Cannot execute the command. SQL join is not supported.";
				case 403:
					return "SQL Server requires OrderBy clause to be set when Limit is used.";
				case 404:
					return "The cache database selected does not support for renaming a table.";
				case 405:
					return "The primary key must be specified to make changes.";
				case 406:
					return "The auto-increment field must be a primary key.";
				case 407:
					return "The table can only have one auto-increment field.";
				case 408:
					return "The auto-increment field must be an integer.";
				case 409:
					return "The table can only have one primary key when there is a auto-increment field.";
				default:
					return "";
			}
		}

		/// <summary>
		/// Returns its argument unchanged, without wrapping it.
		/// </summary>
		internal static Exception AsException(Exception exception)
		{
			return exception;
		}
	}
}
