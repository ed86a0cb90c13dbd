using System;
using System.Text;
using System.IO;

namespace EE
{
    /// <summary>
    /// File object for easier file handling.
    /// </summary>
    public class File
    {
        /// <summary>
        /// File path.
        /// </summary>
        private string path;
        /// <summary>
        /// Raw data.
        /// </summary>
        private char[] raw;

        /// <summary>
        /// Recoded data.
        /// </summary>
        public char[] Data { get; private set; }
        
        /// <summary>
        /// Caret position.
        /// </summary>
        public int Position { get; set; }

        /// <summary>
        /// Create a file object for easier handling.
        /// </summary>
        /// <param name="path">File path.</param>
        public File(string path)
        {
            // Save path.
            this.path = path;

            // Check existence.
            if (!System.IO.File.Exists(path))
                throw new IOException(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "File {0} does not exist.", path));

            // Try reading data.
            try
            {
                // The buffer is sized by the file's byte length; code page 1250 is single-byte, so
                // one char per byte fills it.
                raw = new char[new FileInfo(path).Length];
                Encoding encoding = Encoding.GetEncoding(1250);
                using (StreamReader stream = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read), encoding))
                {
                    // ReadBlock fills the buffer in one call.
                    stream.ReadBlock(raw, 0, raw.Length);
                }
            }
            catch (Exception)
            {
                // Any read failure becomes a generic exception carrying only the path.
                throw new Exception(String.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "Error reading file: {0}.", path));
            }
        }
        
        /// <summary>
        /// Process the data and remove all '\r' characters.
        /// </summary>
        /// <returns>Root container of parsed information.</returns>
        public Container Process()
        {
            // Count the number of '\r' characters.
            int cut = 0;
            // Carriage returns are counted first so Data can be allocated at its exact final size.
            for (int i = 0; i < raw.Length; i++)
            {
                if (raw[i] == '\r')
                    cut++;
            }

            // Process data.
            Data = new char[raw.Length - cut];
            cut = 0;
            int j = 0;
            // Every '\r' is dropped, so both "\r\n" and a lone "\r" become nothing; positions in
            // Data and error coordinates refer to this stripped text.
            while (cut < raw.Length)
            {
                if (raw[cut] != '\r')
                {
                    Data[j++] = raw[cut++];
                    continue;
                }
                cut++;
            }

            // Create a file container.
            Container file = new Container(this, Data);
            
            // Parse file.
            file.Parse();

            // Return all entities.
            return file;
        }
        
        /// <summary>
        /// Return path as string.
        /// </summary>
        /// <returns>Path.</returns>
        public override string ToString()
        {
            return path;
        }
    }
}
