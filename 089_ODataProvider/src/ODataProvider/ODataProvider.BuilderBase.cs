/*
 * Base for converters that turn a chain of nodes over a context of type T into a result of type
 * TE. The base constructor calls Initialize before the subclass constructor body runs, so
 * Initialize cannot rely on values that body assigns. Convert222 casts a node whose Vw() is null
 * to StatementNode and sends it to BuildFromStatement, and sends any other node to BuildFromChild.
 * GetResult exposes what was built.
 */
using System;

namespace ODataProvider {
   abstract class BuilderBase<TE,  T> : IConverter<TE,  T> {
      public abstract TE GetResult ();

      protected BuilderBase (T ast) {
         this.Start (ast);
      }

      private TE BuildChild (IChainNode<T> pt,  T t) {
         try {
            return BuildFromChild (pt,  t);
         }
         catch (Exception) {
            throw;
         }
      }

      protected abstract TE BuildFromChild (IChainNode<T> pt,  T ast);

      private TE BuildStatement (StatementNode<T> pt,  T ast) {
         try {
            return BuildFromStatement (pt,  ast);
         }
         catch (Exception) {
            throw;
         }
      }

      protected abstract TE BuildFromStatement (StatementNode<T> pt,  T ast);

      protected abstract void Initialize (T ast);

      private void Start (T ast) {
         Initialize (ast);
      }

      public TE Convert222 (IChainNode<T> pt,  T ast) {
         if (pt.Vw () == null)
            return BuildStatement ((StatementNode<T>)pt,  ast);
         else if (pt != null)
            return BuildChild (pt,  ast);
        
         return default(TE);
      }
   }
}
