/*
 * Runs its child handlers as a protected block, with exception processors and at most one finally
 * element, both gathered by Visit during parsing. A ProviderException from a child, or any other
 * exception wrapped as a "system" ProviderException, is offered to the processors in visit order,
 * and it is rethrown if none reports it caught. The finally element runs before any error leaves.
 * WriteTry emits the same structure as try, catch and finally source text.
 */
using System;

namespace DataAccess {
  internal sealed class TryElement : IQueryHandler, IVisitor {
    internal static ElementDefinition TryDefinition = new ElementDefinition("try", "mirorel:try", "api:try", "arc:try", new string[]{});
    private string name;
    private ObjectList handlers;
    private ParseNode node;
    private FinallyElement finallyElement;
    public TryElement(ParseNode parseNode) {
      node = parseNode;
      name = TryDefinition.Y(parseNode);
      handlers = new ObjectList();
      // Any attribute is a parse error, while a node whose attribute collection is null is
      // accepted.
      if (parseNode.X != null && parseNode.X.f() != 0) {
        throw new FormatterError(GetHandlerName(), GetHandlerName() + " should not have any attributes.", node);
      }
    }
    public void HandleQuery(ExecutionContext context) {
      context.xj(node.L);
      context.p(this);
      try {
        try {
          DictionaryEnumerator children = node.l().C();
          while (children.XtN()) {
            ParseNode child = (ParseNode) children.XtX();
            // Children whose jve is null are skipped. A jve that is not an IQueryHandler makes the
            // cast throw, and that exception is wrapped and handled like any other.
            IQueryHandler handler = (IQueryHandler) child.jve;
            if (handler != null) {
              handler.HandleQuery(context);
            }
          }
        }
        catch (ProviderException providerError) {
          HandleException(providerError, context);
        }
        catch (Exception ex) {
          ProviderException error = new ProviderException("system", ErrorFormatter.a(ex));
          HandleException(error, context);
        }
        finally {
          // Runs after the processors, even when HandleException rethrows; an exception from the
          // finally element replaces any pending one.
          if (finallyElement != null) {
            finallyElement.HandleQuery(context);
          }
        }
      }
      catch (ProviderException outerError) {
        // Reports errors that escape both the processors and the finally element, then rethrows
        // them; context.C runs last in every case.
        context.D(this, outerError);
        throw;
      }
      finally {
        context.C(this);
      }
    }
    private void HandleException(ProviderException error, ExecutionContext context) {
      bool caught = false;
      // Each processor gets x(error), then XtB(context), then D() decides, and the first true
      // result stops the loop. Example: with processors A and B where only B returns true, both
      // run and the error is swallowed. With no processors, the error is always rethrown.
      for (int i = 0; i < handlers.f(); i++) {
        IExceptionProcessor processor = (IExceptionProcessor) handlers.h(i);
        processor.x(error);
        processor.XtB(context);
        if (caught = processor.D()) {
          break;
        }
      }
      if (!caught) {
        throw error;
      }
    }
    public void Visit(ParseNode child) {
      if (child.jve is IExceptionProcessor) {
        // Processor and finally children are passed to node.a and kept here; Visit does nothing
        // with other children.
        node.a(child);
        handlers.x(child.jve);
      }
      else if (child.jve is FinallyElement) {
        if (finallyElement == null) {
          finallyElement = (FinallyElement) child.jve;
        }
        else {
          // A second finally element is a parse error.
          throw new FormatterError(ElementDefinition.D(GetHandlerName(), "script"), ElementDefinition.D(GetHandlerName(), "finally") + " can not be repeated within a " + ElementDefinition.D(GetHandlerName(), "script") + " section.", node);
        }
        node.a(child);
      }
    }
    public string GetHandlerName() {
      return name;
    }
    public void HandleCommand(CodeEmitter emitter) {
      if (emitter is CodeEmitter2) {
        WriteTry((CodeEmitter2) emitter);
      }
      else {
        emitter.p(GetHandlerName());
      }
    }
    private void WriteTry(CodeEmitter2 writer) {
      writer.q(GetHandlerName()).b();
      writer.E("try {").b().p();
      var children = node.l().C();
      while (children.XtN()) {
        ParseNode child = (ParseNode) children.XtX();
        IQueryHandler handler = (IQueryHandler) child.jve;
        if (handler != null) {
          handler.HandleCommand(writer);
        }
      }
      writer.x().E("} catch(Exception ex) {").b().p();
      string exceptionVar = writer.i("exr");
      writer.E("MIRORELException " + exceptionVar + " = null").E();
      writer.E("if (ex instanceof MIRORELException) " + exceptionVar + " = (MIRORELException) ex").E();
      writer.E("else " + exceptionVar + " = new MIRORELException(\"system\",ex./*@*/getMessage()/*@*//*#Message#*/)").E().b();
      writer.E("boolean ").E(writer.i("caughtEx")).E(" = false").E();
      // With no processors, the emitted catch block only rethrows, since the emitted flag stays
      // false.
      if (handlers.f() > 0) {
        for (int i = 0; i < handlers.f(); i++) {
          ((IExceptionProcessor) handlers.h(i)).HandleCommand(writer);
        }
      }
      writer.E("if(!").E(((CodeEmitter) writer).a("caughtEx")).E(") throw ").E(((CodeEmitter) writer).a("exr")).E();
      writer.V("caughtEx");
      writer.V("exr");
      writer.x().E("} finally {").b().p();
      if (finallyElement != null) {
        finallyElement.HandleCommand(writer);
      }
      writer.x().E("}").b();
    }
  }
}
