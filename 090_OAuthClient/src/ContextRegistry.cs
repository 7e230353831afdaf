/*
 * Builds the keyword object for one parsed script element. Create tests the element's name against
 * each keyword class's KeywordInfo in a fixed order and constructs the first match with the node.
 * It stores the result in node.Q, then hands the node to the keyword of node.H() when that keyword
 * is an IExecutable. Keyword constructors may call Create themselves, as ExecLastKeyword does for
 * node.H(), so a keyword can be built while its child is being created. The Q check at the top
 * keeps each node from getting a second object.
 */
namespace OAuthClient {
    using MelmeTro;

    internal sealed partial class ContextRegistry {
        public static KeywordBase Create(ElementNode node) {
            KeywordBase keyword = null;
            // Matches is tested with node.c(), while the prefix check below reads node.r(), so the
            // error message quotes c() or r() depending on which test fails.
            string name = node.c();
            // A node whose Q is already set returns null rather than its existing keyword, so
            // callers that need the object must read node.Q. This is what lets ExecLastKeyword
            // call Create on node.H() without replacing a keyword that is already there.
            if (node.Q != null) {
                return null;
            }
            // Only names with the mirorel:, api: or arc: prefix get this far; any other element throws
            // mirorel:parse.
            if (KeywordInfo.IsScriptKeyword(node.r())) {
                // The first KeywordInfo whose Matches accepts the name wins, so if two of them
                // accept the same name through an alias, the branch order decides which class is
                // built.
                if (AttributeRules.C.Matches(name)) {
                    keyword = new AttributeRules(node);
                }
                else if (ScriptValueBlock.F.Matches(name)) {
                    keyword = new ScriptValueBlock(node);
                }
                else if (SetcKeyword.A.Matches(name)) {
                    keyword = new SetcKeyword(node);
                }
                else if (SetmKeyword.jup.Matches(name)) {
                    keyword = new SetmKeyword(node);
                }
                else if (CallKeyword.CallKeywordInfo.Matches(name)) {
                    keyword = new CallKeyword(node);
                }
                else if (CheckNode.Tag.Matches(name)) {
                    keyword = new CheckNode(node);
                }
                else if (EnumElementType.c.Matches(name)) {
                    keyword = new EnumElementType(node);
                }
                else if (FirstElement.FirstKeyword.Matches(name)) {
                    keyword = new FirstElement(node);
                }
                else if (ExecLastKeyword.definition.Matches(name)) {
                    keyword = new ExecLastKeyword(node);
                }
                else if (UnsetKeyword.H.Matches(name)) {
                    keyword = new UnsetKeyword(node);
                }
                else if (RestrictKeyword.Descriptor.Matches(name)) {
                    keyword = new RestrictKeyword(node);
                }
                else if (IncludeKeyword.E.Matches(name)) {
                    keyword = new IncludeKeyword(node);
                }
                else if (IncludecKeyword.W.Matches(name)) {
                    keyword = new IncludecKeyword(node);
                }
                else if (MapKeyword.definition.Matches(name)) {
                    keyword = new MapKeyword(node);
                }
                else if (CacheElement.KeywordDefinition.Matches(name)) {
                    keyword = new CacheElement(node);
                }
                else if (ScopeRules.U.Matches(name)) {
                    keyword = new ScopeRules(node);
                }
                else if (CaseKeyword.CaseKeywordInfo.Matches(name)) {
                    keyword = new CaseKeyword(node);
                }
                else if (EnumElement.t.Matches(name)) {
                    keyword = new EnumElement(node);
                }
                else if (ElseKeyword.O.Matches(name)) {
                    keyword = new ElseKeyword(node);
                }
                else if (EqualsElement.EqualsKeyword.Matches(name)) {
                    keyword = new EqualsElement(node);
                }
                else if (ExistElement.ExistKeyword.Matches(name)) {
                    keyword = new ExistElement(node);
                }
                else if (NotExistElement.NotExistKeyword.Matches(name)) {
                    keyword = new NotExistElement(node);
                }
                else if (NotEqualsElement.NotEqualsKeyword.Matches(name)) {
                    keyword = new NotEqualsElement(node);
                }
                else if (IfElement.IfKeyword.Matches(name)) {
                    keyword = new IfElement(node);
                }
                else if (ThrowKeyword.O.Matches(name)) {
                    keyword = new ThrowKeyword(node);
                }
                else if (FinallyElement.FinallyKeyword.Matches(name)) {
                    keyword = new FinallyElement(node);
                }
                else if (ForEachElement.H.Matches(name)) {
                    keyword = new ForEachElement(node);
                }
                else if (PrintElement.V.Matches(name)) {
                    keyword = new PrintElement(node);
                }
                else if (CatchNode.Tag.Matches(name)) {
                    keyword = new CatchNode(node);
                }
                else if (byN.V.Matches(name)) {
                    keyword = new byN(node);
                }
                else if (PushKeyword.n.Matches(name)) {
                    // The same keyword becomes a CallKeyword with SetMaterialize(true) when any
                    // attribute's local name starts with "op" in any letter case; otherwise it
                    // becomes PushKeyword.
                    bool hasOperation = false;
                    AttributeEnumerator attributes = node.jpm.j();
                    while (attributes.nwb()) {
                        // For example, attributes named operation or OpName select CallKeyword,
                        // and so would any other name beginning with those letters, such as
                        // options; ToLower only affects this test, not the attribute itself.
                        if (((ScriptAttribute)attributes.nwm()).GetLocalName().ToLower().StartsWith("op")) {
                            hasOperation = true;
                            break;
                        }
                    }
                    if (hasOperation) {
                        CallKeyword call = new CallKeyword(node);
                        call.SetMaterialize(true);
                        keyword = call;
                    }
                    else {
                        keyword = new PushKeyword(node);
                    }
                }
                else if (MatchKeyword.definition.Matches(name)) {
                    keyword = new MatchKeyword(node);
                }
                else if (ContinueNode.Tag.Matches(name)) {
                    keyword = new ContinueNode(node);
                }
                else if (DefaultKeyword.w.Matches(name)) {
                    keyword = new DefaultKeyword(node);
                }
                else if (RootDirective.jtv.Matches(name)) {
                    keyword = new RootDirective(node);
                }
                else if (ImportElement.ImportKeyword.Matches(name)) {
                    keyword = new ImportElement(node);
                }
                else if (ValidateKeyword.d.Matches(name)) {
                    keyword = new ValidateKeyword(node);
                }
                else if (FeedUrls.N().ContainsKey(name)) {
                    keyword = new bye(node);
                }
                else {
                    throw new ScriptException("mirorel:parse", "Could not recognize the keyword '" + name + "'. Please verify the keyword name.", node);
                }
                // Q is set before the parent is told, so the parent's nyz already sees this node's
                // keyword, and a later Create on this node stops at the Q check.
                node.Q = keyword;
                // Nothing is registered when node.H() is null, when its keyword has not been built
                // yet, or when that keyword is not an IExecutable.
                if (node.H() != null && node.H().Q is IExecutable) {
                    ((IExecutable)node.H().Q).nyz(node);
                }
            }
            else {
                // Elements whose r() lacks one of the three prefixes end here, with the same
                // mirorel:parse code as an unknown local name.
                throw new ScriptException("mirorel:parse", "Could not recognize the keyword '" + node.r() + "'. Please verify the keyword name.", node);
            }
            return keyword;
        }
    }
}
