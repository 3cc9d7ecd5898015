using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace QuadaBex.Tests
{
    /// <summary>
    /// Serial devices on pseudo-terminals: the board stand-in, a port where nothing answers, and a
    /// peer that the test itself plays
    /// </summary>
    internal sealed class Devices : IDisposable
    {
        private Process process;

        /// <summary>
        /// The port the program opens
        /// </summary>
        public string Port { get; private set; }

        /// <summary>
        /// The board stand-in's flash file
        /// </summary>
        public string Flash { get; private set; }

        // The test's own end of a peer's pseudo-terminal pair, one stream each way: Mono's
        // FileStream writes back what it has read when it writes on the same stream
        private FileStream fromProgram;
        private FileStream toProgram;

        private Devices(string port, string program, string arguments)
        {
            Assert.Contains("libmodemlines.so", Environment.GetEnvironmentVariable("LD_PRELOAD") ?? "");
            Port = port;
            ProcessStartInfo start = new ProcessStartInfo(program, arguments);
            start.UseShellExecute = false;
            process = Process.Start(start);
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!File.Exists(port))
            {
                Assert.True(DateTime.Now < end, "The pseudo-terminal did not appear");
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Plugs in a board stand-in with its README command; its line goes into the ports file
        /// </summary>
        public static Devices PlugBoard(string portsFile, string serialNumber, string options = "")
        {
            string folder = Path.GetDirectoryName(portsFile);
            string port = Path.Combine(folder, "tty" + serialNumber);
            Devices board = new Devices(port, Path.Combine(RepositoryRoot(), "stubs", "DravilioBoard", "plug-board.sh"), port + " " + serialNumber + " " + Path.Combine(folder, serialNumber + ".flash") + " " + options);
            board.Flash = Path.Combine(folder, serialNumber + ".flash");
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!File.ReadAllText(portsFile).Contains(serialNumber))
            {
                Assert.True(DateTime.Now < end, "The board did not plug in");
                Thread.Sleep(50);
            }
            return board;
        }

        /// <summary>
        /// A port where nothing answers
        /// </summary>
        public static Devices Silent(string port)
        {
            return new Devices(port, "socat", "PTY,link=" + port + ",rawer EXEC:\"sleep 600\"");
        }

        /// <summary>
        /// A port whose other end the test reads and writes through ReadFromProgram and
        /// SendToProgram
        /// </summary>
        public static Devices Peer(string port)
        {
            Devices peer = new Devices(port, "socat", "PTY,link=" + port + ",rawer PTY,link=" + port + ".peer,rawer");
            while (!File.Exists(port + ".peer"))
            {
                Thread.Sleep(50);
            }
            peer.fromProgram = new FileStream(port + ".peer", FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            peer.toProgram = new FileStream(port + ".peer", FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
            return peer;
        }

        /// <summary>
        /// The next count bytes the program sent to a peer
        /// </summary>
        public byte[] ReadFromProgram(int count)
        {
            byte[] data = new byte[count];
            int length = 0;
            while (length < count)
            {
                length += fromProgram.Read(data, length, count - length);
            }
            return data;
        }

        /// <summary>
        /// Sends bytes to the program from a peer
        /// </summary>
        public void SendToProgram(params byte[] data)
        {
            toProgram.Write(data, 0, data.Length);
            toProgram.Flush();
        }

        /// <summary>
        /// Unplugs the device: the stand-in takes its line out of the ports file
        /// </summary>
        public void Dispose()
        {
            if (fromProgram != null)
            {
                fromProgram.Dispose();
                toProgram.Dispose();
            }
            Process.Start("kill", "-TERM " + process.Id).WaitForExit();
            process.WaitForExit(10000);
        }

        /// <summary>
        /// The checkout's top folder
        /// </summary>
        public static string RepositoryRoot()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(folder, "QuadaBex.slnx")))
            {
                folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
            }
            return folder;
        }
    }
}
