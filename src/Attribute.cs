using System;

namespace EE
{
    /// <summary>
    /// Entity which represents a simple name = value pair definition in chronicles.
    /// </summary>
    public class Attribute : Entity
    {
        /// <summary>
        /// Defines if an attribute was in quotes or not.
        /// </summary>
        private bool quoted;

        /// <summary>
        /// Name of the attribute.
        /// </summary>
        public override string Name
        {
            get { return base.Name; }
            set { base.Name = value; }
        }

        /// <summary>
        /// Value of the attribute.
        /// </summary>
        public override string Value
        {
            get { return base.Value; }
            set { base.Value = value; }
        }

        /// <summary>
        /// Entity comment.
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Create an attribute to be parsed.
        /// </summary>
        /// <param name="file">File.</param>
        /// <param name="name">Attribute name.</param>
        /// <param name="value">Attribute value.</param>
        /// <param name="comment">Attribute comment.</param>
        /// <param name="quoted">Set to true if value was inline with quotes.</param>
        internal Attribute(File file, string name, string value, string comment, bool quoted) : base(file)
        {
            // A name empty after trimming is rejected; a null name throws before this check.
            if (name.Trim() == "")
            {
                throw new ParseException(
                    file.ToString(),
                    "An attempt to create an attribute without a name.",
                    File.Data, File.Position);
            }

            Name = name.Trim();
            // Value and comment must not be null, since both are trimmed unconditionally.
            Value = value.Trim();
            Comment = comment.Trim();
            this.quoted = quoted;
        }

        /// <summary>
        /// Create an attribute.
        /// </summary>
        /// <param name="name">Attribute name.</param>
        /// <param name="value">Attribute value.</param>
        /// <param name="comment">Attribute comment.</param>
        /// <param name="quoted">Set to true if value is to be rendered in quotes.</param>
        public Attribute(string name, string value, string comment, bool quoted)
        {
            if (name.Trim() == "")
            {
                throw new Exception("An attempt to create an attribute without a name.");
            }

            Name = name.Trim();
            Value = value.Trim();
            Comment = comment.Trim();
            this.quoted = quoted;
        }

        /// <summary>
        /// Method for passing our entity and all of it's subnodes into output as text.
        /// </summary>
        /// <param name="output">Output stream.</param>
        internal override void GetString(System.Text.StringBuilder output)
        {
            output.Append(ToString());
        }
                
        /// <summary>
        /// Create only the formatted representation of an attribute.
        /// </summary>
        /// <returns>Formatted attribute.</returns>
        public override string ToString()
        {
            if (quoted)
            {
                if (Comment != "")
                    return String.Format("{0} = \"{1}\" # {2}", Name, Value, Comment);
                return String.Format("{0} = \"{1}\"", Name, Value);
            }

            if (Comment != "")
                return String.Format("{0} = {1} # {2}", Name, Value, Comment);
            return String.Format("{0} = {1}", Name, Value);
        }

        /// <summary>
        /// Check if entity equals another.
        /// </summary>
        /// <param name="other">Other entity.</param>
        /// <returns>True if they are the same, false otherwise.</returns>
        public override bool Equals(Entity other)
        {
            if (other is Attribute)
            {
                Attribute attr = other as Attribute;
                // Name and value must both match; comment and quoting are ignored.
                return Name == attr.Name && Value == attr.Value;
            }
            return false;
        }
    }
}
