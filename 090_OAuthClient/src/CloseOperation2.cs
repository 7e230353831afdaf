/*
 * Closes the HandleRegistry handle named by the "handle" input, throwing a MIRORELException
 * instead when StringUtil2.Tk accepts that input.
 */
using System;
using MelmeTro;

namespace OAuthClient {
  internal class CloseOperation2 : MelmeTro.MIRORELOperation {
		public String Info()
		{
      return "";
		}
		public void Exec(MelmeTro.MIRORELContext a)
		{
            string b = a.GetInput("handle");
            if (StringUtil2.Tk(b))
            {
                throw new MelmeTro.MIRORELException("Close", "Handle required by Close operation");
            }
            HandleRegistry.CloseHandle(b);
      
    }
	}
}
