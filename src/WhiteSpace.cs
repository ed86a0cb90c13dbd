using System.Text;

namespace EE
{
    /// <summary>
    /// Entity which represents an vertical whitespace in chronicles.
    /// </summary>
    public class WhiteSpace : Entity
    {
        /// <summary>
        /// Return how many blank lines will be created.
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// Create a whitespace entity to be parsed.
        /// </summary>
        /// <param name="file">File.</param>
        /// <param name="height">Number of blank lines.</param>
        internal WhiteSpace(File file, int height) : base(file)
        {
            Height = height;
        }

        /// <summary>
        /// Create a whitespace entity.
        /// </summary>
        /// <param name="height">Number of blank lines.</param>
        public WhiteSpace(int height)
        {
            Height = height;
        }

        /// <summary>
        /// Method for passing our entity and all of it's subnodes into output as text.
        /// </summary>
        /// <param name="output">Output stream.</param>
        internal override void GetString(StringBuilder output)
        {
            // Height 1 writes no line break here because ConvertToText already ends each root
            // subnode with one; height 3 yields two extra breaks.
            for (int i = 0; i < Height - 1; i++)
            {
                output.AppendLine();
            }
        }

        /// <summary>
        /// Create only the formatted representation of whitespace.
        /// </summary>
        /// <returns>Formatted whitespace.</returns>
        public override string ToString()
        {
            return "Whitespace : " + Height + " lines";
        }
                
        /// <summary>
        /// Check if entity equals another.
        /// </summary>
        /// <param name="other">Other entity.</param>
        /// <returns>True if they are the same, false otherwise.</returns>
        public override bool Equals(Entity other)
        {
            // Whitespace never equals anything, so removal, IndexOf and duplicate removal by
            // Equals never match it.
            return false;
        }
    }
}
