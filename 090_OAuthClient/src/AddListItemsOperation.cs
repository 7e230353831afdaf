/*
 * Adds list items and reports each result through SinkContext. With an itemcount input it builds
 * that many rows, taking values per fieldname column from row-indexed inputs. Without itemcount it
 * builds one row from paired name and value inputs. The itemCount field carries the chosen mode
 * from Exec to SinkContext.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
	internal class AddListItemsOperation : MIRORELOperation, IContextReceiver
	{
		/// <summary>
		/// Kept as a field so that the client created in Exec stays with the operation instance.
		/// </summary>
		ListItemsClient list;

		public void Exec(MelmeTro.MIRORELContext mirorelContext)
		{
			list = new ListItemsClient(this);
			RequestDispatcher.j(mirorelContext, list);

			if (StringUtil2.V())
			{
				StringUtil2.Eh(mirorelContext, null);
				list.GetSetting("UsePlatformHTTPClient=true");
			}

			//Retrieve the query arguments
			RequestDispatcher.Y("list", mirorelContext);

			try
			{
				list.SetListName(mirorelContext.GetInput("list"));
				if (!StringUtil2.Tk(mirorelContext.GetInput("continueonerror")))
				{
					list.GetSetting("ContinueOnError=" + mirorelContext.GetInput("continueonerror"));
				}
			}
			catch (Exception e)
			{
				RequestDispatcher.a(mirorelContext, list, e);
				throw new TimeParseException(e);
			}
			int nameIndex = mirorelContext.GetInputCount("name");
			int valueIndex = mirorelContext.GetInputCount("value");
			// The counts must match, so three names with two values throws before any row is
			// built.
			if (nameIndex != valueIndex)
			{
				throw ResourceStrings.CreateException("SharePoint Exception", "Your parameter names and values must contain the same number of entries.");
			}
			try
			{

				if (!StringUtil2.Tk(mirorelContext.GetInput("subfolder")))
				{
					list.GetSetting("Subfolder=" + mirorelContext.GetInput("subfolder"));
				}


				// Multi-row mode. Row i takes each column j's name from fieldname[j], its value
				// from input <fieldname> at index i, and its format from format[j], which defaults
				// to "String".
				if (!StringUtil2.Tk(mirorelContext.GetInput("itemcount")))
				{
					string rowCount = mirorelContext.GetInput("itemcount");
					itemCount = StringUtil2.kW(rowCount, -1);
					for (int i = 0; i < itemCount; i++)
					{
						list.AddItem();
						list.ReorderItem(i, mirorelContext.GetInputCount("fieldname"));
						//loop over the available columns
						for (int j = 0; j < list.GetItemKindCount(i); j++)
						{
							list.SetItemCurrentIndex(i, j);
							string instanceFieldName = mirorelContext.GetInput("fieldname", j);
							list.SetItemName(i, instanceFieldName);
							//this caters for fields that were fetched prefixed with 'attr_'
							//we must not use the value for the non prefixed column
							if (mirorelContext.GetInputItem().ListAttrs("attr_" + instanceFieldName).Length != 0)
							{
								instanceFieldName = "attr_" + instanceFieldName;
							}
							string val = RequestDispatcher.H(mirorelContext.GetInput(instanceFieldName, i), StringUtil2.kq(mirorelContext.GetInput("format", j), "String"));
							list.SetItemValue(i, val);
						}
					}
				}
				else
				{
					// Single-row mode. The row index is GetResultText() minus one, and the row
					// gets one column per value entry, holding name[i], value[i] and format[i].
					list.AddItem();
					int rowCount = list.GetResultText() - 1;
					list.ReorderItem(rowCount, valueIndex);
					for (int i = 0; i < valueIndex; i++)
					{
						string val = RequestDispatcher.H(mirorelContext.GetInput("value", i), mirorelContext.GetInput("format", i));
						list.SetItemCurrentIndex(rowCount, i);
						list.SetItemName(rowCount, mirorelContext.GetInput("name", i));
						list.SetItemValue(rowCount, val);
					}
				}
				list.GetSetting("ReturnItems=True");
				list.SetParentRequest(this);
				list.GetHttpStatus();
			}
			catch (SoapException e)
			{
				RequestDispatcher.a(mirorelContext, list, e);
				// In multi-row mode, a SoapException with code 909 is passed to a but not to o.
				if (StringUtil2.Tk(mirorelContext.GetInput("itemcount")) || e.GetErrorCode() != 909)
				{
					RequestDispatcher.o(mirorelContext, e);
				}
			}
			catch (MIRORELException e)
			{
				RequestDispatcher.a(mirorelContext, list, e);
				throw;
			}
			RequestDispatcher.k(mirorelContext, list);
		}

		public string Info()
		{
			return "";
		}

		public void SinkContext(MelmeTro.MIRORELContext mirorelContext)
		{
			MIRORELItem outputItem = mirorelContext.GetOutputItem();

			mirorelContext.SetOutput("id", outputItem.GetAttr("ows_id"));
			// itemCount is still -1 only when no itemcount input was given. Multi-row results
			// report Success and errortext, and the single-row result reports title, affectedrows
			// and result.
			if (itemCount > -1)
			{

				if (StringUtil2.Tk(outputItem.GetAttr("errortext")))
				{

					mirorelContext.SetOutput("Success", "true");
				}
				else
				{

					mirorelContext.SetOutput("Success", "false");
					mirorelContext.SetOutput("ErrorMessage", outputItem.GetAttr("errortext"));
				}
			}
			else
			{
				mirorelContext.SetOutput("title", outputItem.GetAttr("ows_title"));
				mirorelContext.SetOutput("@affectedrows", "1");
				mirorelContext.SetOutput("result", "true");
			}
			mirorelContext.PushItem();
		}

		/// <summary>
		/// Default -1 marks single-row mode, and Exec changes it only when itemcount is present.
		/// </summary>
		int itemCount = -1;
	}
}
