/*
 * Builds a fake WMI listing in a temporary file, names it in FDD_EMU_WMI and checks that
 * FlashDisk.getList reports only USB drives that carry a drive letter, each drive once. The
 * listing has tab-separated key=value lines that tie each logical disk to a partition and each
 * partition to a physical drive through their DeviceID values.
 */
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
            // Drive 0 is IDE with C:, drive 1 is USB without partitions, drive 2 is USB with F:
            // and G:, and drive 3 is USB with H:, so the expected result is drive 2 as F: and
            // drive 3 as H:.
            File.WriteAllLines(popis, new[]
            {
                "Win32_DiskDrive\tDeviceID=\\\\.\\PHYSICALDRIVE0\tCaption=Pevny disk\tInterfaceType=IDE",
                "Win32_DiskPartition\tDeviceID=Disk #0, Partition #0\tWin32_DiskDrive=\\\\.\\PHYSICALDRIVE0",
                "Win32_LogicalDisk\tCaption=C:\tWin32_DiskPartition=Disk #0, Partition #0",
                "Win32_DiskDrive\tDeviceID=\\\\.\\PHYSICALDRIVE1\tCaption=Flash bez oddilu\tInterfaceType=USB",
                "Win32_DiskDrive\tDeviceID=\\\\.\\PHYSICALDRIVE2\tCaption=Flash\tInterfaceType=USB",
                "Win32_DiskPartition\tDeviceID=Disk #2, Partition #0\tWin32_DiskDrive=\\\\.\\PHYSICALDRIVE2",
                "Win32_LogicalDisk\tCaption=F:\tWin32_DiskPartition=Disk #2, Partition #0",
                "Win32_DiskPartition\tDeviceID=Disk #2, Partition #1\tWin32_DiskDrive=\\\\.\\PHYSICALDRIVE2",
                "Win32_LogicalDisk\tCaption=G:\tWin32_DiskPartition=Disk #2, Partition #1",
                "Win32_DiskDrive\tDeviceID=\\\\.\\PHYSICALDRIVE3\tCaption=Flash 2\tInterfaceType=USB",
                "Win32_DiskPartition\tDeviceID=Disk #3, Partition #0\tWin32_DiskDrive=\\\\.\\PHYSICALDRIVE3",
                "Win32_LogicalDisk\tCaption=H:\tWin32_DiskPartition=Disk #3, Partition #0",
            });
            Environment.SetEnvironmentVariable("FDD_EMU_WMI", popis);

            FD[] disky = new FlashDisk().getList();

            // Disk se dvema oddily s pismenem je v seznamu jednou, s prvnim pismenem
            FD[] flash = disky.Where(d => d != null && d.caption != null).ToArray();
            Assert.Equal(new[] { "\\\\.\\PHYSICALDRIVE2", "\\\\.\\PHYSICALDRIVE3" }, flash.Select(d => d.deviceID));
            Assert.Equal(new[] { "F:", "H:" }, flash.Select(d => d.caption));
            // Null slots are skipped here too, and neither the IDE drive 0 nor its C: may appear
            // at all.
            Assert.DoesNotContain(disky, d => d != null && (d.deviceID.EndsWith("0") || d.caption == "C:"));
        }
    }
}
