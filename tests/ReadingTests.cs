using System.IO;
using EE;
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
            bytes[16] = 0x8A;
            System.IO.File.WriteAllBytes(path, bytes);

            EE.File file = new EE.File(path);
            Container root = file.Process();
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
            Assert.Equal(0, house.Depth);
            Assert.True(house.Subnodes[0].IsAttribute("seat", "Brno"));
            Assert.Equal(1, house.Subnodes[0].Depth);
            Assert.Same(house, house.Subnodes[0].Parent);
            Assert.DoesNotContain('\r', file.Data);

            Assert.Throws<IOException>(() => new EE.File(path));
        }
    }
}
