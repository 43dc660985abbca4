namespace FDD_emu
{
    using System;
    using System.Management;

    internal class FlashDisk
    {
        public FD[] getList()
        {
            int num = 0;
            FD[] fdArray = null;
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Caption, DeviceID FROM Win32_DiskDrive WHERE InterfaceType='USB'");
                ManagementObjectCollection collection = searcher.Get();
                // The array is sized to the USB disk count, but a slot is filled only when a disk
                // has a lettered partition, so trailing entries can stay null.
                fdArray = new FD[collection.Count];
                foreach (ManagementObject obj2 in collection)
                {
                    fdArray[num] = new FD();
                    fdArray[num].deviceID = obj2["DeviceID"].ToString();
                    // The drive's DeviceID goes into the WQL text unescaped, as the query reads
                    // it.
                    foreach (ManagementObject obj3 in new ManagementObjectSearcher("ASSOCIATORS OF {Win32_DiskDrive.DeviceID='" + obj2["DeviceID"] + "'} WHERE AssocClass = Win32_DiskDriveToDiskPartition").Get())
                    {
                        foreach (ManagementObject obj4 in new ManagementObjectSearcher("ASSOCIATORS OF {Win32_DiskPartition.DeviceID='" + obj3["DeviceID"] + "'} WHERE AssocClass = Win32_LogicalDiskToPartition").Get())
                        {
                            fdArray[num].caption = obj4["Caption"].ToString();
                            // Only the first logical disk of the first lettered partition is
                            // taken; the break leaves the inner loop, the first lettered
                            // partition ends the disk's partitions and num moves on once per disk.
                            break;
                        }
                        if (fdArray[num].caption != null)
                        {
                            num++;
                            break;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine("error: " + exception.ToString());
            }
            return fdArray;
        }
    }
}
