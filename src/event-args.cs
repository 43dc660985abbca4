using System;

namespace FDD_emu
{
    public delegate void DfEventHandler(object sender, DriveFactoryEventArgs e);
    public delegate void EventHandler(object sender, EventArgs e);
}
