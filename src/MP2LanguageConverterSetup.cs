/*
 * A Windows Forms tool that rewrites every *.xml language file in an input folder into another
 * layout in an output folder, one line at a time, by text matching rather than XML parsing. The
 * constructor restores the folders, plugin name, tab width and chosen mode from a settings file.
 * When the second argument is PROCESS, it schedules a one-shot timer that converts and quits;
 * otherwise the Process button starts ProcessFolder. ProcessFolder sends each file to one of three
 * converters, picked by the checked radio button, and each converter reads the tab width and
 * plugin name from the shared controls. All progress and errors go through textoutput, which
 * appends to a log file and to the status list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Timers;
using System.Windows.Forms;
using System.IO;
using System.Threading;

namespace MP2LanguageConverter
{
    /// <summary>
    /// The form holds the settings in its controls as well as the conversion logic, so the
    /// converters read control values and are started from button or timer events that run on the
    /// form's thread.
    /// </summary>
    public class MP2LanguageConverterSetup : System.Windows.Forms.Form
    {
        /// <summary>
        /// One-shot timer, created only in PROCESS mode and null otherwise; autoprocessing checks
        /// for null before unsubscribing.
        /// </summary>
        System.Timers.Timer m_timer;
        private IContainer components;
        private Button buttonExit;
        private Label label3;
        private Label label4;
        private TextBox textBoxInputFolder;
        private TextBox textBoxOutputFolder;
        private Button buttonProcess;
        private Button buttonInputFolder;
        private Button buttonOutputFolder;
        private ListView listView1;
        private ColumnHeader columnHeader1;
        private RadioButton radioButtonMP2Xmas;
        private RadioButton radioButtonMP2Summer;
        private NumericUpDown numericUpDownTabReplace;
        private Label label1;
        private TextBox textBoxPluginName;
        private Label label2;
        private RadioButton radioButtonM1Format;

        /// <summary>
        /// Both paths are relative, so they resolve against the current working directory; the
        /// constructor may replace SETTING_FILE with the first command-line argument.
        /// </summary>
        string SETTING_FILE = "MP2LanguageConverter.txt";
        string LOG_FILE = "MP2LanguageConverter.log";
        
        public MP2LanguageConverterSetup(string [] args)
        {
            InitializeComponent();

            // The log is restarted on each run, before its first line is written.
            if (File.Exists(LOG_FILE))
            {
                File.Delete(LOG_FILE);
            }
            textoutput("Mp2LanguageConverter");

            // The first argument names another settings file; surrounding quotes are stripped, and
            // if no file exists at that path the default name is kept without any message.
            if (args.Length >= 1)
            {
                string str = args[0].Replace("\"", "");
                if (File.Exists(str))
                {
                    SETTING_FILE = str;
                }
            }
            textoutput("Using log file " + LOG_FILE);

            // The settings file holds up to seven lines in the order buttonExit_Click writes them:
            // input folder, output folder, plugin name, tab width, then the three mode flags.
            // Missing trailing lines leave the designer defaults.
            if (File.Exists(SETTING_FILE))
            {
                textoutput("Using setting file " + SETTING_FILE);
                string[] lines = File.ReadAllLines(SETTING_FILE);
                if (lines.Length > 0)
                {
                    this.textBoxInputFolder.Text = lines[0];
                }
                if (lines.Length > 1)
                {
                    this.textBoxOutputFolder.Text = lines[1];
                }
                if (lines.Length > 2)
                {
                    this.textBoxPluginName.Text = lines[2];
                }
                if (lines.Length > 3)
                {
                    // Convert.ToInt32 throws on non-numeric text, and NumericUpDown throws if the
                    // value lies outside its Minimum..Maximum range (0..100 by default, none set
                    // in InitializeComponent); there is no try here, so either error escapes the
                    // constructor.
                    this.numericUpDownTabReplace.Value = Convert.ToInt32(lines[3]);
                }
                if (lines.Length > 4)
                {
                    // The three radio buttons share the form as container, so checking one
                    // unchecks the others. With lines True, False, False the first stays checked;
                    // with all False none is checked and ProcessFolder converts nothing.
                    this.radioButtonMP2Xmas.Checked = Convert.ToBoolean(lines[4]);
                }
                if (lines.Length > 5)
                {
                    this.radioButtonMP2Summer.Checked = Convert.ToBoolean(lines[5]);
                }
                if (lines.Length > 6)
                {
                    this.radioButtonM1Format.Checked = Convert.ToBoolean(lines[6]);
                }
            }

            // A second argument of PROCESS, in any letter case, runs the conversion unattended
            // with the settings just loaded.
            if (args.Length >= 2)
            {
                if (args[1].ToUpper() == "PROCESS")
                {
                    // System.Timers.Timer raises Elapsed on a thread-pool thread. With the handle
                    // made here, it passes its one Elapsed to the UI thread that owns the controls.
                    CreateHandle();
                    // A 10 ms interval with AutoReset false raises Elapsed once; the call is
                    // marshalled to the UI thread and runs when that thread processes messages.
                    m_timer = new System.Timers.Timer(10);
                    m_timer.SynchronizingObject = this;
                    m_timer.AutoReset = false;
                    m_timer.Enabled = true;
                    m_timer.Elapsed += new ElapsedEventHandler(autoprocessing);
                }
            }
        }
        /// <summary>
        /// The handler detaches itself first, runs the conversion, shows the log, then waits two
        /// seconds before quitting.
        /// </summary>
        public void autoprocessing(object sender, ElapsedEventArgs e)
        {
            if (m_timer != null)
            {
                m_timer.Elapsed -= new ElapsedEventHandler(autoprocessing);
            }
            // This path never calls buttonExit_Click, so the settings file is read but not
            // rewritten.
            ProcessFolder(textBoxInputFolder.Text, textBoxOutputFolder.Text);
            // DoEvents lets the status list repaint before Sleep blocks the UI thread, so the last
            // log lines stay visible during the pause.
            Application.DoEvents();
            Thread.Sleep(2000);
            Application.Exit();
        }

        private void buttonInputFolder_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog FolderPickerDlg = new FolderBrowserDialog();
            FolderPickerDlg.Description = "InputFolder: Select MP1 Language Folder (Contains strings_en.xml)";
            FolderPickerDlg.ShowNewFolderButton = false;

            // On cancel the text box keeps its old value; the trailing \n makes textoutput add an
            // empty status line after the message.
            if (FolderPickerDlg.ShowDialog() == DialogResult.OK)
            {
                textoutput("User selected folder is " + FolderPickerDlg.SelectedPath);
                textBoxInputFolder.Text = FolderPickerDlg.SelectedPath;
            }
            else
            {
                textoutput("User aborted\n");
            }
        }
        private void buttonOutputFolder_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog FolderPickerDlg = new FolderBrowserDialog();
            FolderPickerDlg.Description = "OutputFolder: Select MP2 Language Folder)";
            FolderPickerDlg.ShowNewFolderButton = false;

            // Same flow as the input picker; the chosen path is stored as given, and ProcessFolder
            // does not check that it exists.
            if (FolderPickerDlg.ShowDialog() == DialogResult.OK)
            {
                textoutput("User selected folder is " + FolderPickerDlg.SelectedPath);
                textBoxOutputFolder.Text = FolderPickerDlg.SelectedPath;
            }
            else
            {
                textoutput("User aborted\n");
            }
        }
        /// <summary>
        /// Only this handler writes the settings file: one value per line, separated by \n, in the
        /// order the constructor reads them back. Bools are written as True or False, which
        /// Convert.ToBoolean accepts. Closing the window any other way does not save.
        /// </summary>
        private void buttonExit_Click(object sender, EventArgs e)
        {
            //write saved settings
            File.WriteAllText(SETTING_FILE, this.textBoxInputFolder.Text + "\n" + 
                                            this.textBoxOutputFolder.Text + "\n" +
                                            this.textBoxPluginName.Text + "\n" +
                                            this.numericUpDownTabReplace.Value.ToString() + "\n" +
                                            this.radioButtonMP2Xmas.Checked.ToString() + "\n" +
                                            this.radioButtonMP2Summer.Checked.ToString() + "\n" +
                                            this.radioButtonM1Format.Checked.ToString());
            Close();
        }
        private void buttonProcess_Click(object sender, EventArgs e)
        {
            ProcessFolder(textBoxInputFolder.Text, textBoxOutputFolder.Text);
        }

        /// <summary>
        /// Converts only the top-level *.xml files of the input folder. Each output path is the
        /// output folder, a backslash and the same file name, so an existing file there is replaced
        /// and a .bak is kept. The first checked mode wins, and with none checked every file is
        /// skipped without a log line. A missing input folder makes GetFiles throw, which the catch
        /// below logs. Failures inside a file are caught by the converter, so the loop goes on to
        /// the next file.
        /// </summary>
        public void ProcessFolder(string inputfoldername, string outputfoldername)
        {
            try
            {

                DirectoryInfo d = new DirectoryInfo(inputfoldername);
                FileInfo[] Files = d.GetFiles("*.xml"); //Getting language XML files
                foreach(FileInfo filein in Files)
                {
                    string inputfilename = filein.FullName;
                    string outputfilename = outputfoldername + "\\" + filein.Name;

                    if(radioButtonMP2Xmas.Checked)
                    {
                        ProcessFile1(inputfilename, outputfilename);
                    }
                    else if (radioButtonMP2Summer.Checked)
                    {
                        ProcessFile2(inputfilename, outputfilename);
                    }
                    else if (radioButtonM1Format.Checked)
                    {
                        ProcessFile3(inputfilename, outputfilename);
                    }
                }
                // An empty message adds a blank separator line to the status list.
                textoutput("");
            }
            catch (Exception ex)
            {
                textoutput("ProcessFolder Exception: " + ex.Message);
            }
        }
        /// <summary>
        /// Rewrites an MP1 file line by line into the MP2 layout. Each &lt;String
        /// id="x"&gt;text&lt;/String&gt; line becomes &lt;String Name="x" Text="text"/&gt; at the
        /// original indent, and the section header takes the plugin name. The pair keyname/notdone
        /// carries an MP2STR rename from its comment line to the following String line. Every other
        /// line, including blank lines and the XML declaration, is copied with its tabs expanded.
        /// </summary>
        public void ProcessFile1(string inputfilename, string outputfilename)
        {
            textoutput("ProcessFile=" + inputfilename);
            try
            {
                string[] lines = File.ReadAllLines(inputfilename);
                string linesout = "";
                string keyname = "";
                bool notdone = false;
                string thisline = "";
                int stringcount = 0;
                
                foreach (string linequote in lines)
                {
                    //remove tab and other start whitespace and trailing whitespace
                    string spacechars = string.Empty;
                    // Each tab becomes N spaces, where N is the tab-replace value. With N = 4,
                    // "\t<String" becomes "    <String"; with N = 0 tabs are simply removed, and
                    // the indentation they gave is lost.
                    for (int cc = 0; cc < this.numericUpDownTabReplace.Value; cc++)
                    {
                        spacechars += " ";
                    }
                    string line = linequote.Replace("\t", spacechars);
                    // Root and section lines are replaced whole before the indent is measured, so
                    // <Language> is written unindented and the section line carries its own four
                    // spaces. The match is case-sensitive, and a line with "</Language" does not
                    // contain "<Language".
                    if (line.Contains("<Language"))
                    {
                        line = "<Language>";
                        keyname = "";
                        notdone = false;
                    }
                    else if (line.Contains("</Language"))
                    {
                        line = "</Language>";
                        keyname = "";
                        notdone = false;
                    }
                    else if (line.Contains("<Section name"))
                    {
                        line = "    <Section Name=\"" + textBoxPluginName.Text  +"\">";
                        keyname = "";
                        notdone = false;
                    }
                    else if (line.Contains("</Section>"))
                    {
                        line = "    </Section>";
                        keyname = "";
                        notdone = false;
                    }
                    string line2 = line;
                    string startwhitespace = "";
                    int startdel = 0, endcnt = 0;
                    // Only leading and trailing spaces are measured and removed; startwhitespace
                    // keeps the leading run, so generated lines reuse the input indent.
                    for (int i = 0; i < line2.Length; i++)
                    {
                        if (line2[i] != ' ') break;
                        startdel++;
                        startwhitespace += " ";
                    }
                    line2 = line2.Substring(startdel, line2.Length - startdel);
                    for (int i = (line2.Length - 1); i >= 0; i--)
                    {
                        if (line2[i] != ' ') break;
                        endcnt++;
                    }
                    line2 = line2.Substring(0, line2.Length - endcnt);

                    //if line contains a key marker write the key text in place of the marker
                    if (line2.Contains("<!-- MP2KEY:"))
                    {
                        // The offsets 12 and 11 are the marker lengths with and without the space,
                        // so they assume the marker starts the trimmed line. The text after an
                        // MP2KEY marker is written as an ordinary line at the original indent,
                        // with the closing --> removed.
                        line2 = line2.Substring(12, line2.Length - 12);
                        line2 = line2.Replace(" -->", "");
                        line2 = line2.Replace("-->", "");
                        thisline = startwhitespace + line2;
                        keyname = "";
                        notdone = false;
                    }
                    else if (line2.Contains("<!--MP2KEY:"))
                    {
                        line2 = line2.Substring(11, line2.Length - 11);
                        line2 = line2.Replace(" -->", "");
                        line2 = line2.Replace("-->", "");
                        thisline = startwhitespace + line2;
                        keyname = "";
                        notdone = false;
                    }
                    //if line contains MP1 link save as keyname and skip linefeed
                    else if (line2.Contains("<!-- MP2STR:"))  //save keyname as keyname, skip linefeed
                    {
                        // An MP2STR comment line is not written; its content becomes keyname, and
                        // notdone holds it for the next line. Any other kind of next line resets
                        // notdone, so both the rename and the comment are dropped.
                        line2 = line2.Substring(12, line2.Length - 12);
                        line2 = line2.Replace(" -->", "");
                        line2 = line2.Replace("-->", "");
                        keyname = line2;
                        notdone = true;
                        thisline = "--skipline--";
                    }
                    else if (line2.Contains("<!--MP2STR:"))  //save keyname as keyname, skip linefeed
                    {
                        line2 = line2.Substring(11, line2.Length - 11);
                        line2 = line2.Replace(" -->", "");
                        line2 = line2.Replace("-->", "");
                        keyname = line2;
                        notdone = true;
                        thisline = "--skipline--";
                    }
                    else if (line2.Contains("<!--"))
                    {
                        // Other comments are copied from the untrimmed line, indent included.
                        thisline = line;
                        keyname = "";
                        notdone = false;
                    }
                    else if (line2.Contains("<String id=\""))
                    {
                        // 12 is the length of <String id=". For "<String id=\"12\">Play</String>"
                        // this gives outname "12" and, after the two Replace calls, quote "Play".
                        // If the id has no closing quote, endquote reaches the end and outname is
                        // the rest of the line.
                        line2 = line2.Substring(12, line2.Length - 12);
                        int endquote = 0;
                        for (int i = 0; i < line2.Length; i++)
                        {
                            if (line2[i] == '\"') break;
                            endquote++;
                        }

                        string outname = line2.Substring(0, endquote);
                        if (line2.Length >= endquote)
                        {
                            line2 = line2.Substring(endquote, line2.Length - endquote);
                        }

                        line2 = line2.Replace("\">", "");
                        line2 = line2.Replace("</String>", "");

                        string quote = line2;
                        //specialprocessing
                        quote = SpecialProcessing(quote, outname);
                        // The text goes into a double-quoted attribute, so its quotes are escaped.
                        quote = quote.Replace("\"", "&quot;");
                       
                        // A pending rename swaps the names: after "<!-- MP2STR:NewKey -->", the
                        // line traced above yields "<!-- MP2STR:12 -->" and then <String
                        // Name="NewKey" Text="Play"/>, both at the String line's indent.
                        if (notdone)
                        {
                            thisline = startwhitespace + "<!-- MP2STR:" + outname + " -->" + Environment.NewLine +           
                            startwhitespace + "<String Name=\"" + keyname + "\" Text=\"" + quote + "\"/>";                                                                    
                            keyname = "";
                            notdone = false;
                        }
                        else
                        {
                            thisline = startwhitespace + "<String Name=\"" + outname + "\" Text=\"" + quote + "\"/>";
                        }
                        // Counts converted String lines only, for the summary log line.
                        stringcount++;                        
                    }
                    else
                    {
                        thisline = line;
                        keyname = "";
                        notdone = false;
                    }
                    // notdone is true only right after an MP2STR comment, which is the one case
                    // where nothing is appended; every written line ends with Environment.NewLine.
                    if (!notdone)
                    {
                        if (thisline != "--skipline--")
                        {
                            linesout = linesout + thisline + Environment.NewLine;
                        }
                    }
                }
                //if existing file and backup file
                if (File.Exists(outputfilename))
                {
                    // Keeps one backup generation: an older .bak is deleted first, because
                    // File.Move throws when the target already exists.
                    if (File.Exists(outputfilename + ".bak"))
                    {
                        File.Delete(outputfilename + ".bak");
                    }
                    File.Move(outputfilename, outputfilename + ".bak");
                }
                // File.WriteAllText without an encoding writes UTF-8 without a byte-order mark.
                File.WriteAllText(outputfilename, linesout);
                textoutput(stringcount.ToString() + " Strings written to file");
                textoutput(outputfilename + "\n\n\n");
            }
            catch (Exception ex)
            {
                textoutput("ProcessFile Exception: " + ex.Message);
            }            
        }

        /// <summary>
        /// Same line scan as ProcessFile1 with a different target. The root becomes
        /// &lt;resources&gt;, section lines are dropped, and each string becomes &lt;string
        /// name="Plugin.id"&gt;text&lt;/string&gt;, with the text left as element content. An
        /// MP2STR comment before a String line turns into "&lt;!-- MP1STR:oldid --&gt;" plus a
        /// string named after the comment's key. MP2KEY markers get no special handling here and
        /// pass through as ordinary comments.
        /// </summary>
        public void ProcessFile2(string inputfilename, string outputfilename)
        {
            textoutput("ProcessFile=" + inputfilename);
            try
            {
                string[] lines = File.ReadAllLines(inputfilename);
                string linesout = "";
                string keyname = "";
                bool notdone = false;
                string thisline = "";
                int stringcount = 0;

                foreach (string linequote in lines)
                {
                    //remove tab and other start whitespace and trailing whitespace
                    string spacechars = string.Empty;
                    for (int cc = 0; cc < this.numericUpDownTabReplace.Value; cc++)
                    {
                        spacechars += " ";
                    }
                    string line = linequote.Replace("\t", spacechars);
                    if (line.Contains("<Language"))
                    {
                        line = "<resources>";
                        keyname = "";
                        notdone = false;
                    }
                    else if (line.Contains("</Language"))
                    {
                        line = "</resources>";
                        keyname = "";
                        notdone = false;
                    }
                    else if (line.Contains("<Section name"))
                    {                        
                        // continue skips the output step, so section lines leave no trace and any
                        // pending MP2STR key is discarded.
                        keyname = "";
                        notdone = false;
                        continue;
                    }
                    else if (line.Contains("</Section>"))
                    {
                        keyname = "";
                        notdone = false;
                        continue;
                    }
                    string line2 = line;
                    string startwhitespace = "";
                    int startdel = 0, endcnt = 0;
                    for (int i = 0; i < line2.Length; i++)
                    {
                        if (line2[i] != ' ') break;
                        startdel++;
                        startwhitespace += " ";
                    }
                    line2 = line2.Substring(startdel, line2.Length - startdel);
                    for (int i = (line2.Length - 1); i >= 0; i--)
                    {
                        if (line2[i] != ' ') break;
                        endcnt++;
                    }
                    line2 = line2.Substring(0, line2.Length - endcnt);

                    if (line2.Contains("<!-- MP2STR:"))  //save keyname as keyname, skip linefeed
                    {
                        line2 = line2.Substring(12, line2.Length - 12);
                        line2 = line2.Replace(" -->", "");
                        line2 = line2.Replace("-->", "");
                        keyname = line2;
                        notdone = true;
                        thisline = "--skipline--";
                    }
                    else if (line2.Contains("<!--MP2STR:"))  //save keyname as keyname, skip linefeed
                    {
                        line2 = line2.Substring(11, line2.Length - 11);
                        line2 = line2.Replace(" -->", "");
                        line2 = line2.Replace("-->", "");
                        keyname = line2;
                        notdone = true;
                        thisline = "--skipline--";
                    }
                    else if (line2.Contains("<!--"))
                    {
                        thisline = line;
                        keyname = "";
                        notdone = false;
                    }
                    else if (line2.Contains("<String id=\""))
                    {
                        line2 = line2.Substring(12, line2.Length - 12);
                        int endquote = 0;
                        for (int i = 0; i < line2.Length; i++)
                        {
                            if (line2[i] == '\"') break;
                            endquote++;
                        }

                        string outname = line2.Substring(0, endquote);
                        if (line2.Length >= endquote)
                        {
                            line2 = line2.Substring(endquote, line2.Length - endquote);
                        }
                        line2 = line2.Replace("\">", "");
                        line2 = line2.Replace("</String>", "");


                        string quote = line2;
                        //specialprocessing
                        quote = SpecialProcessing(quote, outname);

                        if (notdone)
                        {
                            // With plugin name Foo, "<!-- MP2STR:NewKey -->" followed by <String
                            // id="12">Play</String> gives "<!-- MP1STR:12 -->" and <string
                            // name="Foo.NewKey">Play</string>. Without the comment the result is
                            // <string name="Foo.12">Play</string>.
                            thisline = startwhitespace + "<!-- MP1STR:" + outname + " -->" + Environment.NewLine +
                            startwhitespace + "<string name=\"" + textBoxPluginName.Text + "." + keyname + "\">" +
                            quote + "</string>";
                            keyname = "";
                            notdone = false;
                        }
                        else
                        {
                            thisline = startwhitespace + "<string name=\"" + textBoxPluginName.Text + "." + outname + "\">" +
                            quote + "</string>";
                        }
                        stringcount++;
                    }
                    else
                    {
                        thisline = line;
                        keyname = "";
                        notdone = false;
                    }
                    if (!notdone)
                    {
                        if (thisline != "--skipline--")
                        {
                            linesout = linesout + thisline + Environment.NewLine;
                        }
                    }
                }
                //if existing file and backup file
                if (File.Exists(outputfilename))
                {
                    if (File.Exists(outputfilename + ".bak"))
                    {
                        File.Delete(outputfilename + ".bak");
                    }
                    File.Move(outputfilename, outputfilename + ".bak");
                }
                File.WriteAllText(outputfilename, linesout);
                textoutput(stringcount.ToString() + " Strings written to file");
                textoutput(outputfilename + "\n\n\n");
            }
            catch (Exception ex)
            {
                textoutput("ProcessFile Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Reverses ProcessFile2: reads a &lt;resources&gt; file and writes an MP1-style
        /// &lt;Language&gt; file with all strings in one section named unmapped. Each line is
        /// unescaped first, the plugin prefix is stripped from names, and an MP1STR comment pairs
        /// with the next string the way MP2STR does in the other converters.
        /// </summary>
        public void ProcessFile3(string inputfilename, string outputfilename)
        {
            textoutput("ProcessFile=" + inputfilename);
            try
            {
                string[] lines = File.ReadAllLines(inputfilename);
                string linesout = "";
                string keyname = "";
                bool notdone = false;
                string thisline = "";
                int stringcount = 0;

                
                
                textoutput("Converting transifexreturnline");
                // Transifex writes line breaks as this character, and it is turned into a literal
                // \n below.
                string transifexreturnline = Convert.ToChar(9166).ToString();
                textoutput("Converting transifexreturnline=" + transifexreturnline);
                
                foreach (string linequote in lines)
                {
                    //remove tab and other start whitespace and trailing whitespace
                    string spacechars = string.Empty;
                    for (int cc = 0; cc < this.numericUpDownTabReplace.Value; cc++)
                    {
                        spacechars += " ";
                    }
                    string line = linequote.Replace("\t", spacechars);  //replace tab to spaces
                   

                    //tranifex changes carraige returns to hex chr 9166
                    line = line.Replace("\r", string.Empty);
                    // Line breaks inside a line, whether a line feed or the marker character,
                    // become the two characters backslash and n, so each string stays on one
                    // output line; an escaped \' becomes a plain apostrophe.
                    line = line.Replace("\n", "\\n");
                    line = line.Replace("\\'", "'");
                    line = line.Replace(transifexreturnline, "\\n");
                    // Only an exact <resources> tag matches, so a root element with attributes is
                    // copied unchanged. The replacement spans two lines, which the later steps
                    // treat as one line and copy as is.
                    if (line.Contains("<resources>"))
                    {
                        line = "<Language>" + Environment.NewLine + "  <Section name=\"unmapped\">";
                        keyname = "";
                        notdone = false;
                    }
                    else if (line.Contains("</resources>"))
                    {
                        line = "  </Section>" + Environment.NewLine + "</Language>";
                        keyname = "";
                        notdone = false;
                    }
                    string line2 = line;
                    string startwhitespace = "";
                    int startdel = 0, endcnt = 0;
                    for (int i = 0; i < line2.Length; i++)
                    {
                        if (line2[i] != ' ') break;
                        startdel++;
                        startwhitespace += " ";
                    }
                    line2 = line2.Substring(startdel, line2.Length - startdel);
                    for (int i = (line2.Length - 1); i >= 0; i--)
                    {
                        if (line2[i] != ' ') break;
                        endcnt++;
                    }
                    line2 = line2.Substring(0, line2.Length - endcnt);

                    if (line2.Contains("<!-- MP1STR:"))  //save keyname as keyname, skip linefeed
                    {
                        line2 = line2.Substring(12, line2.Length - 12);
                        line2 = line2.Replace(" -->", "");
                        line2 = line2.Replace("-->", "");
                        keyname = line2;
                        notdone = true;
                        thisline = "--skipline--";
                    }
                    else if (line2.Contains("<!--MP1STR:"))  //save keyname as keyname, skip linefeed
                    {
                        line2 = line2.Substring(11, line2.Length - 11);
                        line2 = line2.Replace(" -->", "");
                        line2 = line2.Replace("-->", "");
                        keyname = line2;
                        notdone = true;
                        thisline = "--skipline--";
                    }
                    else if (line2.Contains("<!--"))
                    {
                        thisline = line;
                        keyname = "";
                        notdone = false;
                    }
                    else if (line2.Contains("<string name=\""))
                    {
                        // 14 is the length of <string name=".
                        line2 = line2.Substring(14, line2.Length - 14);
                        int endquote = 0;
                        for (int i = 0; i < line2.Length; i++)
                        {
                            if (line2[i] == '\"') break;
                            endquote++;
                        }

                        string outname = line2.Substring(0, endquote);
                        // Every occurrence of the plugin name plus a dot is removed, not only a
                        // leading one: with plugin Foo, Foo.12 becomes 12. With an empty plugin
                        // name, every dot in the name is removed, so a.b becomes ab.
                        outname = outname.Replace(textBoxPluginName.Text + ".", string.Empty);
                        if (line2.Length >= endquote)
                        {
                            line2 = line2.Substring(endquote, line2.Length - endquote);
                        }
                        line2 = line2.Replace("\">", "");
                        line2 = line2.Replace("</string>", "");


                        string quote = line2;
                        //specialprocessing
                        quote = SpecialProcessing(quote, outname);

                        if (notdone)
                        {
                            // This undoes ProcessFile2's rename: "<!-- MP1STR:12 -->" followed by
                            // <string name="Foo.NewKey">Play</string> gives "<!-- MP2STR:NewKey
                            // -->" and <String id="12">Play</String>.
                            thisline = startwhitespace + "<!-- MP2STR:" + outname + " -->" + Environment.NewLine +
                            startwhitespace + "<String id=\"" + keyname + "\">" +
                            quote + "</String>";
                            keyname = "";
                            notdone = false;
                        }
                        else
                        {
                            thisline = startwhitespace + "<String id=\"" + outname + "\">" +
                            quote + "</String>";
                        }
                        stringcount++;
                    }
                    else
                    {
                        thisline = line;
                        keyname = "";
                        notdone = false;
                    }
                    if (!notdone)
                    {
                        if (thisline != "--skipline--")
                        {
                            linesout = linesout + thisline + Environment.NewLine;
                        }
                    }
                }
                //if existing file and backup file
                if (File.Exists(outputfilename))
                {
                    if (File.Exists(outputfilename + ".bak"))
                    {
                        File.Delete(outputfilename + ".bak");
                    }
                    File.Move(outputfilename, outputfilename + ".bak");
                }
                File.WriteAllText(outputfilename, linesout);
                textoutput(stringcount.ToString() + " Strings written to file");
                textoutput(outputfilename + "\n\n\n");
            }
            catch (Exception ex)
            {
                textoutput("ProcessFile Exception: " + ex.Message);
            }
        }
        /// <summary>
        /// Appends the message plus CRLF to the log, then shows it in the status list. A leading
        /// &lt;RED&gt;, &lt;YELLOW&gt; or &lt;GREEN&gt; tag picks the colour for every line of the
        /// message. The text is split on \n, so a message ending in "\n\n\n" adds three empty items
        /// after its text.
        /// </summary>
        private void textoutput(string textlines)
        {
            try
            {
                File.AppendAllText(LOG_FILE, textlines + "\r\n");
                string text;
                if (listView1 != null)
                {
                    Color colour;
                    if (textlines.StartsWith("<RED>"))
                    {
                        textlines = textlines.Substring(5, textlines.Length - 5);
                        colour = Color.Red;
                    }
                    else if (textlines.StartsWith("<YELLOW>"))
                    {
                        textlines = textlines.Substring(8, textlines.Length - 8);
                        colour = Color.Orange;
                    }
                    else if (textlines.StartsWith("<GREEN>"))
                    {
                        textlines = textlines.Substring(8, textlines.Length - 8);
                        colour = Color.Green;
                    }
                    else
                    {
                        colour = Color.Black;
                    }
                    char[] delimiterChars = { '\n' };
                    string[] lines = textlines.Split(delimiterChars);
                    
                    foreach (string lineout in lines)
                    {
                        text = lineout;
                        // Items are kept to 70 characters. The break goes at the last space
                        // between index 4 and 69, or at 69 when there is none; the space starts
                        // the remainder, which is prefixed with "+  ". A 100-character line
                        // without spaces gives a 69-character item and then "+  " plus 31
                        // characters, 34 in all.
                        while (text.Length > 70)
                        {
                            int wrap = 69;
                            for (int i = 69; i >= 4; i--)
                            {
                                if (text[i] == ' ')
                                {
                                    wrap = i;
                                    break;
                                }
                            }

                            string textout = text.Substring(0, wrap);
                            listView1.Items.Add(textout);
                            listView1.Items[listView1.Items.Count - 1].ForeColor = colour;
                            listView1.Items[listView1.Items.Count - 1].EnsureVisible();
                            text = "+  " + text.Substring(wrap, text.Length - wrap);
                        }
                        listView1.Items.Add(text);
                        listView1.Items[listView1.Items.Count - 1].ForeColor = colour;
                        listView1.Items[listView1.Items.Count - 1].EnsureVisible();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one while writing the log, is shown in a message box.
                MessageBox.Show(ex.Message, "Error:");
            }
        }

        /// <summary>
        /// Hook that all three converters apply to each string's text, together with its id or
        /// name; it returns the text unchanged, so per-string rewrites belong here. ProcessFile1
        /// escapes quotes only after this call.
        /// </summary>
        private string SpecialProcessing(string text, string tag)
        {
            //no special processing
            return text;
        }


        /// <summary>
        /// Releases designer-created components, then lets Form dispose its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout code. The MP2 Xmas radio button is created hidden, so it can become
        /// checked only through the settings file; the NumericUpDown keeps its default range.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonExit = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.textBoxInputFolder = new System.Windows.Forms.TextBox();
            this.textBoxOutputFolder = new System.Windows.Forms.TextBox();
            this.buttonProcess = new System.Windows.Forms.Button();
            this.buttonInputFolder = new System.Windows.Forms.Button();
            this.buttonOutputFolder = new System.Windows.Forms.Button();
            this.listView1 = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.radioButtonMP2Xmas = new System.Windows.Forms.RadioButton();
            this.radioButtonMP2Summer = new System.Windows.Forms.RadioButton();
            this.numericUpDownTabReplace = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxPluginName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.radioButtonM1Format = new System.Windows.Forms.RadioButton();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTabReplace)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonExit
            // 
            this.buttonExit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonExit.Location = new System.Drawing.Point(308, 318);
            this.buttonExit.Name = "buttonExit";
            this.buttonExit.Size = new System.Drawing.Size(92, 24);
            this.buttonExit.TabIndex = 11;
            this.buttonExit.Text = "Exit";
            this.buttonExit.UseVisualStyleBackColor = true;
            this.buttonExit.Click += new System.EventHandler(this.buttonExit_Click);
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(33, 214);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(66, 13);
            this.label3.TabIndex = 12;
            this.label3.Text = "Input Folder:";
            // 
            // label4
            // 
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(33, 265);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(74, 13);
            this.label4.TabIndex = 13;
            this.label4.Text = "Output Folder:";
            // 
            // textBoxInputFolder
            // 
            this.textBoxInputFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxInputFolder.Location = new System.Drawing.Point(36, 230);
            this.textBoxInputFolder.Name = "textBoxInputFolder";
            this.textBoxInputFolder.Size = new System.Drawing.Size(391, 20);
            this.textBoxInputFolder.TabIndex = 14;
            // 
            // textBoxOutputFolder
            // 
            this.textBoxOutputFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxOutputFolder.Location = new System.Drawing.Point(36, 281);
            this.textBoxOutputFolder.Name = "textBoxOutputFolder";
            this.textBoxOutputFolder.Size = new System.Drawing.Size(391, 20);
            this.textBoxOutputFolder.TabIndex = 15;
            // 
            // buttonProcess
            // 
            this.buttonProcess.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonProcess.Location = new System.Drawing.Point(133, 318);
            this.buttonProcess.Name = "buttonProcess";
            this.buttonProcess.Size = new System.Drawing.Size(92, 24);
            this.buttonProcess.TabIndex = 16;
            this.buttonProcess.Text = "Process";
            this.buttonProcess.UseVisualStyleBackColor = true;
            this.buttonProcess.Click += new System.EventHandler(this.buttonProcess_Click);
            // 
            // buttonInputFolder
            // 
            this.buttonInputFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonInputFolder.Location = new System.Drawing.Point(448, 226);
            this.buttonInputFolder.Name = "buttonInputFolder";
            this.buttonInputFolder.Size = new System.Drawing.Size(26, 26);
            this.buttonInputFolder.TabIndex = 31;
            this.buttonInputFolder.Text = "...";
            this.buttonInputFolder.UseVisualStyleBackColor = true;
            this.buttonInputFolder.Click += new System.EventHandler(this.buttonInputFolder_Click);
            // 
            // buttonOutputFolder
            // 
            this.buttonOutputFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOutputFolder.Location = new System.Drawing.Point(448, 275);
            this.buttonOutputFolder.Name = "buttonOutputFolder";
            this.buttonOutputFolder.Size = new System.Drawing.Size(26, 26);
            this.buttonOutputFolder.TabIndex = 32;
            this.buttonOutputFolder.Text = "...";
            this.buttonOutputFolder.UseVisualStyleBackColor = true;
            this.buttonOutputFolder.Click += new System.EventHandler(this.buttonOutputFolder_Click);
            // 
            // listView1
            // 
            this.listView1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.listView1.Location = new System.Drawing.Point(36, 61);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(438, 105);
            this.listView1.TabIndex = 33;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Status";
            this.columnHeader1.Width = 398;
            // 
            // radioButtonMP2Xmas
            // 
            this.radioButtonMP2Xmas.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.radioButtonMP2Xmas.AutoSize = true;
            this.radioButtonMP2Xmas.Location = new System.Drawing.Point(36, 180);
            this.radioButtonMP2Xmas.Name = "radioButtonMP2Xmas";
            this.radioButtonMP2Xmas.Size = new System.Drawing.Size(111, 17);
            this.radioButtonMP2Xmas.TabIndex = 34;
            this.radioButtonMP2Xmas.TabStop = true;
            this.radioButtonMP2Xmas.Text = "MP2 Xmas Edition";
            this.radioButtonMP2Xmas.UseVisualStyleBackColor = true;
            this.radioButtonMP2Xmas.Visible = false;
            // 
            // radioButtonMP2Summer
            // 
            this.radioButtonMP2Summer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.radioButtonMP2Summer.AutoSize = true;
            this.radioButtonMP2Summer.Location = new System.Drawing.Point(153, 180);
            this.radioButtonMP2Summer.Name = "radioButtonMP2Summer";
            this.radioButtonMP2Summer.Size = new System.Drawing.Size(82, 17);
            this.radioButtonMP2Summer.TabIndex = 35;
            this.radioButtonMP2Summer.TabStop = true;
            this.radioButtonMP2Summer.Text = "MP2 Format";
            this.radioButtonMP2Summer.UseVisualStyleBackColor = true;
            // 
            // numericUpDownTabReplace
            // 
            this.numericUpDownTabReplace.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.numericUpDownTabReplace.Location = new System.Drawing.Point(439, 23);
            this.numericUpDownTabReplace.Name = "numericUpDownTabReplace";
            this.numericUpDownTabReplace.Size = new System.Drawing.Size(35, 20);
            this.numericUpDownTabReplace.TabIndex = 36;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(300, 30);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(127, 13);
            this.label1.TabIndex = 37;
            this.label1.Text = "Replace Tabs by Spaces";
            // 
            // textBoxPluginName
            // 
            this.textBoxPluginName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxPluginName.Location = new System.Drawing.Point(36, 23);
            this.textBoxPluginName.Name = "textBoxPluginName";
            this.textBoxPluginName.Size = new System.Drawing.Size(137, 20);
            this.textBoxPluginName.TabIndex = 39;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(33, 7);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(92, 13);
            this.label2.TabIndex = 38;
            this.label2.Text = "MP2 Plugin Name";
            // 
            // radioButtonM1Format
            // 
            this.radioButtonM1Format.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.radioButtonM1Format.AutoSize = true;
            this.radioButtonM1Format.Location = new System.Drawing.Point(294, 180);
            this.radioButtonM1Format.Name = "radioButtonM1Format";
            this.radioButtonM1Format.Size = new System.Drawing.Size(82, 17);
            this.radioButtonM1Format.TabIndex = 42;
            this.radioButtonM1Format.TabStop = true;
            this.radioButtonM1Format.Text = "MP1 Format";
            this.radioButtonM1Format.UseVisualStyleBackColor = true;
            // 
            // MP2LanguageConverterSetup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(512, 363);
            this.Controls.Add(this.radioButtonM1Format);
            this.Controls.Add(this.textBoxPluginName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.numericUpDownTabReplace);
            this.Controls.Add(this.radioButtonMP2Summer);
            this.Controls.Add(this.radioButtonMP2Xmas);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.buttonOutputFolder);
            this.Controls.Add(this.buttonInputFolder);
            this.Controls.Add(this.buttonProcess);
            this.Controls.Add(this.textBoxOutputFolder);
            this.Controls.Add(this.textBoxInputFolder);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.buttonExit);
            this.Name = "MP2LanguageConverterSetup";
            this.Text = "MP2LanguageConverter";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTabReplace)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
