/*
 * Models one node of a tree of element paths, holding a name, a parent link, a row of collected
 * values and an ordered list of children. A node below the root switches to grouped once a child
 * arrives whose name differs from the previous child's, e.g. children b, b, c. Detach drops the
 * parent link and the children once the node has been flattened.
 */
using System;

namespace ODataProvider {
	internal sealed class PathNode {
		private PathNode parent;
		private bool grouped;
		private String name = "";
		private ObjectList values = new ObjectList();
		private ItemList<PathNode> children = new ItemList<PathNode>();
		public PathNode() {
		}
		public String GetName() {
			return name;
		}
		public void SetName(String value) {
			name = value;
		}
		public PathNode GetParent() {
			return parent;
		}
		public void SetParent(PathNode value) {
			parent = value;
		}
		public ItemList<PathNode> GetChildren() {
			return children;
		}
		public void AddChild(PathNode child) {
			if (parent != null && !grouped) {
				int count = this.GetChildren().y();
				if (count > 0 && !this.GetChildren().C(count - 1).GetName().Equals(child.GetName())) {
					SetGrouped(true);
				}
			}
			children.Add(child);
		}
		public ObjectList GetValues() {
			return values;
		}
		public void SetGrouped(bool value) {
			grouped = value;
		}
		public bool IsGrouped() {
			return grouped;
		}
		public void Detach() {
			parent = null;
			children.Clear();
		}
	}
}
