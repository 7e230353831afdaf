/*
 * Lets code that writes expedition responses send them over a programmation callback stream. Each
 * message is wrapped in the programmation envelope, and write options are read from and set on the
 * underlying stream.
 */
using System.Threading.Tasks;
using Grpc.Core;
using TelbeZa.RPC;

internal sealed class ExpeditionStreamWriter : IServerStreamWriter<CallBackResponseExpedition>, IAsyncStreamWriter<CallBackResponseExpedition>
{
	#region fields
	private readonly IServerStreamWriter<CallBackResponseProgrammation> _Canal;
	#endregion

	#region constructors
	internal ExpeditionStreamWriter(IServerStreamWriter<CallBackResponseProgrammation> canal)
	{
		_Canal = canal;
	}
	#endregion

	#region methods

	public Task WriteAsync(CallBackResponseExpedition message)
	{
		// The expedition message goes into the CallBackResponseMyExpedition field of a new
		// envelope.
		return _Canal.WriteAsync(new CallBackResponseProgrammation { CallBackResponseMyExpedition = message });
	}

	public WriteOptions WriteOptions { get { return _Canal.WriteOptions; } set { _Canal.WriteOptions = value; } }
	#endregion
}
