using System;
using System.IO;
using System.Text;

namespace EE.Tests
{
    /// <summary>
    /// Writes chronicles text to a temporary file and reads it back through EE.File.
    /// </summary>
    internal static class Chronicle
    {
        internal static Container Read(string text)
        {
            string path = Path.GetTempFileName();
            System.IO.File.WriteAllText(path, text, Encoding.GetEncoding(1250));
            try
            {
                return new EE.File(path).Process();
            }
            finally
            {
                System.IO.File.Delete(path);
            }
        }

        /// <summary>
        /// ConvertToText with line breaks as "\n" on every platform.
        /// </summary>
        internal static string Text(Entity entity)
        {
            return entity.ConvertToText().Replace(Environment.NewLine, "\n");
        }
    }
}
