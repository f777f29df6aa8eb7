/*
 * Tests that the settings singleton writes and reads back its config file, that the XML store
 * adds, replaces, edits, finds and deletes keyed nodes and game server entries, and that hotkey
 * strings map to modifier flags and keys that register as a real hotkey. The settings and XML
 * tests each work in a fresh temp folder from NewFolder, so no two tests share files.
 */
using System;
using System.IO;
using System.Windows.Forms;
using RaldaBex.Common.CustomData;
using RaldaBex.Common.Files;
using RaldaBex.Common.Tool;
using Xunit;

namespace RaldaBex.Common.Tests
{
    public class SettingAndXmlTests
    {
        // a new empty folder of the test's, its path ending with a separator
        internal static string NewFolder()
        {
            // The "N" GUID format is 32 hex digits with no dashes, which makes the folder name
            // unique. The trailing separator is needed because callers append file and folder
            // names by plain concatenation.
            string path = Path.Combine(Path.GetTempPath(), "raldabex-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(path);
            return path;
        }

        [Fact]
        public void SettingsFileIsCreatedWrittenAndReadBack()
        {
            // The "conf" subfolder does not exist yet, so the test relies on initSetting creating
            // it along with the file.
            string path = NewFolder() + "conf" + Path.DirectorySeparatorChar;
            AppSetting setting = AppSetting.getInstance();
            setting.initSetting(path);
            Assert.True(File.Exists(path + "RaldaBex.config"));
            setting.readSetting(path);
            // A freshly created file holds "0" for both string settings.
            Assert.Equal("0", setting.downloadPath);
            Assert.Equal("0", setting.bossKey);

            setting.downloadPath = "D:\\Games\\";
            setting.downloadMode = 2;
            setting.enableBoss = true;
            setting.closeToTask = 1;
            setting.bossKey = "Ctrl+Alt+B";
            setting.writeSetting(path);
            // The fields are blanked in memory so that the asserts below can pass only if
            // readSetting reloads the values from the file.
            setting.downloadPath = "";
            setting.downloadMode = 0;
            setting.enableBoss = false;
            setting.closeToTask = 0;
            setting.readSetting(path);
            Assert.Equal("D:\\Games\\", setting.downloadPath);
            Assert.Equal(2, setting.downloadMode);
            Assert.True(setting.enableBoss);
            // autoStart is never set in this test, so it is expected to come back false from the
            // file.
            Assert.False(setting.autoStart);
            Assert.Equal(1, setting.closeToTask);
            Assert.Equal("Ctrl+Alt+B", setting.bossKey);

            // initSetting leaves an existing file alone
            setting.initSetting(path);
            // Reading again after initSetting proves that the bossKey written above is still
            // there.
            setting.readSetting(path);
            Assert.Equal("Ctrl+Alt+B", setting.bossKey);
        }

        [Fact]
        public void XmlStoreAddsReplacesReadsWritesFindsAndDeletes()
        {
            string path = NewFolder();
            XmlReadWrite xrw = new XmlReadWrite();
            xrw.CreateXmlFile("Root", path, "store.xml");
            // Each value is a "Name|value" pair that becomes a child element of the keyed node.
            xrw.AddNodeXmlFile("Item", "a", new[] { "Port|80", "Host|h1" }, "Root", path, "store.xml");
            xrw.AddNodeXmlFile("Item", "b", new[] { "Port|81" }, "Root", path, "store.xml");
            // Adding with an existing key replaces that node instead of duplicating it, so the
            // count stays at 2 and Port reads 90.
            xrw.AddNodeXmlFile("Item", "a", new[] { "Port|90", "Host|h2" }, "Root", path, "store.xml");
            Assert.Equal(2, xrw.ReadXmlNodelen("Item", path, "store.xml"));
            Assert.Equal("90", xrw.ReadXmlFile("Item", "a", "Port", path, "store.xml"));
            // A missing key reads as an empty string, not null.
            Assert.Equal("", xrw.ReadXmlFile("Item", "none", "Port", path, "store.xml"));

            // WriteXmlFile rewrites the node's children, while ModXmlFile changes one child value.
            xrw.WriteXmlFile("Item", "a", new[] { "Port|91", "Host|h3" }, path, "store.xml");
            xrw.ModXmlFile("Item", "b", "Port", "82", path, "store.xml");
            Assert.Equal("h3", xrw.ReadXmlFile("Item", "a", "Host", path, "store.xml"));
            Assert.Equal("82", xrw.ReadXmlFile("Item", "b", "Port", path, "store.xml"));

            Assert.True(xrw.findNode("Item", "b", path, "store.xml"));
            Assert.False(xrw.findNode("Item", "c", path, "store.xml"));
            // findNodeN returns the node itself, whose children can be indexed by name, or null
            // when the key is absent.
            Assert.Equal("91", xrw.findNodeN("Item", "a", path, "store.xml")["Port"].InnerText);
            Assert.Null(xrw.findNodeN("Item", "c", path, "store.xml"));
            Assert.Equal(2, xrw.ReadGrounXmlFile("Item", path, "store.xml").Count);

            // Naming a child removes only that child and leaves Port in place; an empty child name
            // removes the whole node.
            xrw.DeleteXmlFile("Item", "a", "Host", path, "store.xml");
            Assert.Null(xrw.findNodeN("Item", "a", path, "store.xml")["Host"]);
            Assert.Equal("91", xrw.ReadXmlFile("Item", "a", "Port", path, "store.xml"));
            xrw.DeleteXmlFile("Item", "a", "", path, "store.xml");
            Assert.False(xrw.findNode("Item", "a", path, "store.xml"));
            Assert.Equal(1, xrw.ReadXmlNodelen("Item", path, "store.xml"));
        }

        [Fact]
        public void GameServerListsAddUpdateFindAndDelete()
        {
            string path = NewFolder();
            XmlReadWrite xrw = new XmlReadWrite();
            xrw.CreateXmlFile("Games", path, "servers.xml");
            // The return codes are 3 when the game node is new, 2 when a server is added to an
            // existing game, and 1 when an existing server's address is updated (h1 becomes h9).
            Assert.Equal(3, xrw.AddNodeXmlFileS("Game", "g1", new[] { "Server|s1", "Addr|h1" }, "Game One", "Games", path, "servers.xml"));
            Assert.Equal(2, xrw.AddNodeXmlFileS("Game", "g1", new[] { "Server|s2", "Addr|h2" }, "Game One", "Games", path, "servers.xml"));
            Assert.Equal(1, xrw.AddNodeXmlFileS("Game", "g1", new[] { "Server|s1", "Addr|h9" }, "Game One", "Games", path, "servers.xml"));
            Assert.Equal("h9", xrw.findNodeS("Game", "g1", "s1", path, "servers.xml"));
            Assert.Equal("h2", xrw.findNodeS("Game", "g1", "s2", path, "servers.xml"));
            Assert.Equal("", xrw.findNodeS("Game", "g1", "s3", path, "servers.xml"));
            // The game's display name is stored in the "data" attribute of its first child.
            Assert.Equal("Game One", xrw.findNodeN("Game", "g1", path, "servers.xml").ChildNodes[0].Attributes["data"].Value);

            // Removing one server leaves the game's other servers intact.
            xrw.DeleteXmlFileS("Game", "g1", "s1", path, "servers.xml");
            Assert.Equal("", xrw.findNodeS("Game", "g1", "s1", path, "servers.xml"));
            Assert.Equal("h2", xrw.findNodeS("Game", "g1", "s2", path, "servers.xml"));
        }

        [Fact]
        public void HotKeySettingStringsMapToModifiersAndKeys()
        {
            // GetAKey returns flags that combine with |, so Ctrl and Alt together equal the
            // Ctrl|Alt value.
            Assert.Equal(ToolHotKey.KeyModifiers.Ctrl | ToolHotKey.KeyModifiers.Alt, ToolHotKey.GetAKey("Ctrl") | ToolHotKey.GetAKey("Alt"));
            Assert.Equal(ToolHotKey.KeyModifiers.Shift, ToolHotKey.GetAKey("Shift"));
            // Names outside the mapping, and names in the wrong case such as "ctrl", give None.
            Assert.Equal(ToolHotKey.KeyModifiers.None, ToolHotKey.GetAKey("Win"));
            Assert.Equal(ToolHotKey.KeyModifiers.None, ToolHotKey.GetAKey("ctrl"));
            // Only a single uppercase letter maps to a key; "b" and "F1" give None.
            Assert.Equal(Keys.B, ToolHotKey.GetKeys("B"));
            Assert.Equal(Keys.Z, ToolHotKey.GetKeys("Z"));
            Assert.Equal(Keys.None, ToolHotKey.GetKeys("b"));
            Assert.Equal(Keys.None, ToolHotKey.GetKeys("F1"));
        }

        [Fact]
        public void BossKeyFromSettingStringsRegistersAndUnregisters()
        {
            // The form is only needed for a window handle, which reading form.Handle creates.
            using (Form form = new Form())
            {
                ToolHotKey.KeyModifiers modifiers = ToolHotKey.GetAKey("Ctrl") | ToolHotKey.GetAKey("Alt");
                Assert.True(ToolHotKey.RegisterHotKey(form.Handle, 100, modifiers, ToolHotKey.GetKeys("B")));
                // Unregistering uses the same handle and id (100) that were used to register.
                Assert.True(ToolHotKey.UnregisterHotKey(form.Handle, 100));
            }
        }
    }
}
