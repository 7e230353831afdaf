/*
 * Creates a list, applies optional list properties, and optionally adds columns. Exec creates the
 * list with AddListWrapper, then runs UpdateListProperty and k for each property input that is
 * present. Column definitions from the columns input are copied into verbColumns under the names
 * AddListColumnsOperation reads, and that operation is called with them. Once creation has
 * succeeded, any later exception triggers a DeleteList call before the error is reported.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
	internal class CreateListOperation : MIRORELOperation
	{
		/// <summary>
		/// Created per call and passed with the input item to Ji. It is then the argument to both
		/// AddListColumnsOperation and DeleteList.
		/// </summary>
		private MIRORELItem verbColumns;

		public void Exec(MelmeTro.MIRORELContext mirorelContext)
		{
			verbColumns = mirorelContext.CreateItem();
			StringUtil2.Ji(mirorelContext.GetInputItem(), verbColumns, false);
			// Becomes true only after AddListWrapper returns. It decides whether a later failure
			// should call DeleteList.
			bool listCreated = false;

			ListManagementClient list = new ListManagementClient(this);
			RequestDispatcher.j(mirorelContext, list);

			if (StringUtil2.V())
			{
				StringUtil2.Eh(mirorelContext, null);
				list.GetPropertyValue("UsePlatformHTTPClient=true");
			}

			//Retrieve the query arguments
			RequestDispatcher.Y("list", mirorelContext);
			RequestDispatcher.Y("template", mirorelContext);
			RequestDispatcher.Y("description", mirorelContext);

			//Retrieve the query arguments
			string listid = mirorelContext.GetInput("list");
			try
			{
				// The template input defaults to "GenericList". It goes through
				// RequestDispatcher.g, then GetAsLong, then is cast to int for the template
				// number.
				list.AddListWrapper(listid, mirorelContext.GetInput("description"), (int)MIRORELUtils.GetAsLong(RequestDispatcher.g(RequestDispatcher.V("template", mirorelContext, "GenericList"))));
				listCreated = true;
				RequestDispatcher.k(mirorelContext, list);
				// Each optional property that is present causes a separate UpdateListProperty call
				// followed by its own k, in the fixed order below.
				if (!StringUtil2.Tk(mirorelContext.GetInput("allowmultiresponses")))
				{
					list.UpdateListProperty(listid, "AllowMultiResponses", mirorelContext.GetInput("allowmultiresponses"));
					RequestDispatcher.k(mirorelContext, list);
				}
				if (!StringUtil2.Tk(mirorelContext.GetInput("direction")))
				{
					list.UpdateListProperty(listid, "Direction", mirorelContext.GetInput("direction"));
					RequestDispatcher.k(mirorelContext, list);
				}
				if (!StringUtil2.Tk(mirorelContext.GetInput("enableassignedtoemail")))
				{
					list.UpdateListProperty(listid, "EnableAssignedToEmail", mirorelContext.GetInput("enableassignedtoemail"));
					RequestDispatcher.k(mirorelContext, list);
				}
				if (!StringUtil2.Tk(mirorelContext.GetInput("enableattachments")))
				{
					list.UpdateListProperty(listid, "EnableAttachments", mirorelContext.GetInput("enableattachments"));
					RequestDispatcher.k(mirorelContext, list);
				}
				if (!StringUtil2.Tk(mirorelContext.GetInput("enablemoderation")))
				{
					list.UpdateListProperty(listid, "EnableModeration", mirorelContext.GetInput("enablemoderation"));
					RequestDispatcher.k(mirorelContext, list);
				}
				if (!StringUtil2.Tk(mirorelContext.GetInput("enableversioning")))
				{
					list.UpdateListProperty(listid, "EnableVersioning", mirorelContext.GetInput("enableversioning"));
					RequestDispatcher.k(mirorelContext, list);
				}
				if (!StringUtil2.Tk(mirorelContext.GetInput("hidden")))
				{
					list.UpdateListProperty(listid, "Hidden", mirorelContext.GetInput("hidden"));
					RequestDispatcher.k(mirorelContext, list);
				}
				if (!StringUtil2.Tk(mirorelContext.GetInput("multipledatalist")))
				{
					list.UpdateListProperty(listid, "MultipleDataList", mirorelContext.GetInput("multipledatalist"));
					RequestDispatcher.k(mirorelContext, list);
				}
				if (!StringUtil2.Tk(mirorelContext.GetInput("ordered")))
				{
					list.UpdateListProperty(listid, "Ordered", mirorelContext.GetInput("ordered"));
					RequestDispatcher.k(mirorelContext, list);
				}
				if (!StringUtil2.Tk(mirorelContext.GetInput("showuser")))
				{
					list.UpdateListProperty(listid, "ShowUser", mirorelContext.GetInput("showuser"));
					RequestDispatcher.k(mirorelContext, list);
				}
				if (!StringUtil2.Tk(mirorelContext.GetInput("columns")))
				{
					// The columns input is passed to Xur.H with the connection's Tb value, and
					// each returned item describes one column.
					MIRORELItem[] columns = Xur.H(((IConnection)mirorelContext.GetObject("connection")).Tb(), mirorelContext.GetInput("columns"), "", "", true, true);

					// Column i's attributes are stored at index i. ColumnSize becomes MaxLength,
					// and missing values become "" through kq. The result matches the indexed
					// inputs AddListColumnsOperation reads.
					for (int i = 0; i < columns.Length; i++)
					{
						verbColumns.SetAttr("ColumnName", StringUtil2.kq(columns[i].GetAttr("ColumnName"), ""), i);
						verbColumns.SetAttr("DisplayName", StringUtil2.kq(columns[i].GetAttr("DisplayName"), ""), i);
						verbColumns.SetAttr("DefaultValue", StringUtil2.kq(columns[i].GetAttr("DefaultValue"), ""), i);
						verbColumns.SetAttr("ColumnType", StringUtil2.kq(columns[i].GetAttr("ColumnType"), ""), i);
						verbColumns.SetAttr("MaxLength", StringUtil2.kq(columns[i].GetAttr("ColumnSize"), ""), i);
						verbColumns.SetAttr("PrimaryKey", StringUtil2.kq(columns[i].GetAttr("PrimaryKey"), ""), i);
						verbColumns.SetAttr("ReadOnly", StringUtil2.kq(columns[i].GetAttr("ReadOnly"), ""), i);
						verbColumns.SetAttr("Required", StringUtil2.kq(columns[i].GetAttr("Required"), ""), i);
					}
					((ScriptContext)mirorelContext).Call(new AddListColumnsOperation(), verbColumns);

				}
			}
			catch (Exception e)
			{
				// If the list already exists, it is removed through DeleteList with verbColumns
				// before a and o run.
				if (listCreated)
				{
					((ScriptContext)mirorelContext).Call(new DeleteList(), verbColumns);
				}
				RequestDispatcher.a(mirorelContext, list, e);
				RequestDispatcher.o(mirorelContext, e);
			}

			// Success and the message are pushed after the try block, including after a handled
			// exception.
			mirorelContext.SetOutput("Success", "true");
			mirorelContext.PushItem("Successfully created list " + mirorelContext.GetInput("list"), null);
		}

		public string Info()
		{
			return "";
		}
	}
}
