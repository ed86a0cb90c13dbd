using System;

namespace EE
{
    /// <summary>
    /// Exception for special cases in EE parser. Carries information about the erroneous position,
    /// line (as text), coordinators in {l,ch} notation.
    /// </summary>
    [Serializable]
    public class ParseException : Exception
    {
        /// <summary>
        /// Text string.
        /// </summary>
        private string message;
        /// <summary>
        /// Caret position in char array.
        /// </summary>
        private int position;
        /// <summary>
        /// Coordinates in the form of text string.
        /// </summary>
        private string coords;
        /// <summary>
        /// Line on which the error occured.
        /// </summary>
        private string line;
        /// <summary>
        /// File path.
        /// </summary>
        private string file;
        
        /// <summary>
        /// Text explanation of this exception.
        /// </summary>
        public override string Message
        {
            get { return message; }
        }
        /// <summary>
        /// Caret position in char array.
        /// </summary>
        public int Position
        {
            get { return position; }
        }
        /// <summary>
        /// Coordinates in the form of text string.
        /// </summary>
        public string Coords
        {
            get { return coords; }
        }
        /// <summary>
        /// Line on which the error occured.
        /// </summary>
        public string Line
        {
            get { return line; }
        }
        /// <summary>
        /// File name.
        /// </summary>
        public string File
        {
            get { return file; }
        }

        /// <summary>
        /// Create a parser exception with a message and position in char array.
        /// </summary>
        /// <param name="file">File path.</param>
        /// <param name="message">Exception text.</param>
        /// <param name="data">Data.</param>
        /// <param name="position">Position.</param>
        public ParseException(string file, string message, char[] data, int position)
        {
            this.file = file;
            this.message = message;
            this.position = position;
            // Coordinates and the line text are computed once here from the data and position, so
            // both must be valid for the data array.
            this.coords = Parser.GetCoords(data, position);
            this.line = Parser.GetCurrentLine(data, position);
        }
    }
}
