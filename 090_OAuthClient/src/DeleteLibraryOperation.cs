/*
 * Selects a library, then calls CreateFolder with the name input and vector output turned on. The
 * output item is then reset and Success pushed, including after a handled exception.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
	internal class DeleteLibraryOperation : MIRORELOperation
	{
		public void Exec(MelmeTro.MIRORELContext mirorelContext)
		{
			SharePointClient list = new SharePointClient(this);
			RequestDispatcher.j(mirorelContext, list);

			//Retrieve the query arguments
			RequestDispatcher.Y("library", mirorelContext);
			RequestDispatcher.Y("name", mirorelContext);

			if (StringUtil2.V())
			{
				StringUtil2.Eh(mirorelContext, null);
				list.GetPropertyValue("UsePlatformHTTPClient=true");
			}

			try
			{
				list.ChangeLibrary(mirorelContext.GetInput("library"));
				string filename = mirorelContext.GetInput("name");
				list.SetVectorOutput(true);
				list.CreateFolder(filename);
			}
			catch (Exception e)
			{
				RequestDispatcher.a(mirorelContext, list, e);
				RequestDispatcher.o(mirorelContext, e);
			}
			// The key index is replaced and all attributes are cleared, so Success is the
			// attribute set last before the push.
			mirorelContext.GetOutputItem().SetKeyIndex(new HeaderCollection());
			mirorelContext.GetOutputItem().ClearAttrs("*");
			mirorelContext.SetOutput("Success", "true");
			mirorelContext.PushItem();

		}
		public string Info()
		{
			return "";
		}
	}
}
