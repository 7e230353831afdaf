/*
 * Defines the script keywords catch, check and continue, plus the context object that script code
 * uses to reach the running ExecutionContext2. Each keyword node reads and validates its
 * attributes from an ElementNode in its constructor, runs against an ExecutionContext2 in Execute
 * or EvaluateCondition, and can emit equivalent C# through a DefaultCodeBuilder. CatchNode is
 * given its exception through SetPendingException before Execute. It exposes the matched error to
 * its children as an "_error" item, and it empties that item once the body has finished.
 * ScriptContext sends calls, feeds and pushed items on to the execution context, and the exception
 * types carry an error code plus the script file and line.
 */
using System;
using System.Net.Sockets;
using MelmeTro;

namespace OAuthClient {
internal sealed partial class CatchNode:KeywordBase{
  /// <summary>
  /// Taken from Tag.r for the element; it is the code on every ScriptException this node raises and
  /// the first argument of the generated catch object.
  /// </summary>
  private string name;
  /// <summary>
  /// Starts as "*" and is replaced by the "code" attribute; HandleException evaluates it lazily.
  /// </summary>
  private ValueExpression codeExpression;
  /// <summary>
  /// SetPendingException resets this to false, and Execute sets it to the result of
  /// HandleException.
  /// </summary>
  private bool caught;
  /// <summary>
  /// Cached result of codeExpression; HandleException re-evaluates it while it is still null or
  /// whenever codeExpression.t() returns true.
  /// </summary>
  private string code;
  /// <summary>
  /// Created on the first matching exception and reused afterwards; FinishCatch empties it but
  /// keeps the instance and its name.
  /// </summary>
  private Item errorItem;
  private string errorName;
  /// <summary>
  /// Supplied by SetPendingException; while it is null, Execute runs no children.
  /// </summary>
  private MIRORELException pendingException;
  private ElementNode node;
  public CatchNode(ElementNode a) {
    this.node=a;
    this.name=Tag.r(a);
    this.caught=false;
    ContextRegistry.E(this.node.H());
    // Construction fails unless one of the four keyword descriptors accepts this.node.H().c(); the
    // message names H().r() as the element this keyword may not sit under.
    if(!(CallKeyword.CallKeywordInfo.P(this.node.H().c())||ForEachElement.H.P(this.node.H().c())||EnumElement.t.P(this.node.H().c())||RootDirective.jtv.P(this.node.H().c()))) {
      throw new ScriptException(GetName(),GetName()+" is not allowed as a child of "+this.node.H().r()+".",this.node);
    }
    // The default is set before the attribute loop, so a catch with no attributes keeps "*"; any
    // attribute except "code" throws, and a repeated "code" keeps the last value.
    this.codeExpression=new ValueExpression("*",this.node);
    var d=this.node.jpm.j();
    while(d.nwb()) {
      var i=(ScriptAttribute)d.nwm();
      var e=i.GetLocalName();
      var g=i.GetValue();
      if(e.Equals("code")) {
        this.codeExpression=new ValueExpression(g,this.node);
      }
      else {
        throw new ScriptException(GetName(),"Unknown attribute "+e+".",this.node);
      }
    }
  }
  public bool IsCaught() {
    return caught;
  }
  /// <summary>
  /// Calls a.Ev with the element's A value, then pairs a.Y(this) with a.W(this) in the outer
  /// finally, so W still runs on the early return when nothing is pending. Any MIRORELException,
  /// including one thrown by a child, is passed to a.c(this,e) and then rethrown.
  /// </summary>
  public void Execute(ExecutionContext2 a) {
    a.Ev(this.node.A);
    a.Y(this);
    try {
      if(this.pendingException==null) {
        return;
      }
      // Children run only when the pending exception's code matches; an exception that does not
      // match leaves caught false, and Execute returns without throwing.
      this.caught=CatchNode.HandleException(this,this.pendingException,a);
      if(this.caught) {
        try {
          var b=this.node.E().j();
          while(b.nwb()) {
            // Children whose Q is null are skipped; the rest run in document order with the same
            // context.
            var d=(KeywordBase)((ElementNode)b.nwm()).Q;
            if(d!=null) {
              d.Execute(a);
            }
          }
        }
        finally {
          // Runs even when a child throws, so the error item is always cleared after a body that
          // was entered.
          CatchNode.FinishCatch(this,a);
        }
      }
    }
    catch(MIRORELException e) {
      a.c(this,e);
      throw;
    }
    finally {
      a.W(this);
    }
  }
  /// <summary>
  /// Returns false for a null exception or a code that does not match; on a match, it fills the
  /// shared error item and returns true, and the caller must then call FinishCatch.
  /// </summary>
  public static bool HandleException(CatchNode a,MIRORELException b,ExecutionContext2 d) {
    if(b==null) {
      return false;
    }
    if(a.codeExpression.t()||a.code==null) {
      a.code=a.codeExpression.B(d);
    }
    // The exception's GetCode() is compared with the evaluated code through
    // ResourceHelper.EqualsIgnoreCase.
    if(ResourceHelper.EqualsIgnoreCase(b.GetCode(),a.code)) {
      var e=b.GetMessage();
      var g=ResourceHelper.GetStackTrace(b);
      // Each inner exception appends a newline, "InnerException: " with its message, another
      // newline and its own stack trace. With one inner exception, the result is the outer trace,
      // a newline, "InnerException: m", a newline and the inner trace.
      System.Exception i=b;
      while(i.InnerException!=null) {
        i=i.InnerException;
        g=g+Environment.NewLine;
        g=g+"InnerException: "+i.Message+Environment.NewLine;
        g=g+ResourceHelper.GetStackTrace(i);
      }
      // Read before the error item is set up; the item is given this value as a parent below.
      var j=d.x();
      // The name comes from d.Ef("_error") only once; later matches reuse both the name and the
      // item.
      if(a.errorItem==null||a.errorName==null) {
        a.errorName=d.Ef("_error");
        a.errorItem=d.x(a.errorName);
      }
      // _description and _message both receive GetMessage(); _code, _details and _stacktrace come
      // from the exception and the trace built above.
      a.errorItem.SetAttribute("_description",e);
      a.errorItem.SetAttribute("_message",e);
      a.errorItem.SetAttribute("_code",b.GetCode());
      a.errorItem.SetAttribute("_details",b.GetDetails());
      a.errorItem.SetAttribute("_stacktrace",g);
      a.errorItem.AddParent(j);
      // FinishCatch later calls b.cn() and strips the attributes and parents set here, so they are
      // meant to last only for the catch body.
      d.ET(a.errorItem);
      return true;
    }
    return false;
  }
  /// <summary>
  /// Dereferences errorItem without a check, so it may run only after HandleException has returned
  /// true for this node.
  /// </summary>
  public static void FinishCatch(CatchNode a,ExecutionContext2 b) {
    b.cn();
    a.errorItem.RemoveAttributes(null);
    a.errorItem.ClearParents();
  }
  /// <summary>
  /// Also clears caught, so a match from an earlier run does not show through IsCaught; passing
  /// null makes the next Execute do nothing.
  /// </summary>
  public void SetPendingException(MIRORELException a) {
    this.caught=false;
    this.pendingException=a;
  }
  public string GetName() {
    return this.name;
  }
  /// <summary>
  /// Only a DefaultCodeBuilder is supported; any other builder gets ThrowNotSupported with the
  /// keyword name.
  /// </summary>
  public void Generate(CodeBuilderBase a) {
    if(a is DefaultCodeBuilder) {
      this.WriteCode((DefaultCodeBuilder)a);
      return;
    }
    a.ThrowNotSupported(this.GetName());
  }
  private void WriteCode(DefaultCodeBuilder a) {
    if(this.node!=null) {
      a.WriteSourceComment(this.node).WriteIndent();
    }
    // The emitted code declares a MIRORELCatchKeyWord built from the name and code expression. It
    // then writes "if (!caughtEx && MIRORELCatchKeyWord.Exec(obj, exr, ctx)) { caughtEx = true;
    // try { children } finally { Cleanup(obj, ctx); } }".
    var b=a.DeclareNew("MIRORELCatchKeyWord",new object[]{this.GetName(),this.codeExpression});
    a.EndStatement();
    // Because caughtEx is tested first and set inside the block, only the first matching catch in
    // generated code runs its body.
    a.WriteFormat("if (!"+a.ResolveName("caughtEx")+" && MIRORELCatchKeyWord.Exec({0}, {1}, {2})) ",new string[]{b,a.ResolveName("exr"),a.CurrentVariable()}).Write("{").WriteIndent().Indent();
    a.Write(a.ResolveName("caughtEx")).Write(" = true").EndStatement();
    a.Write("try {").WriteIndent().Indent();
    var d=this.node.E().j();
    while(d.nwb()) {
      var e=(KeywordBase)((ElementNode)d.nwm()).Q;
      if(e!=null) {
        e.Generate(a);
      }
    }
    a.Outdent().Write("} finally {").WriteIndent().Indent();
    a.WriteFormat("MIRORELCatchKeyWord.Cleanup({0}, {1})",new string[]{b,a.CurrentVariable()}).EndStatement();
    a.Outdent().Write("}").WriteIndent();
    a.Outdent().Write("}").WriteIndent();
  }
  internal static KeywordInfo Tag=new KeywordInfo("catch","mirorel:catch","api:catch","arc:catch",new string[]{});
}
/// <summary>
/// A check is an IfElement whose operator is always "hasvalue"; it accepts "attr", "item", "action"
/// and "value", and it needs exactly one of "attr" or "value".
/// </summary>
internal sealed class CheckNode:IfElement{
  private string name;
  private ValueExpression checkValue;
  public CheckNode(ElementNode a) {
    this.node=a;
    this.name=Tag.r(a);
    this.elseBranch=null;
    var g=this.node.jpm.j();
    while(g.nwb()) {
      var q=(ScriptAttribute)g.nwm();
      var i=q.GetLocalName();
      var l=q.GetValue();
      // Attribute names are matched with StringHelper.i; any name that none of the four branches
      // accepts throws.
      if(StringHelper.i(i,"attr")) {
        this.attrExpression=new ValueExpression(l,this.node);
      }
      else if(StringHelper.i(i,"item")) {
        this.itemExpression=new ValueExpression(l,this.node);
      }
      else if(StringHelper.i(i,"action")) {
        this.action=l;
      }
      else if(StringHelper.i(i,"value")) {
        this.checkValue=new ValueExpression(l,this.node);
      }
      else {
        throw new ScriptException(this.name,"Unknown attribute "+i+".",this.node);
      }
    }
    // Fixed here, so without "value" the condition is the IfElement "hasvalue" test on item and
    // attr.
    this.operatorName="hasvalue";
    if(this.attrExpression==null&&this.checkValue==null) {
      throw new ScriptException(this.name,"Attribute 'attr' or 'value' must be specified for "+this.name+".",this.node);
    }
    if(this.checkValue!=null&&this.attrExpression!=null) {
      throw new ScriptException(this.name,"If 'value' is specified 'attr' may not be specfied in "+this.name+".",this.node);
    }
  }
  protected internal override bool EvaluateCondition(ExecutionContext2 a) {
    return CheckNode.Evaluate(this,a);
  }
  /// <summary>
  /// Without "value", evaluation goes to IfElement.Evaluate. With it, the evaluated text is true
  /// unless it is null, empty or "false" by StringHelper.i, so "0" and "no" both count as true.
  /// </summary>
  public static bool Evaluate(CheckNode a,ExecutionContext2 b) {
    if(a.checkValue==null) {
      return IfElement.Evaluate(a,b);
    }
    var g=a.checkValue.B(b);
    return g!=null&&!g.Equals("")&&!StringHelper.i(g,"false");
  }
  public override string GetName() {
    return this.name;
  }
  protected internal override void WriteCondition(DefaultCodeBuilder a) {
    a.Write("if (MIRORELCheckKeyWord.Exec(");
    // All eight settings go to the generated constructor, including valueExpression and
    // exprExpression, which this constructor never sets.
    a.WriteConstructorCall("MIRORELCheckKeyWord",new object[]{this.GetName(),this.itemExpression,this.attrExpression,this.operatorName,this.valueExpression,this.exprExpression,this.action,this.checkValue}).Write(", ");
    a.WriteCurrentContext().Write(")) {").WriteIndent().Indent();
  }
  internal static KeywordInfo Tag=new KeywordInfo("check","mirorel:check","api:check","arc:check",new string[]{});
}
internal sealed class AttributeValue {
  private string name;
  private string value;
  private bool flagged;
  public bool IsFlagged() {
    return this.flagged;
  }
  public bool Matches(string a) {
    // Names are compared with StreamFactory.i.
    return StreamFactory.i(this.name,a);
  }
  public string GetName() {
    return this.name;
  }
  public string GetValue() {
    return this.value;
  }
  /// <summary>
  /// The value is lower-cased and trimmed first, so " Yes " becomes "yes" and returns true. Only
  /// 1/yes/true and 0/no/false are accepted; anything else throws ErrorCodeException with code 202,
  /// the name and the raw value.
  /// </summary>
  public bool ParseBool() {
    var a=this.value.ToLower().Trim();
    if(a.Equals("1")||a.Equals("yes")||a.Equals("true")) {
      return true;
    }
    else if(a.Equals("0")||a.Equals("no")||a.Equals("false")) {
      return false;
    }
    throw new ErrorCodeException(202,"Error parsing boolean value \""+this.name+"\": ["+this.value+"]");
  }
}
/// <summary>
/// Wraps an ExecutionContext2 for script code. Calls by operation name go to context.F, calls by
/// MIRORELOperation go to context.D, and async calls go to context.t; the arguments are passed in
/// the order input record, sink, first output record, second output record.
/// </summary>
internal sealed class ScriptContext:MIRORELContext{
  private ICompilable callback;
  private ExecutionContext2 context;
  private ItemWrapper input;
  private ItemWrapper meta;
  private ItemWrapper output;
  /// <summary>
  /// Output and meta wrappers are made writable and input is not, so the input item is rejected
  /// wherever a writable output is required. A wrapper stays null when the context returns null for
  /// it.
  /// </summary>
  public ScriptContext(ExecutionContext2 a) {
    this.context=a;
    var b=a.cd();
    if(b!=null) {
      this.output=new ItemWrapper(b);
      this.output.SetWritable(true);
    }
    b=a.x();
    if(b!=null) {
      this.input=new ItemWrapper(b);
    }
    b=a.Z();
    if(b!=null) {
      this.meta=new ItemWrapper(b);
      this.meta.SetWritable(true);
    }
    this.callback=a.q();
  }
  /// <summary>
  /// The output and meta wrappers must not be null, because SetWritable is called on both.
  /// </summary>
  public ScriptContext(ExecutionContext2 a,ItemWrapper b,ItemWrapper c,ItemWrapper d,ICompilable e) {
    this.context=a;
    this.output=c;
    this.output.SetWritable(true);
    this.input=b;
    this.meta=d;
    this.meta.SetWritable(true);
    this.callback=e;
  }
  public void Call(string a) {
    if(a==null) {
      throw new MIRORELException("mirorel:call","The operation must be specified.");
    }
    this.context.F(a,null,null,null,null);
  }
  public void Call(MIRORELOperation a) {
    if(a==null) {
      throw new MIRORELException("mirorel:call","The operation must be specified.");
    }
    this.context.D(a,null,null,null,null);
  }
  public void CallAsync(string a) {
    this.CallAsync(a,null,null,null,null);
  }
  public void Call(MIRORELOperation a,MIRORELItem b) {
    this.CallInternal(null,a,b);
  }
  public void Call(string a,MIRORELItem b) {
    this.CallInternal(a,null,b);
  }
  /// <summary>
  /// Exactly one of name or operation is used, and the name wins when both are given. A null input
  /// becomes a new empty item, and an item that is not an ItemWrapper throws.
  /// </summary>
  public void CallInternal(string a,MIRORELOperation b,MIRORELItem c) {
    var d=(ItemWrapper)null;
    if(a==null&&b==null) {
      throw new MIRORELException("mirorel:call","The operation must be specified.");
    }
    if(c==null) {
      c=new ItemWrapper(new Item());
    }
    if(c is ItemWrapper) {
      d=(ItemWrapper)c;
    }
    else {
      throw new MIRORELException("mirorel:call","The input item used with the call is not a valid MelmeTro item.");
    }
    if(a!=null) {
      this.context.F(a,d.GetRecord(),null,null,null);
    }
    else {
      this.context.D(b,d.GetRecord(),null,null,null);
    }
  }
  public void CallAsync(string a,MIRORELItem b) {
    this.CallAsync(a,b,null,null,null);
  }
  public void Call(string a,MIRORELItem b,MIRORELCallback c) {
    this.CallWithCallback(a,null,b,c);
  }
  public void Call(MIRORELOperation a,MIRORELItem b,MIRORELCallback c) {
    this.CallWithCallback(null,a,b,c);
  }
  /// <summary>
  /// Same input rules as CallInternal; the callback is wrapped in a CallbackItemSink, which becomes
  /// the sink argument.
  /// </summary>
  public void CallWithCallback(string a,MIRORELOperation b,MIRORELItem c,MIRORELCallback d) {
    var e=(ItemWrapper)null;
    var g=(CallbackItemSink)null;
    if(a==null&&b==null) {
      throw new MIRORELException("mirorel:call","The operation must be specified.");
    }
    if(c==null) {
      c=new ItemWrapper(new Item());
    }
    if(c is ItemWrapper) {
      e=(ItemWrapper)c;
    }
    else {
      throw new MIRORELException("mirorel:call","The input item used with the call is not a valid MelmeTro item.");
    }
    g=new CallbackItemSink(d);
    if(a!=null) {
      this.context.F(a,e.GetRecord(),g,null,null);
    }
    else {
      this.context.D(b,e.GetRecord(),g,null,null);
    }
  }
  public void CallAsync(string a,MIRORELItem b,MIRORELCallback c) {
    this.CallAsync(a,b,c,null,null);
  }
  public void Call(string a,MIRORELItem b,MIRORELCallback c,MIRORELItem d) {
    this.CallWithOutputItem(a,null,b,c,d);
  }
  public void Call(MIRORELOperation a,MIRORELItem b,MIRORELCallback c,MIRORELItem d) {
    this.CallWithOutputItem(null,a,b,c,d);
  }
  /// <summary>
  /// A null output item is replaced by a new writable item. A supplied output must be an
  /// ItemWrapper marked writable, so passing GetInputItem() as output throws, while an item from
  /// CreateItem() is accepted.
  /// </summary>
  public void CallWithOutputItem(string a,MIRORELOperation b,MIRORELItem c,MIRORELCallback d,MIRORELItem e) {
    var g=(ItemWrapper)null;
    var i=(ItemWrapper)null;
    if(a==null&&b==null) {
      throw new MIRORELException("mirorel:call","The operation must be specified.");
    }
    if(c==null) {
      c=new ItemWrapper(new Item());
    }
    if(e==null) {
      e=new ItemWrapper(new Item());
      ((ItemWrapper)e).SetWritable(true);
    }
    if(c is ItemWrapper) {
      g=(ItemWrapper)c;
    }
    else {
      throw new MIRORELException("mirorel:call","The input item used with the call is not a valid MelmeTro item.");
    }
    if(e is ItemWrapper) {
      i=(ItemWrapper)e;
    }
    else {
      throw new MIRORELException("mirorel:call","The input item used with the call is not a valid MelmeTro item.");
    }
    if(!i.IsWritable()) {
      throw new MIRORELException("mirorel:call","Input item cannot be used as an output item for another operation.");
    }
    var l=(CallbackItemSink)null;
    l=new CallbackItemSink(d);
    if(a!=null) {
      this.context.F(a,g.GetRecord(),l,i.GetRecord(),null);
    }
    else {
      this.context.D(b,g.GetRecord(),l,i.GetRecord(),null);
    }
  }
  public void CallAsync(string a,MIRORELItem b,MIRORELCallback c,MIRORELItem d) {
    this.CallAsync(a,b,c,d,null);
  }
  public void Call(string a,MIRORELItem b,MIRORELCallback c,MIRORELItem d,MIRORELItem e) {
    this.CallWithOutputItems(a,null,b,c,d,e);
  }
  /// <summary>
  /// Like CallWithOutputItem but with two output items, each defaulted to a new writable item and
  /// each checked for writability.
  /// </summary>
  public void CallWithOutputItems(string a,MIRORELOperation b,MIRORELItem c,MIRORELCallback d,MIRORELItem e,MIRORELItem g) {
    var i=(ItemWrapper)null;
    var l=(ItemWrapper)null;
    var n=(ItemWrapper)null;
    if(a==null) {
      throw new MIRORELException("mirorel:call","The operation must be specified.");
    }
    if(c==null) {
      c=new ItemWrapper(new Item());
    }
    if(e==null) {
      e=new ItemWrapper(new Item());
      ((ItemWrapper)e).SetWritable(true);
    }
    if(g==null) {
      g=new ItemWrapper(new Item());
      ((ItemWrapper)g).SetWritable(true);
    }
    if(c is ItemWrapper) {
      i=(ItemWrapper)c;
    }
    else {
      throw new MIRORELException("mirorel:call","The input item used with the call is not a valid MelmeTro item.");
    }
    if(e is ItemWrapper) {
      l=(ItemWrapper)e;
    }
    else {
      throw new MIRORELException("mirorel:call","The input item used with the call is not a valid MelmeTro item.");
    }
    if(g is ItemWrapper) {
      n=(ItemWrapper)g;
    }
    else {
      throw new MIRORELException("mirorel:call","The input item used with the call is not a valid MelmeTro item.");
    }
    if(!l.IsWritable()) {
      throw new MIRORELException("mirorel:call","Input item cannot be used as an output item for another operation.");
    }
    if(!n.IsWritable()) {
      throw new MIRORELException("mirorel:call","Input item cannot be used as an output item for another operation.");
    }
    var p=(CallbackItemSink)null;
    p=new CallbackItemSink(d);
    if(a!=null) {
      this.context.F(a,i.GetRecord(),p,l.GetRecord(),n.GetRecord());
    }
    else {
      this.context.D(b,i.GetRecord(),p,l.GetRecord(),n.GetRecord());
    }
  }
  /// <summary>
  /// Unlike the synchronous calls, null items are passed as null rather than replaced, and the
  /// callback goes to context.t directly. Items are cast straight to ItemWrapper, so another
  /// MIRORELItem type raises InvalidCastException.
  /// </summary>
  public void CallAsync(string a,MIRORELItem b,MIRORELCallback c,MIRORELItem d,MIRORELItem e) {
    if(a==null) {
      throw new MIRORELException("mirorel:callasync","The operation must be specified.");
    }
    var g=(Item)null;
    var i=(Item)null;
    var l=(Item)null;
    if(b!=null) {
      g=((ItemWrapper)b).GetRecord();
    }
    if(d!=null) {
      i=((ItemWrapper)d).GetRecord();
    }
    if(e!=null) {
      l=((ItemWrapper)e).GetRecord();
    }
    if(d!=null&&!((ItemWrapper)d).IsWritable()) {
      throw new MIRORELException("mirorel:call","Input item cannot be used as an output item for another operation.");
    }
    if(e!=null&&!((ItemWrapper)e).IsWritable()) {
      throw new MIRORELException("mirorel:call","Input item cannot be used as an output item for another operation.");
    }
    this.context.t(a,g,c,i,l);
  }
  public void Clear(string a) {
    this.output.ClearAttrs(a);
  }
  public MIRORELItem CreateItem() {
    // Marked writable, so it can be passed as an output item to Call or CallAsync.
    var a=new ItemWrapper(new Item());
    a.SetWritable(true);
    return a;
  }
  public ExecutionContext2 GetExecution() {
    return this.context;
  }
  public MIRORELItem[] GetFeed(string a,MIRORELItem b) {
    // The FeedDeduplicator is built from the context, the string returned by context.U.a() and the
    // operation name; GetFeedItems runs it.
    var c=new FeedDeduplicator(this.context,(string)this.context.U.a(),a);
    return this.GetFeedItems(c,b,null);
  }
  public MIRORELItem[] GetFeed(string a,MIRORELItem b,MIRORELItem c) {
    var d=new FeedDeduplicator(this.context,(string)this.context.U.a(),a);
    return this.GetFeedItems(d,b,c);
  }
  public string GetInput(string a) {
    return this.input.GetAttr(a);
  }
  public string GetInput(string a,int b) {
    return this.input.GetAttr(a,b);
  }
  public int GetInputCount(string a) {
    return this.input.GetAttrCount(a);
  }
  public MIRORELItem GetInputItem() {
    return this.input;
  }
  public MIRORELItem GetMetaItem() {
    return this.meta;
  }
  public MIRORELItem GetOutputItem() {
    return this.output;
  }
  /// <summary>
  /// A null path returns null before ResourceHelper is consulted.
  /// </summary>
  public string MapPath(string a) {
    if(a==null) {
      return null;
    }
    return ResourceHelper.ResolveFilePath(this.context,a);
  }
  /// <summary>
  /// Needs the callback captured at construction. The callback receives the context and the output
  /// record, which is first replaced by Item.Duplicate(a,true) when context.jrm.m is set. The
  /// finally block calls Clear("*") on the output whether or not the callback throws.
  /// </summary>
  public void PushItem() {
    if(this.callback==null) {
      throw new MIRORELException("mirorel:push","Callback can't be null.");
    }
    try {
      var a=this.output.GetRecord();
      if(this.context.jrm.m) {
        a=Item.Duplicate(a,true);
      }
      this.callback.fz(this.context,a);
    }
    finally {
      this.Clear("*");
    }
  }
  /// <summary>
  /// Sets rss:title and rss:description on the output item and then pushes it like PushItem().
  /// </summary>
  public void PushItem(string a,string b) {
    this.output.SetAttr("rss:title",a);
    this.output.SetAttr("rss:description",b);
    this.PushItem();
  }
  public void SetOutput(string a,string b) {
    this.output.SetAttr(a,b);
  }
  public void SetOutput(string a,string b,int c) {
    this.output.SetAttr(a,b,c);
  }
  public object GetService(string a) {
    return this.context.EA(a);
  }
  public object GetObject(string a) {
    return this.context.EY(a);
  }
  public void SetObject(string a,object b) {
    this.context.E(a,b);
  }
  public MIRORELItem[] GetFeed(MIRORELOperation a,MIRORELItem b) {
    var c=new FeedDeduplicator(this.context,(string)this.context.U.a(),a);
    return this.GetFeedItems(c,b,null);
  }
  public MIRORELItem[] GetFeed(MIRORELOperation a,MIRORELItem b,MIRORELItem c) {
    var d=new FeedDeduplicator(this.context,(string)this.context.U.a(),a);
    return this.GetFeedItems(d,b,c);
  }
  /// <summary>
  /// Unwraps the two optional items and the meta record, if any, and passes them with the
  /// deduplicator to context.E. Each result is wrapped in a new ItemWrapper, in the same order.
  /// </summary>
  private MIRORELItem[] GetFeedItems(FeedDeduplicator a,MIRORELItem b,MIRORELItem c) {
    var d=(Item)null;
    if(b!=null) {
      d=((ItemWrapper)b).GetRecord();
    }
    var e=(Item)null;
    if(c!=null) {
      e=((ItemWrapper)c).GetRecord();
    }
    var g=(Item)null;
    if(this.meta!=null) {
      g=this.meta.GetRecord();
    }
    var i=this.context.E(a,d,e,g);
    var l=new MIRORELItem[i.D()];
    for(var n=0;n<i.D();n++) {
      l[n]=new ItemWrapper((Item)i.q(n));
    }
    return l;
  }
  public MIRORELIterator Iterate(MIRORELOperation a,MIRORELItem b) {
    return new ItemIterator(this,a,b);
  }
  public MIRORELIterator Iterate(string a,MIRORELItem b) {
    return new ItemIterator(this,a,b);
  }
}
/// <summary>
/// Carries a fixed code and message; ContinueNode throws it when it runs.
/// </summary>
internal sealed class BreakException:ScriptException{
  public BreakException(ElementNode a):base("mirorel:break","mirorel:break can only be used within a loop or call.",a) {}
}
internal sealed partial class ContinueNode:KeywordBase{
  private string name;
  private ElementNode node;
  /// <summary>
  /// Rejects the element if its attribute collection exists and is not empty.
  /// </summary>
  public ContinueNode(ElementNode a) {
    this.node=a;
    this.name=Tag.r(a);
    if(a.jpm!=null&&a.jpm.D()!=0) {
      throw new ScriptException(GetName(),GetName()+" should not have any attributes.",this.node);
    }
  }
  /// <summary>
  /// Always ends by throwing; the finally block still calls a.W(this) after a.Y(this).
  /// </summary>
  public void Execute(ExecutionContext2 a) {
    a.Ev(this.node.A);
    a.Y(this);
    try {
      throw new BreakException(this.node);
    }
    finally {
      a.W(this);
    }
  }
  public string GetName() {
    return this.name;
  }
  public void Generate(CodeBuilderBase a) {
    if(a is DefaultCodeBuilder) {
      this.WriteCode((DefaultCodeBuilder)a);
      return;
    }
    a.ThrowNotSupported(this.GetName());
  }
  private void WriteCode(DefaultCodeBuilder a) {
    if(this.node!=null) {
      a.WriteSourceComment(this.node).WriteIndent();
    }
    // The generated code throws MIRORELContinueException, which is a different type from the one
    // Execute throws.
    a.Write("throw new MIRORELContinueException(null)").EndStatement();
  }
  internal static KeywordInfo Tag=new KeywordInfo("continue","mirorel:continue","api:continue","arc:continue",new string[]{});
}
/// <summary>
/// Holds one set of node settings in public fields; every string defaults to empty and the list to
/// a new HeaderCollection.
/// </summary>
internal sealed class NodeAttributes {
  public string tagName="";
  public string itemName="";
  public string attrName="";
  public string valueText="";
  public string actionText="";
  public string defaultText="";
  public string testText="";
  public string bodyText="";
  public string onText="";
  public string elseText="";
  public string messageText="";
  public string codeText="";
  public HeaderCollection nodeList=new HeaderCollection();
  public NodeAttributes() {}
}
internal sealed class ItemModifiedException:MIRORELException{
  internal ItemModifiedException():base("mirorel:item","This item cannot be modified.") {}
}
internal class ScriptException:MIRORELException{
  internal int lineNumber;
  internal ElementNode sourceElement;
  private static string FormatLocation(ElementNode a) {
    var b="";
    if(a!=null&&a.jps.K!=null) {
      b="\n File: "+ResourceHelper.GetFileNameResolved(a.jps.K)+"\n Line: "+(a.A-a.jps.jpi);
    }
    return b;
  }
  internal string fileName="";
  /// <summary>
  /// The location text is sent to the base constructor as details; fileName and lineNumber are set
  /// only when the element and its jps exist, and otherwise stay "" and 0.
  /// </summary>
  internal ScriptException(string a,string b,ElementNode e):base(a,b,ScriptException.FormatLocation(e)) {
    if(e!=null&&e.jps!=null) {
      this.fileName=ResourceHelper.GetFileNameResolved(e.jps.K);
      this.lineNumber=(e.A-e.jps.jpi);
    }
    this.sourceElement=e;
  }
}
internal sealed class ExceptionCopy:MIRORELException{
  /// <summary>
  /// Copies code, message and details into a new exception; the source exception is not attached as
  /// an inner exception.
  /// </summary>
  internal ExceptionCopy(MIRORELException a):base(a.GetCode(),a.GetMessage(),a.GetDetails()) {}
}
internal sealed class ErrorCodeException:System.Exception{
  private int code;
  public static string MessageOf(System.Exception a) {
    return a.Message;
  }
  /// <summary>
  /// Takes the code of a wrapped ErrorCodeException, the SocketError value of a SocketException
  /// (for example, 10061 for ConnectionRefused) and 700 for anything else.
  /// </summary>
  private static int CodeOf(System.Exception a) {
    if(a is ErrorCodeException) {
      return ((ErrorCodeException)a).GetCode();
    }
    if(a is SocketException) {
      return (int)((SocketException)a).SocketErrorCode;
    }
    return 700;
  }
  /// <summary>
  /// Other exception types get "System error: " before their message.
  /// </summary>
  private static string TextOf(System.Exception a) {
    if(a is ErrorCodeException) {
      return ((ErrorCodeException)a).GetText();
    }
    return "System error: "+ErrorCodeException.MessageOf(a);
  }
  public ErrorCodeException(System.Exception a,int b,string c):base(c,a) {
    this.code=b;
  }
  public ErrorCodeException(int a,string b):this(null,a,b) {}
  /// <summary>
  /// With only a message, the code is 0 and there is no inner exception.
  /// </summary>
  public ErrorCodeException(string a):this(0,a) {}
  public ErrorCodeException(System.Exception a,string b):this(a,ErrorCodeException.CodeOf(a),b) {}
  /// <summary>
  /// The chain runs from here to the (Exception, string) overload, which adds CodeOf, and then to
  /// the main constructor, which keeps the original as InnerException.
  /// </summary>
  public ErrorCodeException(System.Exception a):this(a,ErrorCodeException.TextOf(a)) {}
  public int GetCode() {
    return this.code;
  }
  public string GetText() {
    return this.Message;
  }
}
internal sealed partial class ScriptAttribute:AttributeBase {
  internal string localName;
  internal string namespaceUri;
  internal string prefix;
  internal string attributeValue;
  public ScriptAttribute(string a,string b,string e,string g) {
    this.localName=a;
    this.namespaceUri=b;
    this.prefix=e;
    this.attributeValue=g;
  }
  public ScriptAttribute() {
    this.localName="";
    this.namespaceUri="";
    this.prefix="";
    this.attributeValue="";
  }
  public string GetLocalName() {
    return this.localName;
  }
  public string GetPrefix() {
    return this.prefix;
  }
  public string GetValue() {
    return this.attributeValue;
  }
  /// <summary>
  /// A colon after the first character means a qualified name. For example, "api:code" matches
  /// prefix "api" with local name "code", while ":x" and "code" are compared with the local name
  /// alone.
  /// </summary>
  public bool Matches(string a) {
    if(a.IndexOf(':')>0) {
      return a.Equals(this.prefix+":"+this.localName);
    }
    else {
      return a.Equals(this.localName);
    }
  }
  /// <summary>
  /// A string is compared through Matches; another ScriptAttribute is equal when namespace URI and
  /// local name match, whatever its prefix or value.
  /// </summary>
  public override bool Equals(object a) {
    if(a is string) {
      return this.Matches((string)a);
    }
    if(a is ScriptAttribute b) {
      return this.namespaceUri.Equals(b.namespaceUri)&&this.localName.Equals(b.localName);
    }
    return base.Equals(a);
  }
  public override int GetHashCode() {
    return base.GetHashCode();
  }
  public override string ToString() {
    var a=new TextBuilder2();
    if(this.prefix.Length>0) {
      a.nwd(this.prefix+":");
    }
    // Single quotes are used when the value contains a double quote after its first character;
    // otherwise double quotes are used.
    var b=this.attributeValue.IndexOf('"')>0?'\'':'"';
    a.nwd(this.localName+"="+b.ToString()+this.attributeValue+b.ToString());
    return a.ToString();
  }
  public override object Clone() {
    // MemberwiseClone is a shallow copy, and all four fields are strings.
    return this.MemberwiseClone();
  }
}
}
