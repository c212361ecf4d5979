/*
 * Starts a small window that shows values read through the shared settings, ini and user classes.
 * The language comes from the server admin settings and the display colour from Example.ini, both
 * kept in one folder. A copied user is changed to show that the copy and the original are
 * separate. The results are shown as lines in a read-only text box inside a LoggingForm, placed at
 * the bottom right of the screen.
 */
using System;
using System.IO;
using System.Windows.Forms;
using BRATEVEL.BTD200.Common;
using BRATEVEL.Common;

namespace BRATEVEL.Example
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // The first command-line argument names the folder for both files; with no arguments
            // the folder that holds the executable is used.
            string folder = args.Length > 0 ? args[0] : Application.StartupPath;

            string language = "English";
            bool missing;
            // Language is passed by ref and keeps "English" when there is no settings file; in
            // that case Read creates the file and sets missing.
            new XMLServerAdminSettings.XMLServerAdminSettings(folder).Read(ref language, out missing);

            IniFile ini = new IniFile(Path.Combine(folder, "Example.ini"));
            string[] colNames;
            int[] colValues;
            ini.SetDefaultColourNames(out colNames, out colValues);
            // Passing true writes the light red default into the ini when the key is absent, so
            // the next run finds a Colour entry to edit.
            int colour = ini.ReadColour("Display", "Colour", IniFile.iniLightRed, true, ref colNames, ref colValues);

            User user = new User() { ID = 1, UserName = "admin" };
            User copy = user.Copy();
            copy.UserName = "guest";

            TextBox textBox = new TextBox() { Multiline = true, ReadOnly = true };
            textBox.Lines = new[]
            {
                "Language: " + language + (missing ? " (settings file was missing and has been created)" : ""),
                "Colour: " + ini.NameFromColour(ref colNames, ref colValues, colour) + " (0x" + colour.ToString("X6") + ")",
                "User: " + user.UserName + ", copy: " + copy.UserName,
            };
            // A manual start position keeps the later move to the corner from being replaced by
            // the system's default placement when the form is shown.
            LoggingForm form = new LoggingForm() { StartPosition = FormStartPosition.Manual };
            form.SetTextBox(textBox, 8);
            form.MoveToBottomRight();
            Application.Run(form);
        }
    }
}
