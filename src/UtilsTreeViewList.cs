/*
 * Static helpers for a WinForms TreeView: a depth-first, pre-order walk, moving a node one slot
 * among its siblings, and lookups for the top ancestor, the deepest level under a node, and the
 * first or last sibling. For the walk, call Tree_GetFirstNode, then pass each result to
 * Tree_GetNextNode until it returns null. No state is shared between calls.
 */
using System;
using System.Windows.Forms;

namespace TelroVex
{
    /// <summary>
    /// Набор методов для работы с контролом TreeView
    /// </summary>
    public static class UtilsTreeViewList
    {
        #region Trees

        public static TreeNode Tree_GetFirstNode(TreeView Tree)
        {
            TreeNode first = null;
            // An empty tree gives null, so a walk over it ends at once.
            if (Tree.Nodes.Count > 0)
            {
                first = Tree.Nodes[0];
            }
            return first;
        }

        public static TreeNode Tree_GetNextNode(TreeNode Node)
        {
            TreeNode next;
            // Children come before siblings, which makes the walk pre-order.
            if (Node.Nodes.Count > 0)
            {
                next = Node.Nodes[0];
                return next;
            }
            next = Node.NextNode;
            if (next == null)
            {
                // Climb the ancestors until one has a next sibling. If none has one, next stays
                // null and the walk ends, for example after the last child of the last root node.
                while (Node.Parent != null)
                {
                    next = Node.Parent.NextNode;
                    if (next != null)
                    {
                        break;
                    }
                    Node = Node.Parent;
                }
            }
            return next;
        }

        public static void MoveUp(this TreeNode node)
        {
            var parentNode = node.Parent;
            var tree = node.TreeView;
            if (parentNode != null)
            {
                int index = parentNode.Nodes.IndexOf(node);
                if (index > 0) // not the first node
                {
                    // Removing the node first only shifts the items after it, so index - 1 still
                    // names the previous sibling. For example, a node at index 2 is removed and
                    // reinserted at 1.
                    parentNode.Nodes.RemoveAt(index);
                    parentNode.Nodes.Insert(index - 1, node);
                }
            }
            else if (tree != null && tree.Nodes.Contains(node)) //root node
            {
                int index = tree.Nodes.IndexOf(node);
                if (index > 0) // not the first node
                {
                    tree.Nodes.RemoveAt(index);
                    tree.Nodes.Insert(index - 1, node);
                }
            }
        }

        public static void MoveDown(this TreeNode node)
        {
            var parentNode = node.Parent;
            var tree = node.TreeView;
            if (parentNode != null) // not a root node
            {
                int index = parentNode.Nodes.IndexOf(node);
                if (index < (parentNode.Nodes.Count - 1)) // not the last node
                {
                    // After the removal the count drops by one, and index + 1 is at most that new
                    // count, so the insert is valid. For example, with 3 children a node at index
                    // 0 moves to index 1.
                    parentNode.Nodes.RemoveAt(index);
                    parentNode.Nodes.Insert(index + 1, node);
                }
            }
            else if (tree != null && tree.Nodes.Contains(node)) // root node
            {
                int index = tree.Nodes.IndexOf(node);
                if (index < (tree.Nodes.Count - 1)) // not the last node
                {
                    tree.Nodes.RemoveAt(index);
                    tree.Nodes.Insert(index + 1, node);
                }
            }
        }

        public static TreeNode GetTopNode (TreeNode Node) // Получить корневой узел
        {
            var _node = Node;
            while (_node.Parent != null)
                _node = _node.Parent;
            return _node;
        }

        public static int GetMaxChildrensLevel(TreeNode Node) // Получить уровень вложенности "самого внизу"
        {
            // Level counts from the tree's roots, so the result is an absolute depth that includes
            // Node's own level. A root node with a grandchild gives 2.
            int result = 0;
            if (Node.Level > result)
            {
                result = Node.Level;
            }
            foreach (TreeNode node in Node.Nodes)
            {
                int _result = GetMaxChildrensLevel(node);
                if (_result > result)
                {
                    result = _result;
                }
            }
            return result;
        }

        public static TreeNode GetFirstSiblingNode(TreeNode Node) // Получить первый узел в ветви
        {
            var _node = Node;
            while (_node.PrevNode != null)
                _node = _node.PrevNode;
            return _node;
        }

        public static TreeNode GetLastSiblingNode(TreeNode Node) // Получить последний узел в ветви
        {
            var _node = Node;
            while (_node.NextNode != null)
                _node = _node.NextNode;
            return _node;
        }

        #endregion
    }
}
