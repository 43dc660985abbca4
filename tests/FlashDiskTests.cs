using System;
using System.IO;
using System.Linq;
using Xunit;

namespace FDD_emu
{
    public class FlashDiskTests
    {
        [Fact]
        public void ListsLetteredUsbDiskOnly()
        {
            string popis = Path.GetTempFileName();
            File.WriteAllLines(popis, new[]
            {
                "Win32_DiskDrive\tDeviceID=\\\\.\\PHYSICALDRIVE0\tCaption=Pevny disk\tInterfaceType=IDE",
                "Win32_DiskPartition\tDeviceID=Disk #0, Partition #0\tWin32_DiskDrive=\\\\.\\PHYSICALDRIVE0",
                "Win32_LogicalDisk\tCaption=C:\tWin32_DiskPartition=Disk #0, Partition #0",
                "Win32_DiskDrive\tDeviceID=\\\\.\\PHYSICALDRIVE1\tCaption=Flash bez oddilu\tInterfaceType=USB",
                "Win32_DiskDrive\tDeviceID=\\\\.\\PHYSICALDRIVE2\tCaption=Flash\tInterfaceType=USB",
                "Win32_DiskPartition\tDeviceID=Disk #2, Partition #0\tWin32_DiskDrive=\\\\.\\PHYSICALDRIVE2",
                "Win32_LogicalDisk\tCaption=F:\tWin32_DiskPartition=Disk #2, Partition #0",
            });
            Environment.SetEnvironmentVariable("FDD_EMU_WMI", popis);

            FD[] disky = new FlashDisk().getList();

            FD flash = disky.Single(d => d != null && d.caption != null);
            Assert.Equal("\\\\.\\PHYSICALDRIVE2", flash.deviceID);
            Assert.Equal("F:", flash.caption);
            Assert.DoesNotContain(disky, d => d != null && (d.deviceID.EndsWith("0") || d.caption == "C:"));
        }
    }
}
