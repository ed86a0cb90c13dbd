/*
 * Builds trees in code and from parsed text and checks how they behave. The tests cover the text
 * written for each entity kind, Discard on equal siblings, index checks and duplicate removal on a
 * subnode list, the sorted order, queries by name, kind, parent, sibling and comment, and the
 * TreeNode objects that CreateTree makes for a tree view.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace EE.Tests
{
    public class TreeTests
    {
        /// <summary>
        /// Three levels deep: size and laws at the root, tax and guilds inside laws, and the bare
        /// entry smiths inside guilds.
        /// </summary>
        private const string Town = "size = 3 # small\nlaws = {\n\ttax = 10\n\tguilds = {\n\t\tsmiths\n\t}\n}\n";

        [Fact]
        public void BuildsATreeInCode()
        {
            Container root = new Container(null, new char[0]);
            // The second argument is written after the closing brace as "# army", and -1 is passed
            // as the per-line count for the layouts other than distributed.
            Container units = new Container("units", "army", LineAlignment.MultiLine, -1);
            root.Subnodes.Add(units);
            units.Subnodes.Add(new Attribute("b", "2", "", false));
            units.Subnodes.Add(new Entry("x", "", false));
            units.Subnodes.Insert(0, new CommentLine(null, "first"));
            // The final true makes the value come out quoted, so "Town" is written in quotes while
            // the unquoted b = 2 is not.
            root.Subnodes.Insert(0, new Attribute("name", "Town", "main", true));
            // A height of 2 writes two empty lines between the closing brace and "end".
            root.Subnodes.Add(new WhiteSpace(2));
            root.Subnodes.Add(new Entry("end", "", true));

            Assert.Equal("name = \"Town\" # main\nunits = {\n\t# first\n\tb = 2\n\tx\n} # army\n\n\n\"end\"\n",
                Chronicle.Text(root));
        }

        [Fact]
        public void DiscardTakesOutTheEqualSiblingAndKeepsThisOneInPlace()
        {
            Container root = new Container(null, new char[0]);
            Container units = new Container("units", "", LineAlignment.MultiLine, -1);
            root.Subnodes.Add(units);
            Attribute first = new Attribute("b", "2", "", false);
            Attribute second = new Attribute("b", "2", "", false);
            units.Subnodes.Add(first);
            units.Subnodes.Add(new Entry("x", "", false));
            units.Subnodes.Add(second);

            // Called on the later of two equal attributes, Discard detaches the earlier one
            // (parent null, depth -1) and leaves this one after x.
            second.Discard();

            Assert.Null(first.Parent);
            Assert.Equal(-1, first.Depth);
            Assert.Same(units, second.Parent);
            Assert.Equal("units = {\n\tx\n\tb = 2\n}\n", Chronicle.Text(root));
        }

        [Fact]
        public void EditsASubnodeList()
        {
            Container root = Chronicle.Read("\"a\" # one\nb\n\"a\" # two\n");

            // Both indexes lie outside 0..2, and the count stays at 3 afterwards with no
            // exception.
            root.Subnodes.RemoveAt(3);
            root.Subnodes.RemoveAt(-1);
            Assert.Equal(3, root.Subnodes.Count);

            // The second "a" is removed even though its comment differs, and the first one is
            // kept.
            root.Subnodes.RemoveDuplicates();
            Assert.Equal(new[] { "\"a\" # one", "b" }, root.Subnodes.Select(e => e.ToString()));

            root.Subnodes.Add(new Attribute("bb", "1", "", false));
            root.Subnodes.Add(new Container("ab", "", LineAlignment.SingleLine, -1));
            root.Subnodes.Add(new CommentLine(null, "zz"));
            root.Subnodes.Sort();
            // The comment line comes first, then the entries a and b, then the container ab, and
            // the attribute bb comes last.
            Assert.Equal(new[] { "zz", "a", "b", "ab", "bb1" }, root.Subnodes.Select(e => e.Name + e.Value));
        }

        [Fact]
        public void QueriesATree()
        {
            Container root = Chronicle.Read(Town);
            // Blanks around the name are ignored when looking it up.
            Container laws = root.Subnodes.GetContainerByName(" laws\t");
            Entity size = root.Subnodes.GetAttributeByName("size ");
            Entity tax = laws.Subnodes[0];
            Entity smiths = laws.Subnodes.GetContainerByName("guilds").Subnodes[0];

            Assert.Null(root.Subnodes.GetAttributeByName("laws"));
            Assert.Null(root.Subnodes.GetContainerByName("size"));
            // List walks the tree in pre-order: each container comes before its contents.
            Assert.Equal(new[] { "size3", "laws", "tax10", "guilds", "smiths" },
                root.Subnodes.List().Select(e => e.Name + e.Value));

            Assert.True(laws.HasAChild() && laws.HasAChild("guilds") && laws.HasAChild("tax", "10"));
            Assert.False(laws.HasAChild("tax", "11"));
            Assert.False(root.HasAParent());
            Assert.True(smiths.HasAParent("guilds"));
            Assert.False(smiths.HasAParent("laws"));
            // The count is an exact distance: laws is two levels above smiths, so the default of
            // one level gives false on the line above.
            Assert.True(smiths.HasAParent("laws", 2));
            Assert.True(smiths.HasAParent("Root", 3));
            Assert.False(smiths.HasAParent("Root", 5));
            Assert.True(tax.HasASibling() && tax.HasASibling("guilds"));
            // An entity is not its own sibling, and smiths is the only child of guilds.
            Assert.False(smiths.HasASibling() || tax.HasASibling("tax") || tax.HasASibling("tax", "10"));

            Assert.True(size.IsAttribute("size", "3") && laws.IsContainer("laws") && smiths.IsEntry("smiths"));
            Assert.False(size.IsAttribute("size", "4") || size.IsContainer("size") || laws.IsEntry("laws"));
            Assert.True(size.HasAComment());
            Assert.False(tax.HasAComment() || laws.HasAComment());
        }

        [Fact]
        public void CreatesTreeNodesForATreeView()
        {
            TreeNode[] nodes = Chronicle.Read(Town).Subnodes.CreateTree();

            // Attributes show their text with the comment, while a container shows only a count of
            // its subnodes.
            Assert.Equal(new[] { "size = 3 # small", "laws = { 2 subnodes }" }, nodes.Select(n => n.Text));
            Assert.Equal("tax = 10", nodes[1].Nodes[0].Text);
            Assert.Equal("smiths", nodes[1].Nodes[1].Nodes[0].Text);
            Assert.Empty(nodes[0].Nodes);
        }
    }
}
