/*
 * Declares the delegate types for drive-factory and general events, and the event data that
 * carries the code of a sent command.
 */
using System;

namespace FDD_emu
{
    public delegate void DfEventHandler(object sender, DriveFactoryEventArgs e);
    /// <summary>
    /// Within FDD_emu this name hides System.EventHandler wherever it is used unqualified.
    /// </summary>
    public delegate void EventHandler(object sender, EventArgs e);

    /// <summary>
    /// Kód odeslaného příkazu pro událost LineIO.CmdSent
    /// </summary>
    public class CmdEventArgs : EventArgs
    {
        public CmdEventArgs(byte cmd)
        {
            this.Cmd = cmd;
        }

        public byte Cmd { get; set; }
    }
}
