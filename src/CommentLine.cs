using System;
using System.Text;

namespace EE
{
    /// <summary>
    /// Entity which represents a simple line of comment.
    /// </summary>
    public class CommentLine : Entity
    {
        /// <summary>
        /// Name of the comment.
        /// </summary>
        public override string Name
        {
            get { return ""; }
            set { base.Name = ""; }
        }
        /// <summary>
        /// Value of the comment.
        /// </summary>
        public override string Value
        {
            get { return base.Value; }
            set { base.Value = value; }
        }

        /// <summary>
        /// Create a comment line to be parsed.
        /// </summary>
        /// <param name="file">File.</param>
        /// <param name="text">Comment text.</param>
        public CommentLine(File file, string text) : base(file)
        {
            // Surrounding whitespace is trimmed; ToString adds back a "# " prefix, so text "a" is
            // written "# a".
            Value = text.Trim();
        }

        /// <summary>
        /// Method for passing our entity and all of it's subnodes into output as text.
        /// </summary>
        /// <param name="output">Output stream.</param>
        internal override void GetString(StringBuilder output)
        {
            output.Append(ToString());
        }
                
        /// <summary>
        /// Create only the formatted representation of a comment.
        /// </summary>
        /// <returns>Formatted comment.</returns>
        public override string ToString()
        {
            return "# " + Value;
        }

        /// <summary>
        /// Check if entity equals another.
        /// </summary>
        /// <param name="other">Other entity.</param>
        /// <returns>True if they are the same, false otherwise.</returns>
        public override bool Equals(Entity other)
        {
            if (other is CommentLine)
            {
                CommentLine comment = other as CommentLine;
                // Only the text is compared, so identical comment lines count as duplicates.
                return Value == comment.Value;
            }
            return false;
        }
    }
}
