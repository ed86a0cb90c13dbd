using System;
using System.Text;

namespace EE
{
    /// <summary>
    /// Entity which represents a simple value definition in chronicles.
    /// </summary>
    public class Entry : Entity
    {
        /// <summary>
        /// Defines if an entry was in quotes or not.
        /// </summary>
        private bool quoted;

        /// <summary>
        /// Name of the entry.
        /// </summary>
        public override string Name
        {
            // An entry has no name; reads always return empty and writes store empty.
            get { return ""; }
            set { base.Name = ""; }
        }

        /// <summary>
        /// Value of the entry.
        /// </summary>
        public override string Value
        {
            get { return value; }
            set { this.value = value; }
        }

        /// <summary>
        /// Entity comment.
        /// </summary>
        public string Comment { get; set; }
        
        /// <summary>
        /// Create an entry to be parsed.
        /// </summary>
        /// <param name="file">File.</param>
        /// <param name="text">Entry text.</param>
        /// <param name="comment">Entity comment.</param>
        /// <param name="quoted">Set to true if value was inline with quotes.</param>
        internal Entry(File file, string text, string comment, bool quoted) : base(file)
        {
            // Text that is empty after trimming is rejected; a null text throws before this check.
            if (text.Trim() == "")
            {
                throw new ParseException(
                    file.ToString(),
                    "An attempt to create an entry without a text.",
                    File.Data, File.Position);
            }

            Value = text.Trim();
            // Comment must not be null, since it is trimmed unconditionally.
            Comment = comment.Trim();
            this.quoted = quoted;
        }

        /// <summary>
        /// Create an entry.
        /// </summary>
        /// <param name="text">Entry text.</param>
        /// <param name="comment">Entity comment.</param>
        /// <param name="quoted">Set to true if value is to be rendered in quotes.</param>
        public Entry(string text, string comment, bool quoted)
        {
            if (text.Trim() == "")
            {
                throw new Exception("An attempt to create an entry without a text.");
            }

            Value = text.Trim();
            Comment = comment.Trim();
            this.quoted = quoted;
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
        /// Create only the formatted representation of an entry.
        /// </summary>
        /// <returns>Formatted entry.</returns>
        public override string ToString()
        {
            // The quoted flag decides whether the value is written back inside quotes, so text
            // read in quotes round-trips.
            if (quoted)
            {
                if (Comment != "")
                    return String.Format("\"{0}\" # {1}", Value, Comment);
                return String.Format("\"{0}\"", Value);
            }

            if (Comment != "")
                return String.Format("{0} # {1}", Value, Comment);
            return String.Format("{0}", Value);
        }
                
        /// <summary>
        /// Check if entity equals another.
        /// </summary>
        /// <param name="other">Other entity.</param>
        /// <returns>True if they are the same, false otherwise.</returns>
        public override bool Equals(Entity other)
        {
            if (other is Entry)
            {
                Entry entry = other as Entry;
                // Only the value is compared; the comment and quoting are ignored.
                return Value == entry.Value;
            }
            return false;
        }
    }
}
