/*
 * Base for response handlers that turn decoded response characters into output. Create builds a
 * handler from a DialectType, and its constructor runs Initialize and then, by default, WriteRow.
 * RequestBase then feeds text through WriteChars and calls Finish. Path and name mappings come
 * from a WebRequestBuilder stored in the context as "OpSettings" or, without one, from context
 * inputs. GetDialect maps a handler back to its DialectType.
 */
using MelmeTro;

namespace OAuthClient
{
	abstract partial class CsvOperationBase2
	{

		public MelmeTro.MIRORELContext context;
		public ErrorResponseParser errorState;

		/// <summary>
		/// HttpTransport.Finish stores its row count here, and RequestBase.ThrowOnError inspects
		/// the buffered response when it is 0 or 1 and errorState is null.
		/// </summary>
		protected internal int resultCode;

		public HeaderCollection aggregates = new HeaderCollection();
		public HeaderCollection elements = new HeaderCollection();
		public HeaderCollection delimitedFields = new HeaderCollection();
		public ItemList<string> repeatElementPaths = new ItemList<string>();
		public ItemList<string> subRepeatPaths = new ItemList<string>();

		public CsvOperationBase2()
		{
		}

		public CsvOperationBase2(MelmeTro.MIRORELContext a) : this(a, true)
		{
		}

		/// <summary>
		/// Initialize and WriteRow are virtual calls made before the subclass constructor body
		/// runs, so overrides see field initializers but not constructor assignments. Passing false
		/// skips WriteRow.
		/// </summary>
		public CsvOperationBase2(MelmeTro.MIRORELContext a, bool b)
		{
			context = a;
			Initialize(a);
			if (b)
			{
				WriteRow();
			}
		}

		public abstract void WriteString(string a);

		public abstract void Initialize(MelmeTro.MIRORELContext a);

		/// <summary>
		/// Creates a fresh error collector for the context; subclass overrides attach it to their
		/// parser, so that parser must already exist.
		/// </summary>
		public virtual void Reset()
		{
			errorState = new ErrorResponseParser(context);
		}

		/// <summary>
		/// Tests run top to bottom and the first match wins, so a subclass must come before its
		/// base: JsonFlatHandler, derived from JsonStreamHandler, is tested first. JsonTableHandler
		/// has no test of its own and yields JsonStream.
		/// </summary>
		public DialectType GetDialect()
		{
			if (this is HttpTransport)
			{
				return DialectType.Json;
			}
			if (this is JsonDocumentHandler)
			{
				return DialectType.JsonDocument;
			}
			if (this is JsonFlatHandler)
			{
				return DialectType.JsonFlat;
			}
			if (this is JsonStreamHandler)
			{
				return DialectType.JsonStream;
			}
			if (this is StreamingWriterOperation)
			{
				return DialectType.XmlStream;
			}
			if (this is StreamingRowOperation)
			{
				return DialectType.XmlRows;
			}
			if (this is BufferedOperationAlt)
			{
				return DialectType.XmlBufferedAlt;
			}
			if (this is BufferedOperationBeta)
			{
				return DialectType.XmlBufferedBeta;
			}
			if (this is BufferedOperation)
			{
				return DialectType.XmlBuffered;
			}
			if (this is FileOutputHandler)
			{
				return DialectType.File;
			}
			if (this is CsvParseOperation)
			{
				return DialectType.Csv;
			}
			return DialectType.Raw;
		}

		/// <summary>
		/// Settings stored under "OpSettings" take priority. GetAuthScheme returns the builder's
		/// sub-repeat element list, which fills subRepeatPaths.
		/// </summary>
		public void LoadSettings(MelmeTro.MIRORELContext a)
		{
			WebRequestBuilder builder = (WebRequestBuilder)a.GetObject("OpSettings");
			if (builder == null)
			{
				LoadInputs(a);
				return;
			}
			
			aggregates.u(builder.GetAggregateNames());
			elements.u(builder.GetElementNames());
			repeatElementPaths.B(builder.GetRepeatElementXPaths());
			subRepeatPaths.B(builder.GetAuthScheme());
			delimitedFields.u(builder.GetDelimitedNames());
		}

		/// <summary>
		/// Dialects with no branch here, such as XmlBuffered, JsonOther and Raw, fall through to
		/// StreamTransportBase. File reads the filepath input and passes the append input to
		/// StringUtil2.kd with true.
		/// </summary>
		public static CsvOperationBase2 Create(DialectType a, MelmeTro.MIRORELContext b)
		{
			if (a == DialectType.Json)
			{
				return new HttpTransport(b);
			}
			if (a == DialectType.JsonStream)
			{
				return new JsonStreamHandler(b);
			}
			if (a == DialectType.JsonDocument)
			{
				return new JsonDocumentHandler(b);
			}
			if (a == DialectType.JsonFlat)
			{
				return new JsonFlatHandler(b);
			}
			if (a == DialectType.JsonTable)
			{
				return new JsonTableHandler(b);
			}
			if (a == DialectType.XmlStream)
			{
				return new StreamingWriterOperation(b);
			}
			if (a == DialectType.XmlRows)
			{
				return new StreamingRowOperation(b);
			}
			if (a == DialectType.File)
			{
				return new FileOutputHandler(b, b.GetInput("filepath"), StringUtil2.kd(b.GetInput("append"), true));
			}
			if (a == DialectType.Csv)
			{
				return new CsvParseOperation(b, null);
			}
			return new StreamTransportBase(b);
		}

		/// <summary>
		/// Each loop is bounded by the count of one input and reads its partner at the same index.
		/// With two aggregatename values and three aggregatepath values, only the first two pairs
		/// are used.
		/// </summary>
		public void LoadInputs(MelmeTro.MIRORELContext a)
		{
			for (int i = 0; i < a.GetInputCount("aggregatename"); i++)
            {
				aggregates.t(a.GetInput("aggregatepath", i), a.GetInput("aggregatename", i));
			}
			for (int i = 0; i < a.GetInputCount("elementname"); i++)
            {
				elements.t(a.GetInput("elementpath", i), a.GetInput("elementname", i));
			}
			for (int i = 0; i < a.GetInputCount("repeatelementxpath"); i++)
			{
				repeatElementPaths.Add(a.GetInput("repeatelementxpath", i));
			}
			for (int i = 0; i < a.GetInputCount("subrepeatelement"); i++)
			{
				subRepeatPaths.Add(a.GetInput("subrepeatelement", i));
			}
			for (int i = 0; i < a.GetInputCount("delimitedname"); i++)
			{
				delimitedFields.t(a.GetInput("delimitedpath", i), a.GetInput("delimitedname", i));
			}
		}

		/// <summary>
		/// Null in the base; the JSON stream and document handlers return their builder's page
		/// value.
		/// </summary>
		public virtual string GetResultName()
		{
			return null;
		}

		public abstract void WriteValue(object a);

		public abstract void WriteRow();

		public abstract void WriteChars(char[] a, int b, int c);

		public abstract void Finish();

	}

}
