using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The tests share the display, the working directory and the WMI_SERIAL_PORTS setting
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuadaBex.Tests
{
    /// <summary>
    /// Drives the program's windows as a person would: pumps the message loop, answers dialogs and
    /// reads the form's controls.
    /// </summary>
    internal static class Ui
    {
        private static ResourceManager localization = new ResourceManager("QuadaBex.LocalisationResources.Localization", typeof(MainForm).Assembly);

        static Ui()
        {
            // The error beeps go to ALSA's null device: with no sound card, a beep's thread blocks
            // and the test run's application domain never unloads
            string alsaConfig = Path.Combine(TempFolder(), "asound.conf");
            File.WriteAllText(alsaConfig, "pcm.!default { type null }\n");
            Environment.SetEnvironmentVariable("ALSA_CONFIG_PATH", alsaConfig);
        }

        /// <summary>
        /// A localized text of the program
        /// </summary>
        public static string Text(string name)
        {
            return localization.GetString(name);
        }

        /// <summary>
        /// Runs a test body on a thread of its own, so that its message queue (and any quit message
        /// that Application.Exit posts to it) ends with it
        /// </summary>
        public static void OnOwnThread(Action body)
        {
            Exception failure = null;
            Thread thread = new Thread(delegate()
            {
                try
                {
                    body();
                }
                catch (Exception e)
                {
                    failure = e;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (failure != null)
            {
                throw new Exception(failure.Message, failure);
            }
        }

        /// <summary>
        /// Pumps the message loop until the condition holds, failing after the timeout unless the
        /// wait is only a pause
        /// </summary>
        public static void WaitFor(Func<bool> condition, int timeoutMs = 20000, bool mustHold = true)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    Assert.False(mustHold, "Timed out waiting for the program");
                    return;
                }
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Opens the wizard as Program.Main does, without command-line arguments
        /// </summary>
        public static MainForm OpenWizard()
        {
            MainForm wizard = new MainForm(false, null, null);
            wizard.Show();
            return wizard;
        }

        /// <summary>
        /// Runs the programming engine as the wizard does, on a window of its own; errors collects
        /// the errors it reports
        /// </summary>
        public static void WithEngine(Action<ProgrammerWrapper> body, List<HandledErrorEventArgs.ErrorType> errors = null)
        {
            OnOwnThread(delegate
            {
                using (Form host = new Form())
                {
                    // The engine marshals its events through the window's handle
                    IntPtr handle = host.Handle;
                    ProgrammerWrapper engine = new ProgrammerWrapper(host);
                    engine.FileStatusUpdateEventHandler += delegate { };
                    engine.DeviceDetailsUpdateEventHandler += delegate { };
                    engine.HandledErrorEventHandler += delegate(object sender, HandledErrorEventArgs e)
                    {
                        if (errors != null)
                        {
                            errors.Add(e.Error);
                        }
                    };
                    try
                    {
                        body(engine);
                    }
                    finally
                    {
                        engine.RequestStop();
                        WaitFor(() => engine.ThreadStopped);
                        engine.Dispose();
                    }
                }
            });
        }

        /// <summary>
        /// Closes the wizard and lets its worker stop
        /// </summary>
        public static void Close(Form wizard)
        {
            if (!wizard.IsDisposed)
            {
                wizard.Close();
            }
            Application.DoEvents();
        }

        /// <summary>
        /// A private field of the form, such as one of its controls
        /// </summary>
        public static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// The text in the wizard's status bar
        /// </summary>
        public static string Status(MainForm wizard)
        {
            return Get<ToolStripStatusLabel>(wizard, "toolStripStatusMessage").Text;
        }

        /// <summary>
        /// Answers the next modal dialog: fill, if given, runs on it, then the button with the text
        /// is clicked. Returns the dialog's caption once it has been answered.
        /// </summary>
        public static Func<string> AnswerNextDialog(string buttonText, Action<Form> fill = null)
        {
            string caption = null;
            DateTime end = DateTime.Now.AddSeconds(30);
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    Button button = Find<Button>(form, b => b.Text == buttonText);
                    if (form.Modal && form.Visible && button != null)
                    {
                        timer.Stop();
                        caption = form.Text;
                        if (fill != null)
                        {
                            fill(form);
                        }
                        button.PerformClick();
                        return;
                    }
                }
                if (DateTime.Now > end)
                {
                    timer.Stop();
                }
            };
            timer.Start();
            return delegate { return caption; };
        }

        /// <summary>
        /// Chooses a firmware file through the File tab's open button and its dialog
        /// </summary>
        public static void ChooseFile(MainForm wizard, string path)
        {
            AnswerNextDialog("Open", dialog => Find<ComboBox>(dialog, c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path);
            Get<Button>(wizard, "buFileOpen").PerformClick();
        }

        /// <summary>
        /// The first control below the parent that matches
        /// </summary>
        public static T Find<T>(Control parent, Func<T, bool> match) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                T found = (child as T != null && match((T)child)) ? (T)child : Find(child, match);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// A new empty folder for a test's files
        /// </summary>
        public static string TempFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "quadabex-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// A file of the given size in a new folder
        /// </summary>
        public static string FirmwareFile(int length)
        {
            string path = Path.Combine(TempFolder(), "firmware.bin.crc");
            byte[] data = new byte[length];
            new Random(length).NextBytes(data);
            File.WriteAllBytes(path, data);
            return path;
        }

        /// <summary>
        /// Plugs in the serial ports the WMI stand-in reports: one "DeviceID, tab, PNPDeviceID" line
        /// each. Returns the ports file.
        /// </summary>
        public static string PlugPorts(params string[] lines)
        {
            string portsFile = Path.Combine(TempFolder(), "ports.txt");
            File.WriteAllLines(portsFile, lines);
            Environment.SetEnvironmentVariable("WMI_SERIAL_PORTS", portsFile);
            return portsFile;
        }

        /// <summary>
        /// The ports-file line of a Dravilio device
        /// </summary>
        public static string DravilioPort(string deviceId, string serialNumber)
        {
            return deviceId + "\tUSB\\VID_10C4&PID_81E8&MI_00\\" + serialNumber + "_0";
        }

        /// <summary>
        /// The entries of the Devices tab's list, sorted
        /// </summary>
        public static List<string> DeviceListEntries(MainForm wizard)
        {
            List<string> entries = new List<string>();
            foreach (object item in Get<ComboBox>(wizard, "comboBoxDeviceList").Items)
            {
                entries.Add((string)item);
            }
            entries.Sort(StringComparer.Ordinal);
            return entries;
        }
    }
}
