/*
 * Checks the form's starting state and the XML round trip of the command catalog, using the same
 * Form1 as the communication tests. The first test covers the title, the listed commands, the test
 * port and how picking a command fills the brief and parameter fields. The second writes the
 * catalog the form loaded to a temporary file and reads it back.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using DeviceFirmwareUpdate;
using DfuUpdate;
using Xunit;

namespace UpdateApp.Tests
{
    [Collection("Form")]
    public class FormTests
    {
        private readonly FormFixture F;

        public FormTests(FormFixture Fixture)
        {
            F = Fixture;
        }

        [Fact]
        public void StartsWithTheCatalogPortsAndParameterFields()
        {
            var List = F.Get<ListBox>("AtListBox");
            Assert.Equal("Aura Service Tool 1.0.1", F.Ui(() => F.Form.Text));
            Assert.Equal(new[] { "VER", "SETDFUMODE" }, F.Ui(() => List.Items.Cast<string>().ToArray()));
            Assert.Contains(FormFixture.Port, F.Ports);

            // SETDFUMODE has one parameter, so only the first field is enabled and labelled with
            // its name.
            F.Ui(() => List.SelectedIndex = 1);
            Assert.Contains("mode.\r\nThe device answers MODE:DFU.", F.Ui(() => F.Get<TextBox>("CommandBrief").Text));
            Assert.Equal("ID", F.Ui(() => F.Get<Label>("ParamLabel1").Text));
            Assert.True(F.Ui(() => F.Get<TextBox>("ParamField1").Enabled));
            Assert.False(F.Ui(() => F.Get<TextBox>("ParamField2").Enabled));

            // Msg appends to the log box; clearing must leave it empty.
            F.Form.Msg("a line");
            F.ClearLog();
            Assert.Equal("", F.Log);
        }

        [Fact]
        public void SerializeWritesTheLoadedCatalogAsXml()
        {
            var Loaded = F.Get<ComunicationClass>("DeviceCom").AtCommands;
            var FilePath = Path.GetTempFileName();
            AtCommandsDescriptionList.Serialize(new AtCommandsDescriptionList(Loaded.ToArray()), FilePath);

            // The written XML must use the Parmeters element name.
            Assert.Contains("<Parmeters>", File.ReadAllText(FilePath));
            AtCommandsDescriptionList Read;
            using (var Reader = new StreamReader(FilePath))
            {
                Read = (AtCommandsDescriptionList)new XmlSerializer(typeof(AtCommandsDescriptionList)).Deserialize(Reader);
            }
            // Flattens each command to name, type, count and name:type pairs; null Parameters
            // counts as empty, which leaves VER with a trailing space.
            string[] Describe(AtCommand[] Commands) => Commands.Select(c => c.Name + " " + c.Type + " " + c.NumberOfParameters + " "
                + string.Join(",", (c.Parameters ?? new AtParameter[0]).Select(p => p.Name + ":" + p.Type))).ToArray();
            Assert.Equal(new[] { "VER AtGet 0 ", "SETDFUMODE AtSet 1 ID:Byte4" }, Describe(Read.CommandList));
            // What is read back must equal what the form loaded.
            Assert.Equal(Describe(Loaded.ToArray()), Describe(Read.CommandList));
        }
    }
}
