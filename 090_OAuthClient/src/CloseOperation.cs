/*
 * Closes the handle named by the "handle" input through Dev.CloseHandle, throwing a Close error
 * first when StringUtil2.Tk rejects that input.
 */
using MelmeTro;
using EvdeFen;

namespace OAuthClient
{
internal class CloseOperation : MIRORELOperation {

	public string Info() {
		return "";
	}

	public void Exec(MIRORELContext context) {
		string handle = context.GetInput("handle");
		if (StringUtil2.Tk(handle)) {
			throw new MIRORELException("Close", "Handle required by Close operation");
		}
		Dev.CloseHandle(handle);
	}
}
}
