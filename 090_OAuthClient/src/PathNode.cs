using System;
using System.Collections;

namespace OAuthClient
{
    /// <summary>
    /// This is just a wrapper class for the not quite ridiculous number of 
    /// arraylists I used in the first version of this order.
    /// </summary>
    sealed class PathNode
    {
        /// <summary>
        ///* Contains the "descendants" of the current node*
        /// </summary>
        private ItemQueue<PathNode> children = new ItemQueue<PathNode>();

        /// <summary>
        ///* Item at current node
        /// </summary>
        private string name = ""; //identity of current node				


        /// <summary>
        ///* Container to hold the data associated at this level.
        /// </summary>
        private ItemList2 values = new ItemList2();

        /// <summary>
        ///* Our parent
        /// </summary>
        private PathNode parent;

        //bool for aggregation

        /// <summary>
        ///* Aggregation flag.
        /// </summary>
        private bool groupChildren;

        /// <summary>
        ///* Basic constructor.
        /// </summary>
        public PathNode()
        {

        }

        public string GetName()
        {
            return name;
        }

        public void SetName(string v)
        {
            name = v;
        }

        public PathNode GetParent()
        {
            return parent;
        }

        public void SetParent(PathNode p)
        {
            parent = p;
        }

        public ItemQueue<PathNode> GetChildren()
        {
            return children;
        }

        /// <summary>
        ///* Appends a node to the Queue
        /// </summary>
        public void AddChild(PathNode c)
        {
            // The root never groups. Other nodes switch to grouping for good once a child's name
            // differs from the one before it, e.g. a, a, b.
            if(parent != null && !groupChildren)
            {
                int l = GetChildren().H();
                if (l > 0)
                {
                    //if they're different, they aggregate together
                    if (!GetChildren().P(l - 1).GetName().Equals(c.GetName()))
                    {
                        SetGroupChildren(true);
                    }
                }
            }
            // The flag is set before this child is added, and a later child with a matching name
            // never clears it again.
            children.Add(c);
        }

        /// <summary>
        ///* returns the row data.
        /// </summary>
        /// <returns> Data for the current node
        ///</returns>
        public ItemList2 GetValues()
        {
            return values;
        }

        public void SetGroupChildren(bool c)
        {
            groupChildren = c;
        }

        public bool IsGroupingChildren()
        {
            return groupChildren;
        }

        /// <summary>
        ///* Removes this node from the Queue freeing the memory up for collection
        /// </summary>
        public void Reset()
        {
            // Only the links are cleared; the values list is kept, so a node reused after Reset
            // still holds its old row data.
            parent = null;
            children.Clear();
        }
    }
}
