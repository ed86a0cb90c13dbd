/*
 * Reads chronicles text through EE.File and checks the tree it builds: which entity kinds appear
 * and in what order, their names, values, quotes and comments, container layouts, blank-line runs,
 * depth and parent links, and the message and coordinates of each ParseException. Most tests go
 * through Chronicle.Read, which writes the text to a temporary file first; the first test writes
 * raw bytes itself so that it can use CRLF line ends and a byte outside ASCII.
 */
using System.IO;
using Xunit;

namespace EE.Tests
{
    public class ReadingTests
    {
        [Fact]
        public void ReadsAFileWithCrLfAndCodePage1250()
        {
            string path = Path.GetTempFileName();
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(
                "# Intro\r\nname = Xtefan # hero\r\ntitle = \"Sir Ban\"\r\nalive\r\nhouse = {\r\n\tseat = Brno\r\n}\r\n");
            // The nine bytes of "# Intro\r\n" plus the seven of "name = " put index 16 on the X of
            // "Xtefan"; the assertion on name.Value expects this byte to be read back as Š.
            bytes[16] = 0x8A;
            System.IO.File.WriteAllBytes(path, bytes);

            EE.File file = new EE.File(path);
            Container root = file.Process();
            // The file is deleted before the assertions so that the constructor call at the end
            // can check a missing path.
            System.IO.File.Delete(path);

            Assert.Equal(5, root.Subnodes.Count);
            Assert.Equal("Intro", Assert.IsType<CommentLine>(root.Subnodes[0]).Value);
            Attribute name = (Attribute)root.Subnodes[1];
            Assert.Equal("name", name.Name);
            Assert.Equal("Štefan", name.Value);
            Assert.Equal("hero", name.Comment);
            Assert.Equal("title = \"Sir Ban\"", root.Subnodes[2].ToString());
            Assert.True(root.Subnodes[3].IsEntry("alive"));
            Container house = (Container)root.Subnodes[4];
            Assert.Equal("house", house.Name);
            // A container at the top level has depth 0, and its children have depth 1.
            Assert.Equal(0, house.Depth);
            Assert.True(house.Subnodes[0].IsAttribute("seat", "Brno"));
            Assert.Equal(1, house.Subnodes[0].Depth);
            Assert.Same(house, house.Subnodes[0].Parent);
            // Data keeps no carriage returns, so the CRLF input has been reduced to bare line
            // feeds.
            Assert.DoesNotContain('\r', file.Data);

            // The constructor alone is expected to throw once the file is gone, so it reads the
            // file before Process is ever called.
            Assert.Throws<IOException>(() => new EE.File(path));
        }

        [Fact]
        public void QuotedEntryAfterAnAttributeOrContainerKeepsThem()
        {
            // Each quoted value that follows an attribute or a closing brace on the same line must
            // become its own entry rather than join the one before it.
            Container root = Chronicle.Read("list = { a = 1 \"b\" }\nk = { x = y } \"z\"\n\"c\" \"d\"\n");

            Container list = root.Subnodes.GetContainerByName("list");
            Assert.Equal(2, list.Subnodes.Count);
            Assert.True(list.Subnodes[0].IsAttribute("a", "1"));
            Assert.Equal("\"b\"", list.Subnodes[1].ToString());
            Container k = Assert.IsType<Container>(root.Subnodes[1]);
            Assert.True(k.Subnodes[0].IsAttribute("x", "y"));
            Assert.Equal("\"z\"", root.Subnodes[2].ToString());
            Assert.Equal("\"c\"", root.Subnodes[3].ToString());
            Assert.Equal("\"d\"", root.Subnodes[4].ToString());
            Assert.Equal(5, root.Subnodes.Count);
        }

        [Fact]
        public void ReadsAttributesEntriesAndComments()
        {
            // The trailing comment stays with the attribute or entry on its line, quoted or not,
            // and "h i" on one line yields two separate entries.
            Container root = Chronicle.Read(
                "# note here\na = 1\nb = \"x y\"\nc = 2 # two\nd = \"z\" # zed\ne\n\"f g\" # q\nh i\n");

            Assert.Equal("note here", Assert.IsType<CommentLine>(root.Subnodes[0]).Value);
            Assert.True(root.Subnodes[1].IsAttribute("a", "1"));
            Assert.Equal("b = \"x y\"", root.Subnodes[2].ToString());
            Assert.Equal("two", Assert.IsType<Attribute>(root.Subnodes[3]).Comment);
            Assert.Equal("c = 2 # two", root.Subnodes[3].ToString());
            Assert.Equal("d = \"z\" # zed", root.Subnodes[4].ToString());
            Assert.True(root.Subnodes[5].IsEntry("e"));
            Assert.Equal("q", Assert.IsType<Entry>(root.Subnodes[6]).Comment);
            Assert.Equal("\"f g\" # q", root.Subnodes[6].ToString());
            Assert.True(root.Subnodes[7].IsEntry("h"));
            Assert.True(root.Subnodes[8].IsEntry("i"));
        }

        [Fact]
        public void ReadsContainerLayoutsAndBlankLines()
        {
            // The two empty lines after d's closing brace become a single WhiteSpace entity at
            // index 2, between d and m.
            Container root = Chronicle.Read(
                "s = { a b }\nd = {\n\ta b\n\tc d\n}\n\n\nm =\n{\n\tn = 1\n}\n");

            Assert.Equal(LineAlignment.SingleLine, root.Subnodes.GetContainerByName("s").Lines);
            Container d = root.Subnodes.GetContainerByName("d");
            Assert.Equal(LineAlignment.DistributedLine, d.Lines);
            Assert.Equal(2, d.EntitiesPerLine);
            Assert.Equal(4, d.Subnodes.Count);
            Assert.Equal(2, Assert.IsType<WhiteSpace>(root.Subnodes[2]).Height);
            Container m = root.Subnodes.GetContainerByName("m");
            Assert.Equal(LineAlignment.MultiLine, m.Lines);
            Assert.True(m.Subnodes[0].IsAttribute("n", "1"));
            Assert.Equal(1, m.Subnodes[0].Depth);
        }

        [Fact]
        public void QuotedValuesInAContainerMayHoldBracesAndCommentSigns()
        {
            // Braces and # signs inside quotes are not structure; u's value ends at its closing
            // quote, and the } later on that line closes q.
            Container root = Chronicle.Read("q = {\n\tt = \"a } b\"\n\tu = \"#{\" }\nr = 1\n");

            Container q = root.Subnodes.GetContainerByName("q");
            Assert.Equal("t = \"a } b\"", q.Subnodes[0].ToString());
            Assert.Equal("u = \"#{\"", q.Subnodes[1].ToString());
            Assert.True(root.Subnodes[1].IsAttribute("r", "1"));
        }

        /// <summary>
        /// With or without a trailing space, the last bare entry writes back as "e" plus one line
        /// break and adds no blank line.
        /// </summary>
        [Theory]
        [InlineData("a = 1\ne\n")]
        [InlineData("a = 1\ne \n")]
        public void AFileEndingInABareEntryGetsNoBlankLine(string text)
        {
            Container root = Chronicle.Read(text);

            Assert.Equal(2, root.Subnodes.Count);
            Assert.Equal("a = 1\ne\n", Chronicle.Text(root));
        }

        /// <summary>
        /// Coordinates are 1-based; an unclosed quote reports column 7, the end of "a = \"b", and
        /// an unmatched brace reports column 6, one past the brace.
        /// </summary>
        [Theory]
        [InlineData("= b\n", "Assignment operator without left-hand side found.", "Ln 1; Ch 1")]
        [InlineData("a\n= b\n", "Assignment operator found in the beginning of the line.", "Ln 2; Ch 1")]
        [InlineData("a\n{\n", "Opening brace found in the beginning of the line.", "Ln 2; Ch 1")]
        [InlineData("a = \"b\n", "Right-hand side enclosed in quotes interrupted by the end of line.", "Ln 1; Ch 7")]
        [InlineData("a =\nb\n", "End line after assignment operator.", "Ln 1; Ch 4")]
        [InlineData("a = # c\n", "Comments appear after assignment operator.", "Ln 1; Ch 5")]
        [InlineData("a = {\n\tb\n", "Could not find matching closing brace.", "Ln 1; Ch 6")]
        public void ReportsErrorsWithMessageAndCoords(string text, string message, string coords)
        {
            ParseException e = Assert.Throws<ParseException>(() => Chronicle.Read(text));

            Assert.Equal(message, e.Message);
            Assert.Equal(coords, e.Coords);
        }
    }
}
