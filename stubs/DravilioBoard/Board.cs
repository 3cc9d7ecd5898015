// Stand-in for a Dravilio board behind its USB serial adapter. It talks on its standard input and
// output, which plug-board.sh joins to a pseudo-terminal with socat. Its protocol is the one the
// program's command classes speak:
//   application mode  requests STX, command, length, payload, CRC-8, ETX; replies STX, command,
//                     length, payload, CRC-8, ACK; 0x1F "ZReBoot" restarts it into its bootloader
//   bootloader mode   "PROG" CR LF is answered "ZBOOT>"; "*NAME:ARG#" CR is echoed, then answered
//                     "*NAME:VALUE#" CR LF; DL starts an XMODEM (checksum) receive into the flash
// The flash is kept in the file given, so that a run can be checked against the firmware sent.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Threading;

namespace DravilioBoard
{
    /// <summary>
    /// A Dravilio board: its details, its mode and its flash
    /// </summary>
    public class Board
    {
        private const byte soh = 0x01;
        private const byte stx = 0x02;
        private const byte etx = 0x03;
        private const byte eot = 0x04;
        private const byte ack = 0x06;
        private const byte nak = 0x15;
        private const byte can = 0x18;
        private const int restartMs = 200;

        private Stream input;
        private Stream output;
        private BlockingCollection<int> received = new BlockingCollection<int>();

        private string serialNumber;
        private string flashFile;
        private string hardwareRevision = "HW-A";
        private string bootloaderPartNumber = "ZPN-BOOT-0001";
        private string bootloaderVersion = "1.0.0.0";
        private string firmwarePartNumber = "ZPN-APP-0001";
        private string firmwareVersion = "1.0.0.0";
        private bool bootloaderMode;
        private bool eraseEnabled;
        private bool applicationComplete;

        /// <summary>
        /// mono DravilioBoard.exe SERIAL FLASH-FILE [--bootloader] [--hardware REV]
        /// [--bootloader-part PN] [--bootloader-version A.B.C.D] [--firmware-part PN]
        /// [--firmware-version A.B.C.D]
        /// </summary>
        public static void Main(string[] args)
        {
            Board board = new Board(args);
            board.Serve();
        }

        /// <summary>
        /// A board from its command line
        /// </summary>
        private Board(string[] args)
        {
            serialNumber = args[0];
            flashFile = args[1];
            for (int i = 2; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--bootloader": bootloaderMode = true; break;
                    case "--hardware": hardwareRevision = args[++i]; break;
                    case "--bootloader-part": bootloaderPartNumber = args[++i]; break;
                    case "--bootloader-version": bootloaderVersion = args[++i]; break;
                    case "--firmware-part": firmwarePartNumber = args[++i]; break;
                    case "--firmware-version": firmwareVersion = args[++i]; break;
                    default: throw new ArgumentException("Unknown option " + args[i]);
                }
            }
            if (!File.Exists(flashFile))
            {
                File.WriteAllBytes(flashFile, new byte[0]);
            }
            input = Console.OpenStandardInput();
            output = Console.OpenStandardOutput();
        }

        /// <summary>
        /// Answers the host until its side closes
        /// </summary>
        private void Serve()
        {
            Thread reader = new Thread(ReadInput);
            reader.IsBackground = true;
            reader.Start();
            try
            {
                while (true)
                {
                    if (bootloaderMode)
                    {
                        ServeBootloaderLine();
                    }
                    else
                    {
                        ServeApplicationFrame();
                    }
                }
            }
            catch (EndOfStreamException)
            {
                // The host's side closed: the board is unplugged
            }
        }

        /// <summary>
        /// Moves every byte the host sends into the received queue; -1 marks the end
        /// </summary>
        private void ReadInput()
        {
            byte[] buffer = new byte[4096];
            int count;
            while ((count = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    received.Add(buffer[i]);
                }
            }
            received.Add(-1);
        }

        /// <summary>
        /// The next byte from the host, or -1 after the timeout
        /// </summary>
        private int Next(int timeoutMs = Timeout.Infinite)
        {
            int value;
            if (!received.TryTake(out value, timeoutMs))
            {
                return -1;
            }
            if (value == -1)
            {
                throw new EndOfStreamException();
            }
            return value;
        }

        private void Send(params byte[] data)
        {
            output.Write(data, 0, data.Length);
            output.Flush();
        }

        private void Send(string text)
        {
            Send(Encoding.ASCII.GetBytes(text));
        }

        #region Application mode
        /// <summary>
        /// Reads one request frame and answers it; a frame whose CRC or ETX is wrong is dropped
        /// </summary>
        private void ServeApplicationFrame()
        {
            if (Next() != stx)
            {
                return;
            }
            byte command = (byte)Next();
            byte[] payload = new byte[Next()];
            for (int i = 0; i < payload.Length; i++)
            {
                payload[i] = (byte)Next();
            }
            if (Next() != Crc8(payload) || Next() != etx)
            {
                return;
            }
            switch (command)
            {
                case 0x0C: Reply(command, Encoding.ASCII.GetBytes(hardwareRevision)); break;
                case 0x0B: Reply(command, Encoding.ASCII.GetBytes(serialNumber)); break;
                case 0x0D: Reply(command, Encoding.ASCII.GetBytes(bootloaderPartNumber)); break;
                case 0x09: Reply(command, Version(bootloaderVersion)); break;
                case 0x0A: Reply(command, Version(firmwareVersion)); break;
                case 0x0E: Reply(command, Encoding.ASCII.GetBytes(firmwarePartNumber)); break;
                case 0x1F:
                    if (Encoding.ASCII.GetString(payload) == "ZReBoot")
                    {
                        Reply(command, new byte[0]);
                        Restart(true);
                    }
                    break;
            }
        }

        private void Reply(byte command, byte[] payload)
        {
            MemoryStream frame = new MemoryStream();
            frame.WriteByte(stx);
            frame.WriteByte(command);
            frame.WriteByte((byte)payload.Length);
            frame.Write(payload, 0, payload.Length);
            frame.WriteByte(Crc8(payload));
            frame.WriteByte(ack);
            Send(frame.ToArray());
        }

        /// <summary>
        /// "A.B.C.D" as four 16-bit numbers, low byte first
        /// </summary>
        private static byte[] Version(string version)
        {
            string[] parts = version.Split('.');
            byte[] data = new byte[8];
            for (int i = 0; i < 4; i++)
            {
                ushort part = ushort.Parse(parts[i]);
                data[2 * i] = (byte)(part & 0xFF);
                data[2 * i + 1] = (byte)(part >> 8);
            }
            return data;
        }

        /// <summary>
        /// CRC-8 over the payload: reflected polynomial 0x8C, starting at 0
        /// </summary>
        private static byte Crc8(byte[] data)
        {
            byte crc = 0;
            foreach (byte value in data)
            {
                crc ^= value;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (byte)((crc & 0x01) != 0 ? (crc >> 1) ^ 0x8C : crc >> 1);
                }
            }
            return crc;
        }
        #endregion

        #region Bootloader mode
        /// <summary>
        /// Reads one line, echoing each byte as a terminal does, and answers it
        /// </summary>
        private void ServeBootloaderLine()
        {
            StringBuilder line = new StringBuilder();
            int value;
            while ((value = Next()) != '\r' && value != '\n')
            {
                line.Append((char)value);
                Send((byte)value);
            }
            Send((byte)value);
            string text = line.ToString();
            if (text == "PROG")
            {
                Send("ZBOOT>");
            }
            else if (text.StartsWith("*") && text.EndsWith("#") && text.IndexOf(':') > 0)
            {
                string name = text.Substring(1, text.IndexOf(':') - 1);
                string answer = Answer(name);
                if (answer != null)
                {
                    Send("*" + name + ":" + answer + "#\r\n");
                }
                if (name == "RB")
                {
                    Restart(false);
                }
            }
        }

        /// <summary>
        /// The answer to a bootloader command, or null for none
        /// </summary>
        private string Answer(string name)
        {
            switch (name)
            {
                case "HWVER": return hardwareRevision;
                case "SNUM": return serialNumber;
                case "PNUM": return bootloaderPartNumber;
                case "BTVER": return bootloaderVersion;
                case "EN":
                    eraseEnabled = true;
                    return "OK";
                case "ER":
                    if (!eraseEnabled)
                    {
                        return "LOCKED";
                    }
                    eraseEnabled = false;
                    applicationComplete = false;
                    File.WriteAllBytes(flashFile, new byte[0]);
                    return "OK";
                case "DL":
                    ReceiveFirmware();
                    return null;
                case "CR": return applicationComplete ? "OK" : "BADCODE";
                case "RB": return "OK";
                default: return "UNKNOWN";
            }
        }

        /// <summary>
        /// XMODEM receive in checksum mode: NAK about once a second until the first block; a good
        /// block in sequence is written and ACKed, a repeated one ACKed, a bad one NAKed; EOT ends
        /// it, and CAN or ten silent seconds abandon it
        /// </summary>
        private void ReceiveFirmware()
        {
            int blocksWritten = 0;
            int silentSeconds = 0;
            while (true)
            {
                int value = Next(1000);
                silentSeconds = (value == -1) ? silentSeconds + 1 : 0;
                if (value == -1)
                {
                    if (silentSeconds == 10)
                    {
                        return;
                    }
                    Send(nak);
                }
                else if (value == eot)
                {
                    Send(ack);
                    applicationComplete = blocksWritten > 0;
                    return;
                }
                else if (value == can)
                {
                    return;
                }
                else if (value == soh)
                {
                    byte[] block = new byte[131];
                    int length = 0;
                    while (length < block.Length && (value = Next(1000)) != -1)
                    {
                        block[length++] = (byte)value;
                    }
                    byte sum = 0;
                    for (int i = 2; i < 130; i++)
                    {
                        sum += block[i];
                    }
                    if (length < block.Length || block[0] + block[1] != 255 || sum != block[130])
                    {
                        Send(nak);
                    }
                    else if (block[0] == (byte)(blocksWritten + 1))
                    {
                        using (FileStream flash = new FileStream(flashFile, FileMode.OpenOrCreate))
                        {
                            flash.Seek(blocksWritten * 128L, SeekOrigin.Begin);
                            flash.Write(block, 2, 128);
                        }
                        blocksWritten++;
                        Send(ack);
                    }
                    else if (block[0] == (byte)blocksWritten)
                    {
                        Send(ack);
                    }
                    else
                    {
                        Send(nak);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Restarts the board: into its bootloader, which announces itself, or into its application
        /// </summary>
        private void Restart(bool intoBootloader)
        {
            Thread.Sleep(restartMs);
            bootloaderMode = intoBootloader;
            eraseEnabled = false;
            if (intoBootloader)
            {
                Send("zBoot:");
            }
        }
    }
}
