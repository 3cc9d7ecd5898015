/*
 * Builds a reset command whose argument bytes are the ASCII form of a fixed text, and shortens the
 * exchange and inter-byte timeouts set on the base command.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;

using QuadaBex.DeviceClasses.Communications;

namespace QuadaBex.DeviceClasses.ApplicationCommands
{
    [CLSCompliant(true)]
    public class ResetCmd : Command
    {  
        #region Instance Fields

        const byte commandMessage = 0x1F;   // this is the the Application Reset Message
        /// <summary>
        /// Encoding the text as Unicode and then converting it to ASCII gives one byte per
        /// character, so the seven characters become seven argument bytes.
        /// </summary>
        private byte[] argumentBuffer = Encoding.Convert(System.Text.Encoding.Unicode, System.Text.Encoding.ASCII, System.Text.Encoding.Unicode.GetBytes("ZReBoot"));

        #endregion

        #region Constructors

        public ResetCmd(DeviceCommunications coms)
            : base(coms)
        {
            this.SetCommand(commandMessage, argumentBuffer);
            this.ExchangeTimeoutMS = 250;
            this.InterByteTimeoutMS = 50;
        }
                
        #endregion
    }
}
