/*
 * Checks the text that ConvertToText writes: a parsed file written back unchanged, a comment after
 * a container, distributed and single-line layouts, and the text of a nested entity written alone.
 */
using Xunit;

namespace EE.Tests
{
    public class WritingTests
    {
        [Fact]
        public void WritesAFileBackAsItsOwnText()
        {
            string text = "# Town\nname = \"Old Town\" # quoted\nsize = 3 # bare\nmotto = \"Ever on\"\nrank = 2\n" +
                "founded\n\"walled\" # old walls\n\n\nlaws = {\n\ttax = 10\n\tguilds = {\n\t\tsmiths = { lead = \"Jan\" }\n\t}\n}\n" +
                "roads = { north south }\ngates = {\n\tA B\n\tC D\n}\n";

            // The text mixes quoted and bare values, comments, two blank lines and all three
            // container layouts, and must come back byte for byte.
            Assert.Equal(text, Chronicle.Text(Chronicle.Read(text)));
        }

        [Fact]
        public void ContainerCommentKeepsItsSign()
        {
            Container root = Chronicle.Read("flags = { a b } # note\n");

            Assert.Equal("flags = { a b } # note\n", Chronicle.Text(root));
        }

        [Fact]
        public void DistributedContainerWritesTheSameTextEveryTime()
        {
            Container root = new Container(null, new char[0]);
            Container row = new Container("row", "", LineAlignment.DistributedLine, 2);
            root.Subnodes.Add(row);
            foreach (string value in new[] { "p", "q", "r", "s", "t" })
                row.Subnodes.Add(new Entry(value, "", true));

            // Five entries at two per line give the rows p q, r s and a last row with t alone.
            string expected = "row = {\n\t\"p\" \"q\"\n\t\"r\" \"s\"\n\t\"t\"\n}\n";
            Assert.Equal(expected, Chronicle.Text(root));
            // Writing a second time gives the same text, so writing does not change the tree.
            Assert.Equal(expected, Chronicle.Text(root));
        }

        [Fact]
        public void TrailingBlanksDoNotJoinTheLinesOfADistributedContainer()
        {
            Container root = Chronicle.Read("t = {\n\ta b  \n\tc d\n}\n");

            // The spaces after "a b" are dropped instead of being kept in the distributed layout.
            Assert.Equal("t = {\n\ta b\n\tc d\n}\n", Chronicle.Text(root));
        }

        [Fact]
        public void SingleLineContainerBreaksTheLineAfterAComment()
        {
            Container root = new Container(null, new char[0]);
            Container s = new Container("s", "", LineAlignment.SingleLine, -1);
            root.Subnodes.Add(s);
            s.Subnodes.Add(new Entry("a", "c", false));
            s.Subnodes.Add(new Entry("b", "", false));

            // A comment ends the line, so b goes on a new indented line before the closing brace.
            Assert.Equal("s = { a # c\n\tb }\n", Chronicle.Text(root));
        }

        [Fact]
        public void ConvertToTextOfANestedEntityWritesItAlone()
        {
            Container root = Chronicle.Read("x = 1\nlaws = {\n\ttax = 10\n\tguilds = { smiths }\n}\n");
            Container laws = root.Subnodes.GetContainerByName("laws");

            // A nested entity is written from column zero, without its own indent, and with no
            // line break at the end.
            Assert.Equal("laws = {\n\ttax = 10\n\tguilds = { smiths }\n}", Chronicle.Text(laws));
            Assert.Equal("guilds = { smiths }", Chronicle.Text(laws.Subnodes[1]));
        }
    }
}
