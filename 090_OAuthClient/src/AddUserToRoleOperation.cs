/*
 * Adds users to a role, following the same pattern as AddUserToGroupOperation. Each loginname
 * entry starts a row filled from the inputs at that index. ho then runs once with the role name.
 * Only row 0's values go to the output, and the IUserCallback methods are empty.
 */
using MelmeTro;

namespace OAuthClient
{
	internal class AddUserToRoleOperation : MIRORELOperation, IUserCallback
	{
		SharePointService service;
		MIRORELContext context;
		public void Exec(MelmeTro.MIRORELContext mirorelContext)
		{
			context = mirorelContext;
			service = new SharePointService(this);
			RequestDispatcher.j(mirorelContext, service);

			if (StringUtil2.V())
			{
				StringUtil2.Eh(mirorelContext, null);
				service.GetPropertyValue("UsePlatformHTTPClient=true");
			}

			//Retrieve the query arguments
			RequestDispatcher.N("loginname", mirorelContext);
			RequestDispatcher.Y("role", mirorelContext);

			try
			{

				int numRows = mirorelContext.GetInputCount("loginname");
				// One row per loginname entry. With two login names but one email, the second row
				// gets no email.
				for (int i = 0; i < numRows; i++)
				{
					service.u();
					if (mirorelContext.GetInputCount("loginname") > i)
					{

						service.r(i, mirorelContext.GetInput("loginname", i));
					}
					if (mirorelContext.GetInputCount("name") > i)
					{

						service.a(i, mirorelContext.GetInput("name", i));
					}
					if (mirorelContext.GetInputCount("email") > i)
					{

						service.V(i, mirorelContext.GetInput("email", i));
					}
					if (mirorelContext.GetInputCount("notes") > i)
					{

						service.u(i, mirorelContext.GetInput("notes", i));
					}
				}
				// ho runs once after all rows are built, so every collected user goes in a single
				// call.
				service.ho(mirorelContext.GetInput("role"));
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
			// Output reports "1" affected row and echoes row 0 only, plus the role name.
			mirorelContext.SetOutput("@affectedrows", "1");
			mirorelContext.SetOutput("Success", "true");

			mirorelContext.SetOutput("Name", service.Z(0));
			mirorelContext.SetOutput("LoginName", service.hD(0));
			mirorelContext.SetOutput("Email", service.hu(0));
			mirorelContext.SetOutput("Notes", service.hW(0));
			mirorelContext.SetOutput("Role", mirorelContext.GetInput("role"));
			mirorelContext.PushItem();
			// The item is pushed before k runs.
			RequestDispatcher.k(mirorelContext, service);
		}
		public string Info()
		{
			return "";
		}
		/// <summary>
		/// These callbacks are no-ops.
		/// </summary>
		public void OnPropertyIndexed(int loginAttribute, string nameAttribute)
		{

		}

		public void OnPropertySet(string logoname, string name, string email, string notes, string SID)
		{

		}

		public void OnPropertyFlag(string name, bool flag, string first, string second, long count, string value)
		{

		}

		public void OnPropertyExtended(string singleName, string givenName, bool activated, bool deactivated, string creationDate, string deactivationDate, string dateOfBirth, string notes)
		{

		}
	}
}
