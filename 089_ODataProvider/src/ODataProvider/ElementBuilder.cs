namespace ODataProvider
{

    /// <summary>
    ///     Represents a container in which any number of named object instances may be added.
    /// </summary>
    internal sealed class ElementBuilder
    {
        /// <summary>
        ///  * Indicates an object that may only be added once.
        ///     
        /// </summary>
        public static int StateNone = 0;

        /// <summary>
        ///  * Indicates an object that may be added multiple times, and must be rendered as a named array.
        ///     
        /// </summary>
        public static int StateValue = 1;

        /// <summary>
        ///  * Indicates an object that may be added multiple times, but may be rendered as a simple list.
        ///     
        /// </summary>
        public static int StateObject = 2;

        private JsonNode currentNode;

        /// <summary>
        ///  * The object name.
        ///     
        /// </summary>
        private string name = "";

        private int state = StateValue;

        /// <summary>
        ///  * Indicates whether the object is currently closed.
        ///     
        /// </summary>
        private bool closed = true;

        /// <summary>
        ///  * Indicates whether an object is to be rendered literally.
        ///     
        /// </summary>
        private bool literal = true;

        /// <summary>
        /// * Indicates whether an empty array or object is to be suppressed.
        ///     
        ///     
        /// </summary>
        private bool suppressEmpty = true;

        public ElementBuilder(string b, bool e, bool n)
        {
            name = b;
            literal = e;
            suppressEmpty = n;
        }

        public string GetValue()
        {
            return name;
        }

        public bool HasNoValue()
        {
            // The builder is empty when no node is open, or after the root node has been closed.
            return closed;
        }

        public override string ToString()
        {
            SqlStringBuilder sw = new SqlStringBuilder();
            currentNode.WriteJson("", sw, literal);
            // A two-character output can only be an empty array or object, and that is dropped
            // when suppression is on.
            if (suppressEmpty && sw.W() == 2)
            {
                if (sw.N(0) == '[' && sw.N(1) == ']')
                {
                    return "";
                }
                if (sw.N(0) == '{' && sw.N(1) == '}')
                {
                    return "";
                }
            }
            return sw.ToString();
        }

        public void Finish()
        {
            // Only the children are cleared; the root node stays, so name and kind remain set.
            currentNode.ClearChildren();
        }

        public void OpenProperty(string key)
        {
            if (currentNode == null)
            {
                // The first property makes an array root and marks the builder as a named array.
                currentNode = new JsonNode(NodeCodes.CodeArray);
                this.state = StateValue;
            }
            else
            {
                JsonNode jsonWriter = new JsonNode(NodeCodes.CodeArray);
                jsonWriter.SetParent(currentNode);
                currentNode.AddChild(jsonWriter);
                currentNode = jsonWriter;
            }
            currentNode.SetName(key);
            closed = false;
        }

        public void CloseProperty()
        {
            // Closing the root does not discard it; the builder is only marked closed.
            if (currentNode.GetParent() != null)
            {
                currentNode = currentNode.GetParent();
            }
            else
            {
                closed = true;
            }
        }

        public void OpenObject(string key)
        {
            if (currentNode == null)
            {
                currentNode = new JsonNode(NodeCodes.CodeObject);
                this.state = StateNone;
            }
            else
            {
                // An object opened directly under an array root switches the state to a simple
                // list.
                if (currentNode.GetParent() == null && currentNode.GetKind() == NodeCodes.CodeArray)
                {
                    this.state = StateObject;
                }
                JsonNode jsonWriter = new JsonNode(NodeCodes.CodeObject);
                jsonWriter.SetParent(currentNode);
                currentNode.AddChild(jsonWriter);
                currentNode = jsonWriter;
            }
            currentNode.SetName(key);
            closed = false;
        }

        public void CloseObject()
        {
            if (currentNode.GetParent() != null)
            {
                currentNode = currentNode.GetParent();
            }
            else
            {
                closed = true;
            }
        }

        public void AddLeaf(string str, string str2)
        {
            // The leaf is added to the current node, so an Open call must come first or there is
            // no node to add to.
            JsonNode jsonWriter = new JsonNode(NodeCodes.CodeEmpty, str, str2);
            currentNode.AddChild(jsonWriter);
        }
    }
}
