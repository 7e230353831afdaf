// Members that no file in the build calls, only files out of the build do, each group under the name of the file it stands by.
using EvdeFen.Sql;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Text.Json;
using System.Text;
using System.Xml;
using System;

namespace SqlFunctions
{
	internal partial interface IArchiveStream
	{
	}

	internal partial interface ICallbackHandler
	{
	}

	internal partial interface IClientHelloCallback
	{
	}

	internal partial interface ICompressionSettings
	{
	}

	internal partial interface IConnectionInfo
	{
	}

	internal partial interface IDataSink
	{
	}

	internal partial interface IErrorCallback
	{
	}

	internal partial interface ILogSink
	{
	}

	internal partial interface IPacket
	{
	}

	internal partial interface IPipeline
	{
	}

	internal partial interface IProgressListener
	{
	}

	internal partial interface ISessionStore
	{
	}

	internal partial interface ISocketConnection
	{
	}

	internal partial interface ITransferEvents
	{
	}

	internal partial interface IVerificationListener
	{
	}

	/// <summary>The log of a signature verification (SignedMessageVerifier): its level W (a message of a level up to it
	/// is written; 2 lists the certificates and signers, 3 traces), whether it is on (O), and a line at a level under a
	/// category (a).</summary>
	internal partial interface IVerificationLogger
	{
		int W();

		bool O();

		void a(int level, string message, string category);
	}

	internal partial interface IZipEntryWriter
	{
	}

	internal partial interface ResultVisitor<TResult, TContext>
	{
		TResult GetContext();
	}

	// Beside ProviderConnection2.names.cs:
	internal partial class ProviderConnection2
	{
		public int yE(EvdeFen.Sql.DbOptions option, int defaultValue) { return this.GetIntOptionFor(option, defaultValue); }
	}

	// Beside ShortNames.RowsAndKeywords.cs:
	internal partial interface IErrorSink
	{
		void ReportError(string message);

		void LogMessage(string level, string message);
	}

	// Beside Shells.cs:
	internal class StringList
	{
	}

	// Beside XmlNavigator.cs:
	internal partial class XmlNavigator
	{
		public XmlNavigator(object owner, object context) : this(owner)
		{
		}

		public void Reset()
		{
			this.settings.Clear();
			this.input = null;
			this.document = null;
			this.current = null;
			this.currentPath = "/";
		}

		public string GetXPath() { return this.Y(); }

		public void SetXPath(string path) { this.tv(path); }

		public bool TrySetXPath(string path)
		{
			if (!this.Matches(path))
			{
				return false;
			}
			this.tv(path);
			return true;
		}

		public string GetElement() { return this.current is XmlElement ? this.current.Name : ""; }

		public string GetText() { return this.c(); }

		public int GetChildCount() { return this.P(); }
	}
}
