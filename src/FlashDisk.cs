/*
 * Lists USB disk drives through WMI, pairing each drive's device ID with the caption of the first
 * logical disk found under its partitions, which is its drive letter.
 */
namespace FDD_emu
{
    using System;
    using System.Management;

    internal class FlashDisk
    {
        public FD[] getList()
        {
            int pocetDisku = 0;
            FD[] fdArray = null;
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Caption, DeviceID FROM Win32_DiskDrive WHERE InterfaceType='USB'");
                ManagementObjectCollection collection = searcher.Get();
                // The array is sized for every USB disk, but a disk with no lettered partition
                // does not advance pocetDisku, so the next disk reuses its entry; trailing entries
                // can stay null or keep an FD whose caption is null.
                fdArray = new FD[collection.Count];
                foreach (ManagementObject disk in collection)
                {
                    fdArray[pocetDisku] = new FD();
                    fdArray[pocetDisku].deviceID = disk["DeviceID"].ToString();
                    foreach (ManagementObject oddil in new ManagementObjectSearcher("ASSOCIATORS OF {Win32_DiskDrive.DeviceID='" + disk["DeviceID"] + "'} WHERE AssocClass = Win32_DiskDriveToDiskPartition").Get())
                    {
                        foreach (ManagementObject logickyDisk in new ManagementObjectSearcher("ASSOCIATORS OF {Win32_DiskPartition.DeviceID='" + oddil["DeviceID"] + "'} WHERE AssocClass = Win32_LogicalDiskToPartition").Get())
                        {
                            fdArray[pocetDisku].caption = logickyDisk["Caption"].ToString();
                            // Only the first logical disk of the first lettered partition is
                            // taken; the break leaves the inner loop, the first lettered
                            // partition ends the disk's partitions and pocetDisku moves on once
                            // per disk.
                            break;
                        }
                        if (fdArray[pocetDisku].caption != null)
                        {
                            pocetDisku++;
                            break;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // A WMI failure is only printed, and the partly filled array is returned, or null
                // if the failure came before the array was made.
                Console.WriteLine("error: " + exception.ToString());
            }
            return fdArray;
        }
    }
}
