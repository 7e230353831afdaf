/*
 * Filters the event stream of StreamingXmlWriter by a set of path rules while keeping one
 * PrefixMap scope per open element. Each start element pushes a scope built from its attributes,
 * advances every PathMatcher, and may record a matched path. Each end element pops its scope and
 * clears the record when it closes the scope that set it. Whether an event reaches RouteEvent
 * depends on matchMode and on whether a path is recorded. The lookup methods search the scope
 * stack from the inside out.
 */
using DataAccess;
using System;
namespace DataAccess {
    internal class NamespaceAwareWriter : StreamingXmlWriter {
        /// <summary>
        /// Mode 0 passes events only while matchedPath.k() is positive, mode 1 passes them only
        /// while it is zero, and mode 2 passes everything. Any other value also passes everything,
        /// and so does an empty rule set.
        /// </summary>
        private int matchMode;

        private ObjectList3 scopes = new ObjectList3();

        private ObjectList3 matchers = new ObjectList3();

        /// <summary>
        /// Set by the first accepting matcher and kept until the end event of the scope that set
        /// it. While it is set, MatchRules accepts nothing new, so a nested match does not replace
        /// it.
        /// </summary>
        ByteBuffer2 matchedPath = new ByteBuffer2();

	    ///<summary>
	    ///Creates a new instance based on the provided values. 
	    ///</summary>	
	    public NamespaceAwareWriter(object first, object second) : base(first, second) {
		    // C# runs field initializers before the base constructor, so scopes and matchers
		    // already exist when the base constructor's Finish call reaches the override below.
		    // This second call repeats that reset.
		    try {
				Finish();
			} catch (EdiException) {
			}
			
		
		    return;
	    }

	    ///<summary>
	    ///Convert a string to tagged elements
	    ///</summary>	
	    public void ParseRules(string rules) {
		    // Rules are comma separated. The old matchers are discarded first, and each piece
		    // becomes one PathMatcher kept in rule order, which decides precedence in MatchRules.
		    StringList paths = new StringList();
			AddTokens(rules, ",", paths);
			matchers.Clear();
			for( int index = 0;index < paths.Y();++index ) {
				PathMatcher matcher = new PathMatcher();
				matcher.ParsePath(paths.a(index));
				matchers.Add(matcher);
			}
		
		    return;
	    }

	    ///<summary>
	    ///Assigns matchType
	    ///</summary>	
	    public void SetMatchMode(int mode) {
		    matchMode = mode;
		
		    return;
	    }

	    ///<summary>
	    ///Get the number of elements 
	    ///</summary>	
	    public int IsAtEnd() {
		    return scopes.Count;
	    }

	    public string ResolvePrefix(string prefix) {
          InputBuffer2.l();
          if (scopes.Count > 0)
          {
            GetTopScope().TryGetAlternate(prefix, InputBuffer2);
          }
          return InputBuffer2.f();
        }

	    public string ResolveFromTop(string prefix, bool includeCurrent) {
		    InputBuffer2.l();
			// Walks from the innermost scope outward and returns the first hit, so inner
			// declarations shadow outer ones. With includeCurrent false and three scopes open,
			// only indexes 1 and 0 are searched.
			for( int index = includeCurrent ? scopes.Count - 1 : scopes.Count - 2;index >= 0;--index ) {
				if( ((PrefixMap)scopes[index]).TryGetValue(prefix, InputBuffer2) ) {
					return InputBuffer2.f();
				}
			}
			return InputBuffer2.f();
	    }

	    public string ResolveAtDepth(string prefix, int depth) {
		    InputBuffer2.l();
			// depth is a scope index, not a count; scopes from depth down to 0 are searched.
			for( int index = depth;index >= 0;--index ) {
				if( ((PrefixMap)scopes[index]).TryGetValue(prefix, InputBuffer2) ) {
					return InputBuffer2.f();
				}
			}
			return InputBuffer2.f();
	    }

	    public void CollectNamespaces(StringList names) {
		    // Skips the innermost scope and gathers from every enclosing one, innermost first.
		    for( int index = scopes.Count - 2;index >= 0;--index ) {
				((PrefixMap)scopes[index]).CollectPrimaryInto(names, true);
			}
		
		    return;
	    }

	    public PrefixMap GetTopScope() {
		    if( scopes.Count == 0 ) {
				return null;
			}
			return (PrefixMap)CollectionHelper.f(scopes);
	    }

	    public PrefixMap GetScopeAt(int index) {
		    if( scopes.Count == 0 ) {
				return null;
			}
			return (PrefixMap)scopes[index];
	    }

	    public override void Finish() {
            base.Finish();
            matchMode = 0;
            return;
	    }

	    private void CollectAttributes(StringList names, StringList values) {
		    for( int count = Attributes.Count, index = 0;index < count;++index ) {
				ByteBuffer2 name = new ByteBuffer2();
					HtmlAttribute attribute = (HtmlAttribute)Attributes[index];
					
					string prefix = attribute.V();
						string localName = attribute.C();
						string value = attribute.f();
				
				name.M(prefix);
				if( name.k() > 0 ) {
					name.x(":");
				}
				name.x(localName);
				names.f(name.f());
				values.f(value);
			}
		
		    return;
	    }

	    private void InitScope(PrefixMap scope, string label) {
		    StringList names = new StringList();
			StringList values = new StringList();
			scope.SetLabel(label);
			CollectAttributes(names, values);
			for( int index = 0;index < names.Y();++index ) {
				string name = names.a(index);
				string value = values.a(index);
				if( IsMatch(name, "") ) {
					scope.AddPrimary(name, value);
				} else {
					scope.AddAlternate(name, value);
				}
			}
		
		    return;
	    }

	    private bool MatchRules(PrefixMap scope) {
		    for( int index = 0;index < matchers.Count;++index ) {
				// Every matcher advances on every start element, before the acceptance check, so
				// each keeps its state in step even while a path is recorded. parent is null for
				// the root element.
				PrefixMap parent = scopes.Count < 2 ? null : (PrefixMap)scopes[scopes.Count - 2];
				((PathMatcher)matchers[index]).AdvanceState(parent, scope);
			}
			if( matchedPath.k() > 0 ) {
				return false;
			}
			for( int index = 0;index < matchers.Count;++index ) {
				PathMatcher matcher = (PathMatcher)matchers[index];
				if( matcher.Accepts(scope) ) {
					matchedPath.M(matcher.GetPath());
					return true;
				}
			}
			return false;
	    }

	    private bool IsFiltered() {
		    if( matchers.Count > 0 ) {
				switch( matchMode ) {
				case 2 :
					return false;
				case 1 :
					return matchedPath.k() > 0;
				case 0 :
					return matchedPath.k() == 0;
				}
			}
			return false;
	    }

	    protected internal override void DispatchEvent(int eventType, string tokenText, string value, string label, string extra) {
		    if( eventType == 1 ) {
				PrefixMap added = new PrefixMap();
				// The scope is pushed and checked before filtering is decided, so in mode 0 the
				// start tag of the matching element is itself passed on.
				scopes.Add(added);
				PrefixMap scope = GetTopScope();
				InitScope(scope, label);
				if( MatchRules(scope) ) {
					scope.SetEnabled(true);
				}
				if( !IsFiltered() ) {
					RouteEvent(eventType, tokenText, value, label, extra);
					return;
				}
				
			} else if( eventType == 2 ) {
				// The end tag is routed before matchedPath is cleared and the scope popped, so it
				// is filtered the same way as the content it closes.
				if( !IsFiltered() ) {
					RouteEvent(eventType, tokenText, value, label, extra);
				}
				// Only the scope that recorded the path is enabled, so the end of a nested element
				// does not clear a match set by its ancestor.
				if( GetTopScope().IsEnabled() ) {
					matchedPath.l();
				}
				scopes.RemoveAt(scopes.Count - 1);
				return;
			} else if( !IsFiltered() ) {
				RouteEvent(eventType, tokenText, value, label, extra);
				return;
			}
			
		
		    return;
	    }
    }
}
