using System;
using System.Windows.Forms;

namespace EE.Example
{
    /// <summary>
    /// Reads a chronicles file, prints its tree and writes it back as text.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("Usage: Example.exe <file>");
                return 2;
            }

            Container root;
            try
            {
                root = new File(args[0]).Process();
            }
            catch (ParseException e)
            {
                Console.Error.WriteLine("{0}: {1}: {2}", e.File, e.Coords, e.Message);
                Console.Error.WriteLine(e.Line);
                return 1;
            }

            foreach (TreeNode node in root.Subnodes.CreateTree())
                Print(node);
            Console.WriteLine();
            Console.Write(root.ConvertToText());
            return 0;
        }

        /// <summary>
        /// Print a tree node and its children, indented by level.
        /// </summary>
        /// <param name="node">Tree node.</param>
        private static void Print(TreeNode node)
        {
            Console.WriteLine(new string(' ', 2 * node.Level) + node.Text);
            foreach (TreeNode child in node.Nodes)
                Print(child);
        }
    }
}
