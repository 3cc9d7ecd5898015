/*
 * Starts the application. It opens a comma-delimited trace log, records details about the machine,
 * reads the /F and /S command-line options, runs the main form until it closes, and returns the
 * form's ReturnValue as the process exit code. The log file stays open for the whole run and is
 * flushed and closed only after the form has been disposed.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using System.Threading;

using QuadaBex.DeviceClasses;

namespace QuadaBex
{
    /// <summary>
    /// <Table>
    /// <TH><TD>Name</TD><TD>Purpose</TD></TH>
    /// <TR><TD>Program</TD><TD>contains the main entry point for the program along with some utility methods.</TD></TR>
    /// </Table>
    /// </summary>
    [CLSCompliant(true)]
    public static class Program
    {
        /// <summary>
        /// The entry point of the program.
        /// </summary>
        [STAThread]
        private static int Main(
            string[] args)
        {
            // This switch gates only the startup information block below.
            TraceSwitch mainProgramTrace = new TraceSwitch("main program Trace", "Displays general trace messages");
            MainForm mainForm;
            FileStream logFileStream;
            string fileNameParameter = null;
            string serialNumberParameter = null;
            int returnValue;

            // FileMode.Create replaces any eventlog.csv already in the current working directory.
            logFileStream = new FileStream("eventlog.csv", FileMode.Create);
            DelimitedListTraceListener loggingListener = new DelimitedListTraceListener(logFileStream, "logfile");
            loggingListener.Delimiter = ",";
            // Each trace record gets these extra fields, separated by the comma delimiter.
            loggingListener.TraceOutputOptions = TraceOptions.LogicalOperationStack | TraceOptions.DateTime | TraceOptions.Timestamp | TraceOptions.ProcessId | TraceOptions.ThreadId;
            Trace.Listeners.Add(loggingListener);

            // Only this block depends on the switch; the command-line messages below are written
            // regardless of its level.
            if (mainProgramTrace.TraceInfo)
            {
                Trace.TraceInformation("QuadaBex Version " + Application.ProductVersion);
                Trace.TraceInformation("Operating system: " + Environment.OSVersion.ToString());
                Trace.TraceInformation("CLR version: " + Environment.Version.ToString());
                Trace.TraceInformation("System Type: " + ComputerInformation.SystemType());
                Trace.TraceInformation("Processor: " + ComputerInformation.ProcessorName());
                Trace.TraceInformation("RAM: " + ComputerInformation.Memory());
                Trace.TraceInformation("Command line: " + Environment.CommandLine);
                Trace.TraceInformation("Date: " + DateTime.Now.ToLongDateString());
                Trace.TraceInformation("Time: " + DateTime.Now.ToLongTimeString());
                Trace.TraceInformation("Computer name: " + Environment.MachineName);
                Trace.TraceInformation("User name: " + Environment.UserName);
            }

            // command line args
            for (int i = 0; i < args.Length; i++)
            {
                // Options match regardless of case and take the next argument as their value. With
                // {"/f", "a.bin", "/S"}, the file name becomes "a.bin" and the trailing "/S" has
                // no value, so it is logged as not recognised.
                if ("/F".CompareTo(args[i].ToUpper(CultureInfo.CurrentUICulture)) == 0 && args.Length > i + 1)
                {
                    i++;
                    fileNameParameter = args[i];
                    Trace.TraceInformation("Command line arg set filename as: " + fileNameParameter);
                }
                else if ("/S".CompareTo(args[i].ToUpper(CultureInfo.CurrentUICulture)) == 0 && args.Length > i + 1)
                {   // Serial number is always expected as an argument, an empty string is OK to indicate no serial number
                    i++;
                    serialNumberParameter = args[i];
                    Trace.TraceInformation("Command line arg set serial number as: " + serialNumberParameter);
                }
                else
                {
                    Trace.TraceInformation("Command line arg not recognised: " + args[i]);
                }
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // The first argument is true whenever any argument was given, recognised or not.
            mainForm = new MainForm(args.Length > 0, fileNameParameter, serialNumberParameter);

            // The handler is attached before Application.Run, so exceptions on the UI thread
            // during the run reach the form.
            Application.ThreadException += new ThreadExceptionEventHandler(mainForm.ApplicationThreadException);

            Application.Run(mainForm);

            // Read before Dispose so the exit code comes from the form while it still exists.
            returnValue = mainForm.ReturnValue;

            // Release the resources used by the main form
            mainForm.Dispose();

            // Flushing before the stream is closed writes out any buffered trace records.
            foreach (TraceListener traceListener in Trace.Listeners)
            {
                traceListener.Flush();
            }
            logFileStream.Close();

            return returnValue;
        }
    }
}
