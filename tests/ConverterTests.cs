/*
 * Tests drive the converter form without a user. Each test writes an input strings_en.xml and a
 * settings file into its own temporary folder, builds the form from that settings path, and then
 * calls ProcessFolder, clicks a button or starts the program in a separate process. The test then
 * checks what was written. Three tests cover the layouts chosen by the settings' three radio
 * lines. The others cover the unattended PROCESS run, saving settings on exit, and the log and
 * backup behaviour.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using MP2LanguageConverter;
using Xunit;

// The form writes its log into the working directory, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MP2LanguageConverter.Tests
{
    public class ConverterTests
    {
        [DllImport("libX11")]
        static extern IntPtr XOpenDisplay(IntPtr name);

        /// <summary>
        /// Windows Forms keeps a failed first connection to the display for the whole run, and under
        /// Xvfb that first connection has been seen to fail now and then, so wait until the display
        /// answers. The connection stays open, so the server does not reset before the forms connect.
        /// </summary>
        static ConverterTests()
        {
            // Up to 50 tries 200 ms apart, about ten seconds in all; if every try fails, the loop
            // just ends without raising anything.
            for (int i = 0; i < 50 && XOpenDisplay(IntPtr.Zero) == IntPtr.Zero; i++)
                Thread.Sleep(200);
        }

        /// <summary>
        /// xUnit makes a new class instance for each test, so each test gets a fresh folder under a
        /// new GUID.
        /// </summary>
        string folder = Path.Combine(Path.GetTempPath(), "mp2lc-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The expected outputs end their lines with the platform newline, while every input uses a
        /// bare \n.
        /// </summary>
        string NL = Environment.NewLine;

        /// <summary>
        /// Writes the input file and a settings file whose lines 5 to 7 pick the layout, and
        /// returns the settings file path.
        /// </summary>
        string Prepare(string input, string radios)
        {
            Directory.CreateDirectory(Path.Combine(folder, "in"));
            Directory.CreateDirectory(Path.Combine(folder, "out"));
            File.WriteAllText(Path.Combine(folder, "in", "strings_en.xml"), input);
            string settings = Path.Combine(folder, "settings.txt");
            // The settings lines are, in order: input folder, output folder, plugin name, the tab
            // replace count 2 (read back into numericUpDownTabReplace), then the three radio
            // values.
            File.WriteAllText(settings, Path.Combine(folder, "in") + "\n" + Path.Combine(folder, "out") +
                                        "\nMyPlugin\n2\n" + radios);
            return settings;
        }

        string Convert(string input, string radios)
        {
            // Only the settings path is passed, without PROCESS, so ProcessFolder is called
            // directly and the form is disposed afterwards.
            using (MP2LanguageConverterSetup form = new MP2LanguageConverterSetup(new[] { Prepare(input, radios) }))
            {
                form.ProcessFolder(Path.Combine(folder, "in"), Path.Combine(folder, "out"));
            }
            // The output file keeps the input file's name.
            return File.ReadAllText(Path.Combine(folder, "out", "strings_en.xml"));
        }

        [Fact]
        public void Mp2FormatWritesResources()
        {
            // Names come from the MP2STR comments. String 1 follows "MP2STR:Title", so it becomes
            // MyPlugin.Title and the comment turns into MP1STR:1. String 2 has no such comment, so
            // its id gives MyPlugin.2. Plain comments pass through, and two tabs at 2 spaces each
            // become 4 spaces.
            string output = Convert("<Language name=\"English\">\n\t<Section name=\"unmapped\">\n" +
                                    "\t\t<!-- MP2STR:Title -->\n\t\t<String id=\"1\">Play</String>\n" +
                                    "\t\t<!-- a comment -->\n\t\t<String id=\"2\">Stop</String>\n" +
                                    "\t</Section>\n</Language>\n", "False\nTrue\nFalse");

            Assert.Equal("<resources>" + NL +
                         "    <!-- MP1STR:1 -->" + NL +
                         "    <string name=\"MyPlugin.Title\">Play</string>" + NL +
                         "    <!-- a comment -->" + NL +
                         "    <string name=\"MyPlugin.2\">Stop</string>" + NL +
                         "</resources>" + NL, output);
        }

        [Fact]
        public void Mp1FormatWritesStringIds()
        {
            // This is the reverse direction. The name part after the plugin prefix becomes an
            // MP2STR comment for string 1. The escaped \' becomes ', and the U+23CE character
            // becomes a literal \n. The section is written as "unmapped".
            string output = Convert("<resources>\n  <!-- MP1STR:1 -->\n" +
                                    "  <string name=\"MyPlugin.Title\">Don\\'t\u23CEstop</string>\n" +
                                    "  <string name=\"MyPlugin.2\">Stop</string>\n</resources>\n", "False\nFalse\nTrue");

            Assert.Equal("<Language>" + NL +
                         "  <Section name=\"unmapped\">" + NL +
                         "  <!-- MP2STR:Title -->" + NL +
                         "  <String id=\"1\">Don't\\nstop</String>" + NL +
                         "  <String id=\"2\">Stop</String>" + NL +
                         "  </Section>" + NL +
                         "</Language>" + NL, output);
        }

        [Fact]
        public void Mp2XmasEditionWritesNameAndText()
        {
            // The MP2KEY comment is written as its bare text, and the MP2STR name moves into a
            // Name attribute with the comment now holding id 1. Quotes in the text become &quot;,
            // and the section takes the plugin name instead of "old".
            string output = Convert("<Language name=\"English\">\n  <Section name=\"old\">\n" +
                                    "    <!-- MP2KEY:Key text -->\n    <!-- MP2STR:Title -->\n" +
                                    "    <String id=\"1\">Play</String>\n    <String id=\"2\">Say \"hi\"</String>\n" +
                                    "  </Section>\n</Language>\n", "True\nFalse\nFalse");

            Assert.Equal("<Language>" + NL +
                         "    <Section Name=\"MyPlugin\">" + NL +
                         "    Key text" + NL +
                         "    <!-- MP2STR:1 -->" + NL +
                         "    <String Name=\"Title\" Text=\"Play\"/>" + NL +
                         "    <String Name=\"2\" Text=\"Say &quot;hi&quot;\"/>" + NL +
                         "    </Section>" + NL +
                         "</Language>" + NL, output);
        }

        [Fact]
        public void ProcessArgumentConvertsAndQuits()
        {
            string settings = Prepare("<resources>\n  <string name=\"MyPlugin.2\">Stop</string>\n</resources>\n",
                                      "False\nFalse\nTrue");
            // The built assembly runs under mono with the settings path and then PROCESS. The
            // working directory is the test folder, so the log lands there.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + typeof(MP2LanguageConverterSetup).Assembly.Location +
                                                         "\" \"" + settings + "\" PROCESS");
            info.UseShellExecute = false;
            info.WorkingDirectory = folder;
            using (Process process = Process.Start(info))
            {
                // The process must end by itself within 60 seconds, which shows the PROCESS run
                // closes the form when done.
                Assert.True(process.WaitForExit(60000), "the unattended run did not end");
            }
            Assert.Contains("<String id=\"2\">Stop</String>", File.ReadAllText(Path.Combine(folder, "out", "strings_en.xml")));
        }

        [Fact]
        public void ExitSavesTheSettings()
        {
            string settings = Prepare("", "False\nTrue\nFalse");
            MP2LanguageConverterSetup form = new MP2LanguageConverterSetup(new[] { settings });
            // Button.PerformClick only raises Click when the button can be selected, which needs
            // the form to be visible.
            form.Show();
            // Controls[name] searches only the form's direct children, so these controls must sit
            // directly on the form.
            form.Controls["textBoxPluginName"].Text = "Other";
            ((Button)form.Controls["buttonExit"]).PerformClick();

            // The exit button writes all seven settings lines back, including the changed plugin
            // name.
            string[] expected = { Path.Combine(folder, "in"), Path.Combine(folder, "out"), "Other", "2", "False", "True", "False" };
            Assert.Equal(expected, File.ReadAllLines(settings));
            // A second form built from the saved file must bring back each value into its control.
            using (MP2LanguageConverterSetup again = new MP2LanguageConverterSetup(new[] { settings }))
            {
                Assert.Equal("Other", again.Controls["textBoxPluginName"].Text);
                Assert.Equal(2m, ((NumericUpDown)again.Controls["numericUpDownTabReplace"]).Value);
                Assert.True(((RadioButton)again.Controls["radioButtonMP2Summer"]).Checked);
                Assert.Equal(expected[1], again.Controls["textBoxOutputFolder"].Text);
            }
        }

        [Fact]
        public void ErrorsAreLoggedAndOutputIsBackedUp()
        {
            // The input is a single bare String element with no surrounding Language or Section
            // element.
            string settings = Prepare("<String id=\"1\">First</String>\n", "False\nTrue\nFalse");
            using (MP2LanguageConverterSetup form = new MP2LanguageConverterSetup(new[] { settings }))
            {
                // A missing input folder is caught and logged in MP2LanguageConverter.log in the
                // working directory, not thrown to the caller.
                form.ProcessFolder(Path.Combine(folder, "missing"), Path.Combine(folder, "out"));
                Assert.Contains("ProcessFolder Exception", File.ReadAllText("MP2LanguageConverter.log"));

                form.ProcessFolder(Path.Combine(folder, "in"), Path.Combine(folder, "out"));
                File.WriteAllText(Path.Combine(folder, "in", "strings_en.xml"), "<String id=\"1\">Second</String>\n");
                // Converting again over an existing output moves the earlier file to
                // strings_en.xml.bak, as the two checks below show.
                form.ProcessFolder(Path.Combine(folder, "in"), Path.Combine(folder, "out"));
            }
            Assert.Contains("First", File.ReadAllText(Path.Combine(folder, "out", "strings_en.xml.bak")));
            Assert.Contains("Second", File.ReadAllText(Path.Combine(folder, "out", "strings_en.xml")));
        }
    }
}
