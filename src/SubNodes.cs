using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace EE
{
    /// <summary>
    /// Entity subnode list.
    /// </summary>
    public class Subnodes : IList<Entity>
    {
        List<Entity> subnodes = new List<Entity>();
        Container container;

        /// <summary>
        /// Create subnode list.
        /// </summary>
        /// <param name="container">Container which holds this subnodelist.</param>
        public Subnodes(Container container)
        {
            this.container = container;
        }

        /// <summary>
        /// Get entity at position.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <returns>Entity.</returns>
        public Entity this[int index]
        {
            get
            {
                return subnodes[index];
            }
            set
            {
                subnodes[index] = value;
            }
        }

        /// <summary>
        /// Add a subnode.
        /// </summary>
        /// <param name="subnode">Subenode to add.</param>
        public void Add(Entity subnode)
        {
            // Adding reparents the entity and sets its depth one below the container; the entity
            // is not removed from any former parent.
            subnode.Parent = container;
            subnode.Depth = container.Depth + 1;
            subnodes.Add(subnode);
        }

        /// <summary>
        /// Remove a subnode.
        /// </summary>
        /// <param name="subnode">Subnode to remove.</param>
        /// <returns>True on success, false on fail.</returns>
        public bool Remove(Entity subnode)
        {
            for (int n = 0; n < subnodes.Count; n++)
            {
                // Matching is by Equals, not reference, so the first equal entity is removed.
                if (subnodes[n].Equals(subnode))
                {
                    // Parent and depth are cleared on the entity taken out of the list, which may
                    // differ from the passed one.
                    RemoveAt(n);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Remove a subnode at index.
        /// </summary>
        /// <param name="index">Index.</param>
        public void RemoveAt(int index)
        {
            // An index out of range is ignored instead of throwing.
            if (index < 0 || index >= subnodes.Count)
                return;

            subnodes[index].Parent = null;
            subnodes[index].Depth = -1;
            subnodes.RemoveAt(index);
        }

        /// <summary>
        /// Number of subnodes.
        /// </summary>
        public int Count
        {
            get { return subnodes.Count; }
        }
        
        /// <summary>
        /// List of all decendants.
        /// </summary>
        /// <returns>All decendants.</returns>
        public List<Entity> List()
        {
            List<Entity> list = new List<Entity>();
            for (int i = 0; i < subnodes.Count; i++)
            {
                list.Add(subnodes[i]);
                if (subnodes[i] is Container)
                {
                    // Descendants come in pre-order: each container directly followed by all its
                    // contents.
                    list.AddRange((subnodes[i] as Container).Subnodes.List());
                }
            }
            return list;
        }

        /// <summary>
        /// Find an attribute entity with name.
        /// </summary>
        /// <param name="name">Name to search by.</param>
        /// <returns>Attribute entity or null.</returns>
        public Attribute GetAttributeByName(string name)
        {
            for (int i = 0; i < subnodes.Count; i++)
            {
                // Both names are trimmed before comparing, and the first match wins.
                if (subnodes[i] is Attribute && subnodes[i].Name.Trim() == name.Trim())
                    return subnodes[i] as Attribute;
            }
            return null;
        }
        
        /// <summary>
        /// Find an container entity with name.
        /// </summary>
        /// <param name="name">Name to search by.</param>
        /// <returns>Container entity or null.</returns>
        public Container GetContainerByName(string name)
        {
            for (int i = 0; i < subnodes.Count; i++)
            {
                if (subnodes[i] is Container && subnodes[i].Name.Trim() == name.Trim())
                    return subnodes[i] as Container;
            }
            return null;
        }
        
        /// <summary>
        /// Remove duplicates.
        /// </summary>
        public void RemoveDuplicates()
        {
            // Remove duplicated.
            for (int i = 0; i < subnodes.Count; i++)
            {
                // The inner loop runs backwards so removing at j does not shift indexes still to
                // be visited; the first occurrence is kept.
                for (int j = subnodes.Count - 1; j > i; j--)
                {
                    if (subnodes[j].Equals(subnodes[i]))
                    {
                        RemoveAt(j);
                    }
                }
            }
        }
        /// <summary>
        /// Sort by length.
        /// </summary>
        public void Sort()
        {
            // The order is by key length first, then ordinal-culture string compare; see Compare.
            subnodes.Sort(Compare);
        }

        /// <summary>
        /// Sort by length.
        /// </summary>
        /// <param name="x">X item.</param>
        /// <param name="y">Y item.</param>
        /// <returns>Comparison result.</returns>
        private static int Compare(Entity x, Entity y)
        {
            if (x == null)
            {
                if (y == null)
                    return 0;
                else
                    return -1;
            }
            else
            {
                if (y == null)
                    return 1;
            }

            // The key is name plus value for attributes, name for containers and value for
            // entries; any other kind sorts with an empty key, so before the rest.
            string strx = "";
            if (x is Attribute)
            {
                strx = x.Name + x.Value;
            }
            if (x is Container)
            {
                strx = x.Name;
            }
            if (x is Entry)
            {
                strx = x.Value;
            }

            string stry = "";
            if (y is Attribute)
            {
                stry = y.Name + y.Value;
            }
            if (y is Container)
            {
                stry = y.Name;
            }
            if (y is Entry)
            {
                stry = y.Value;
            }

            // Shorter keys come first; "b9" sorts before "a10" since length 2 is less than 3.
            int retValx = strx.Length.CompareTo(stry.Length);
            if (retValx != 0)
                return retValx;
            return strx.CompareTo(stry);
        }
        
        /// <summary>
        /// Creates a generic tree from our list of entities.
        /// </summary>
        /// <returns></returns>
        public TreeNode[] CreateTree()
        {
            List<TreeNode> nodes = new List<TreeNode>();

            foreach (Entity entity in subnodes)
            {
                nodes.Add(entity.CreateTree());
            }

            return nodes.ToArray();
        }

        /// <summary>
        /// Get index of an entity.
        /// </summary>
        /// <param name="item">An entity.</param>
        /// <returns>Index or -1.</returns>
        public int IndexOf(Entity item)
        {
            for (int i = 0; i < subnodes.Count; i++)
            {
                // Lookup uses Equals, so an equal but different entity returns the index of the
                // first match.
                if (subnodes[i].Equals(item))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Insert an entity at index.
        /// </summary>
        /// <param name="index">Index</param>
        /// <param name="item">Entity.</param>
        public void Insert(int index, Entity item)
        {
            // Inserting sets parent and depth as Add does.
            item.Parent = container;
            item.Depth = container.Depth + 1;
            subnodes.Insert(index, item);
        }
        
        /// <summary>
        /// Clear our subnode list.
        /// </summary>
        public void Clear()
        {
            // Cleared entities keep their parent and depth values.
            subnodes.Clear();
        }

        /// <summary>
        /// Check if we contain an entity.
        /// </summary>
        /// <param name="item">An entity.</param>
        /// <returns>True if we do, false otherwise.</returns>
        public bool Contains(Entity item)
        {
            // Contains uses the list's default comparison, not the Equals(Entity) overload used by
            // IndexOf and Remove.
            return subnodes.Contains(item);
        }

        /// <summary>
        /// Copy subnodes.
        /// </summary>
        /// <param name="array">Array to copy to.</param>
        /// <param name="arrayIndex">Index to start at.</param>
        public void CopyTo(Entity[] array, int arrayIndex)
        {
            subnodes.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// IsReadOnly property.
        /// </summary>
        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Implement IEnumerable interface.
        /// </summary>
        /// <returns></returns>
        public IEnumerator<Entity> GetEnumerator()
        {
            return subnodes.GetEnumerator();
        }

        /// <summary>
        /// Implement IEnumerable interface.
        /// </summary>
        /// <returns></returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return subnodes.GetEnumerator();
        }
    }
}
