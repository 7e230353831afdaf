/*
 * Creates groups through SharePointService. Exec builds one row per name entry and sets the
 * operation as parent request. It then calls E, after which results come back through SinkContext.
 * SinkContext reads row 0 from the service field that Exec stored.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
	internal class CreateGroupOperation : MIRORELOperation, IContextReceiver
	{
		SharePointService service;
		public void Exec(MelmeTro.MIRORELContext mirorelContext)
		{
			service = new SharePointService();
			RequestDispatcher.j(mirorelContext, service);

			if (StringUtil2.V())
			{
				StringUtil2.Eh(mirorelContext, null);
				service.GetPropertyValue("UsePlatformHTTPClient=true");
			}

			//Retrieve the query arguments
			RequestDispatcher.N("name", mirorelContext);
			try
			{
				// Y() starts each row. Description, owner login, default login and owner type are
				// set only when those inputs have an entry at i.
				for (int i = 0; i < mirorelContext.GetInputCount("name"); i++)
				{
					service.Y();
					if (mirorelContext.GetInputCount("name") > i)
					{
						service.F(i, mirorelContext.GetInput("name", i));
					}
					if (mirorelContext.GetInputCount("description") > i)
					{
						service.Y(i, mirorelContext.GetInput("description", i));
					}
					if (mirorelContext.GetInputCount("ownerlogin") > i)
					{
						service.S(i, mirorelContext.GetInput("ownerlogin", i));
					}
					if (mirorelContext.GetInputCount("defaultlogin") > i)
					{
						service.g(i, mirorelContext.GetInput("defaultlogin", i));
					}
					if (mirorelContext.GetInputCount("ownertype") > i)
					{
						// Owner type is compared without regard to case: "user" or "USER" gives 0,
						// and any other value, such as "Group", gives 1.
						if (mirorelContext.GetInput("ownertype", i).ToLower().Equals("user"))
						{
							service.j(i, 0);
						}
						else
						{
							service.j(i, 1);
						}
					}
				}
				// The parent request is set only after all rows are built and just before E runs.
				service.SetParentRequest(this);
				service.E();
			}
			catch (SoapException e)
			{
				RequestDispatcher.a(mirorelContext, service, e);
				RequestDispatcher.o(mirorelContext, e);
			}
			catch (MIRORELException e)
			{
				RequestDispatcher.a(mirorelContext, service, e);
				throw;
			}
			RequestDispatcher.k(mirorelContext, service);
		}
		public string Info()
		{
			return "";
		}

		public void SinkContext(MelmeTro.MIRORELContext mirorelContext)
		{
			mirorelContext.SetOutput("@affectedrows", "1");
			mirorelContext.SetOutput("defaultlogin", service.D(0));
			mirorelContext.SetOutput("description", service.u(0));
			mirorelContext.SetOutput("name", service.W(0) ?? "");
			mirorelContext.SetOutput("ownerlogin", service.j(0));
			// Maps back to a name: 0 gives "User" and any other value gives "Group".
			if (service.o(0) == 0)
			{
				mirorelContext.SetOutput("ownertype", "User");
			}
			else
			{
				mirorelContext.SetOutput("ownertype", "Group");
			}
			mirorelContext.PushItem();
		}
	}
}
