using System;
using System.Collections.Generic;
using System.Text;

using System.Windows.Forms;

namespace EE
{
    /// <summary>
    /// Base class for all entities in EE library.
    /// </summary>
    public abstract class Entity
    {
        /// <summary>
        /// Reference to container which contains this node.
        /// </summary>
        public Container Parent { get; protected internal set; }

        /// <summary>
        /// Depth represents how deep in the tree hierarchy is this entity.
        /// </summary>
        public int Depth { get; protected internal set; }

        /// <summary>
        /// Parsed file for user to be able to save in the end.
        /// </summary>
        public File File { get; private set; }
        
        /// <summary>
        /// Name of the entity.
        /// </summary>
        protected string name;
        
        /// <summary>
        /// Name of the entity.
        /// </summary>
        public virtual string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Value of this entity.
        /// </summary>
        protected string value;

        /// <summary>
        /// Value of this entity.
        /// </summary>
        public virtual string Value
        {
            get { return value; }
            set { this.value = value; }
        }

        /// <summary>
        /// Create an entity.
        /// </summary>
        /// <param name="file">File.</param>
        public Entity(File file)
        {
            File = file;
        }

        /// <summary>
        /// Create an entity.
        /// </summary>
        public Entity()
        {
            File = null;
        }
        
        /// <summary>
        /// "Serialize" entity and all of it's subnodes into text.
        /// </summary>
        /// <returns>Text.</returns>
        public string ConvertToText()
        {
            // Output is built in one buffer; subnodes write into it directly so nested containers
            // never allocate intermediate strings.
            StringBuilder output = new StringBuilder();
            // A container with negative depth is treated as the file root: only its subnodes are
            // written, each followed by a line break, with no braces or name of its own.
            if (Depth < 0 && this is Container)
            {
                for (int i = 0; i < ((Container)this).Subnodes.Count; i++)
                {
                    ((Container)this).Subnodes[i].GetString(output);
                    output.AppendLine();
                }
                return output.ToString();
            }
            // Any other entity writes itself, including its own subnodes where it has them.
            GetString(output);
            return output.ToString();
        }

        /// <summary>
        /// Method for passing our entity and all of it's subnodes into output as text.
        /// </summary>
        /// <param name="output">Output stream.</param>
        internal abstract void GetString(StringBuilder output);

        /// <summary>
        /// Create a tree.
        /// </summary>
        /// <returns>New tree node.</returns>
        public TreeNode CreateTree()
        {
            // The node label is the entity's ToString, so the tree shows the same one-line form
            // used when writing text.
            TreeNode node = new TreeNode(ToString());
            
            if (this is Container)
            {
                // Subnodes build their own nodes recursively, so the whole subtree is added in one
                // call.
                node.Nodes.AddRange(((Container)this).Subnodes.CreateTree());
            }

            return node;
        }

        /// <summary>
        /// Checks if entity has anything above it.
        /// </summary>
        /// <returns>True if it does, false otherwise.</returns>
        public bool HasAParent()
        {
            Container container = Parent;
            if (container == null)
                return false;

            return true;
        }

        /// <summary>
        /// Checks if entity has something above it.
        /// </summary>
        /// <param name="name">Name of an entity.</param>
        /// <returns>True if it does, false otherwise.</returns>
        public bool HasAParent(string name)
        {
            Container container = Parent;
            if (container == null)
                return false;

            // Only the direct parent is compared; a match further up returns false here.
            return container.Name == name;
        }

        /// <summary>
        /// Check if an entity has a parent.
        /// </summary>
        /// <param name="name">Name of entity.</param>
        /// <param name="levels">How many levels should we go up.</param>
        /// <returns>True if it does, false otherwise.</returns>
        public bool HasAParent(string name, int levels)
        {
            // With levels of 1 or less the loop is skipped and only the direct parent is compared;
            // levels 3 checks the grandparent's parent.
            Container container = Parent;
            for (int i = 1; i < levels; i++)
            {
                if (container == null)
                    return false;

                // Climbing stops with false as soon as the root is passed, so a too large level
                // count never throws.
                container = container.Parent;
            }

            if (container == null)
                return false;
            
            return container.Name == name;
        }

        /// <summary>
        /// Checks if an entity has a sibling.
        /// </summary>
        /// <returns>True if it has, false otherwise.</returns>
        public bool HasASibling()
        {
            Container container = Parent;
            if (container == null)
                return false;
            
            // The count includes this entity itself, so more than one means at least one other
            // subnode.
            return container.Subnodes.Count > 1;
        }

        /// <summary>
        /// Checks if entity has a sibling.
        /// </summary>
        /// <param name="name">Name of the sibling.</param>
        /// <returns>True if it has, false otherwise.</returns>
        public bool HasASibling(string name)
        {
            Container container = Parent;
            if (container == null)
                return false;
            
            // This entity itself is skipped, so only another subnode of the parent matches.
            foreach (Entity entity in container.Subnodes)
                if (entity != this && entity.Name == name)
                    return true;
            return false;
        }

        /// <summary>
        /// Checks if entity has a sibling.
        /// </summary>
        /// <param name="name">Name of the sibling (attribute).</param>
        /// <param name="value">Value of the sibling (attribute).</param>
        /// <returns>True if it has, false otherwise.</returns>
        public bool HasASibling(string name, string value)
        {
            Container container = Parent;
            if (container == null)
                return false;
            
            foreach (Entity entity in container.Subnodes)
                if (entity != this && entity.Name == name && entity.Value == value)
                    return true;
            return false;
        }

        /// <summary>
        /// Check if entity is a container.
        /// </summary>
        /// <returns>True if it is, false otherwise.</returns>
        public bool IsContainer()
        {
            return (this as Container) != null;
        }

        /// <summary>
        /// Check if entity is a container with specified name.
        /// </summary>
        /// <param name="name">Name to check for.</param>
        /// <returns>True if it does, false otherwise.</returns>
        public bool IsContainer(string name)
        {
            return (this as Container) != null && Name == name;
        }

        /// <summary>
        /// Check if entity is an attribute.
        /// </summary>
        /// <returns>True if it is, false otherwise.</returns>
        public bool IsAttribute()
        {
            return (this as Attribute) != null;
        }

        /// <summary>
        /// Check if entity is an attribute with specified name.
        /// </summary>
        /// <param name="name">Name to check for.</param>
        /// <returns>True if it does, false otherwise.</returns>
        public bool IsAttribute(string name)
        {
            return (this as Attribute) != null && Name == name;
        }

        /// <summary>
        /// Check if entity is an attribute with specified name and value.
        /// </summary>
        /// <param name="name">Name to check for.</param>
        /// <param name="value">Value to check for.</param>
        /// <returns>True if it does, false otherwise.</returns>
        public bool IsAttribute(string name, string value)
        {
            return (this as Attribute) != null && Name == name && Value == value;
        }

        /// <summary>
        /// Check if entity is an entry.
        /// </summary>
        /// <returns>True if it does, false otherwise.</returns>
        public bool IsEntry()
        {
            return (this as Entry) != null;
        }

        /// <summary>
        /// Check if entity is an entry with specific value.
        /// </summary>
        /// <param name="text">Value to search for.</param>
        /// <returns>True if it does, false otherwise.</returns>
        public bool IsEntry(string text)
        {
            return (this as Entry) != null && Value == text;
        }

        /// <summary>
        /// Check if entity has a comment.
        /// </summary>
        /// <returns>True if it has, false otherwise.</returns>
        public bool HasAComment()
        {
            // A comment line is itself a comment; whitespace never carries one.
            if (this is CommentLine)
                return true;
            if (this is WhiteSpace)
                return false;

            Container container = this as Container;
            // Comment is compared with the empty string, so a null comment counts as present.
            if (container != null && container.Comment != "")
                return true;

            Attribute attr = this as Attribute;
            if (attr != null && attr.Comment != "")
                return true;
            
            Entry entry = this as Entry;
            if (entry != null && entry.Comment != "")
                return true;

            return false;
        }
        
        /// <summary>
        /// Discard entity from its parent if it has one.
        /// </summary>
        public void Discard()
        {
            Container container = Parent;
            if (container == null)
                return;

            // Removal goes through Subnodes.Remove, which matches by Equals, so an equal sibling
            // earlier in the list may be removed instead of this instance.
            container.Subnodes.Remove(this);
        }

        /// <summary>
        /// Check if entity equals another.
        /// </summary>
        /// <param name="other">Other entity.</param>
        /// <returns>True if they are the same, false otherwise.</returns>
        public abstract bool Equals(Entity other);
    }
}
