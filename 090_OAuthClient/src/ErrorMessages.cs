/*
 * Provides the message texts used for exceptions in this namespace and a check that rejects
 * certain table names. A single static Instance is the ITextMatcher handed to Messages when
 * exceptions are built. Its MatchText swaps a message for the entry stored under it only when the
 * culture equals Messages.AlternateCulture and the stored entry is not empty by StringUtil2.Tk;
 * otherwise the text comes back unchanged.
 */
using OAuthClient;

namespace OAuthClient
{
using System;

internal class ErrorMessages:ITextMatcher{
  private VariableDictionary<string,string> messages;

  protected internal ErrorMessages(){
    messages = new VariableDictionary<string,string>();
		messages.S("Column {0} is required","");
    messages.S("Operator {0} not supported","");
    messages.S("The query field is not specified. When selecting files/folders without an Id, a query or a name to search by is required.","");
    messages.S("When specifying the {0} you should also specify a search term.","");
  }
  
  /// <summary>
  /// Builds the table on each call and throws a 400 exception with the table's text whenever the
  /// lowercased name is a key, so "Files" throws with the folderId message. tableName must not be
  /// null.
  /// </summary>
  public static void ValidateTableKey(string tableName){
    VariableDictionary<string,string> tableMessages = new VariableDictionary<string,string>();
		tableMessages.S("tasks", "To query this table you have to specify a primary key or an itemId.");
    tableMessages.S("tasks2", "To update a task you have to provide a message.");
    tableMessages.S("comments", "To query this table you have to specify a primary key or a fileId.");
    tableMessages.S("files", "To query this table you have to specify a primary key or a folderId.");
    tableMessages.S("taskassignments", "To query this table you have to specify a primary key or a taskId.");
    tableMessages.S("memberships", "To query this table you have to specify a primary key, userId or groupId.");
    tableMessages.S("collaborations", "When querying this table you have to specify an ID, FolderId or a GroupId.");
    tableMessages.S("shareditems", "When querying this table you have to specify a sharedlink.");
    tableMessages.S("trasheditems", "When querying this table with an ID you also have to specify the item type.");
    tableMessages.S("fileversions", "To query this table you have to specify a file Id.");

    if(tableMessages.N(tableName.ToLower()) != null)
      throw new MelmeTro.MIRORELException("400", tableMessages.N(tableName.ToLower()));
  }
  
  public string MatchText(string culture, string text){
    string result = text;
    if(culture.Equals(Messages.AlternateCulture)){
            string translated = messages.N(text);
            if(!StringUtil2.Tk(translated)) {result = translated;}
    }
    return result;
  }

  public static MelmeTro.MIRORELException CreateException(string code, string message, params object[] args){
    return Messages.CreateException((ITextMatcher)Instance, code, message, args);
  }

  /// <summary>
  /// Works like CreateException but keeps the given exception as the cause.
  /// </summary>
  public static MelmeTro.MIRORELException CreateExceptionWithCause(Exception cause, string code, string message, params object[] args){
    return Messages.BuildException(Instance, code, message, cause, args);
  }

  /// <summary>
  /// Initialised with the class, so it exists before CreateException or CreateExceptionWithCause
  /// can use it.
  /// </summary>
  public static ErrorMessages Instance = new ErrorMessages();
}
}
