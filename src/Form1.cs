/*
 * Main window that builds one chain of LineIO, FsIO_RS232 and DriveFactory and runs every button
 * action on it through proved, which turns any exception into a log message. pripoj creates the
 * chain on first use and rebuilds it whenever the port or baud rate in the controls changes, so
 * every handler calls it before touching lineIO, fsIO or driveFactory. The disk list lives in
 * driveFactory.SeznamDisket and is picked by list box position, so Activate, Save and Files need a
 * list loaded on the same chain first. Progress events from DriveFactory move the progress bar.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;

namespace FDD_emu
{
    /// <summary>
    /// Hlavní okno: vytváří LineIO, FsIO_RS232 a DriveFactory a spouští nad nimi jednotlivé akce
    /// </summary>
    public partial class Form1 : Form
    {
        private LineIO lineIO = null;
        private FsIO_RS232 fsIO = null;
        private DriveFactory driveFactory = null;

        public Form1()
        {
            InitializeComponent();
            comboBoxPort.Items.AddRange(SerialPort.GetPortNames());
            if (comboBoxPort.Items.Count > 0) comboBoxPort.SelectedIndex = 0;

            // Route log text to the text box and the status label, and write the log file next to
            // the executable.
            Logger.addTextBox(textBoxLog);
            Logger.setToolStripStatusLabel(toolStripStatusLabel);
            Logger.setFileName(Path.Combine(Application.StartupPath, "FDD_emu.log"));
        }

        /// <summary>
        /// Při prvním použití nebo po změně portu či rychlosti vytvoří linku, FsIO a DriveFactory znovu
        /// </summary>
        private DriveFactory pripoj()
        {
            int baudRate = (int)numericUpDownBaud.Value;
            // A new port name or baud rate, for example 115200 changed to 9600, discards the whole
            // chain, including the disk list held by the old DriveFactory.
            if (lineIO == null || lineIO.portName != comboBoxPort.Text || lineIO.baudRate != baudRate)
            {
                // Close the old serial port before a new LineIO is made, so the old object no
                // longer holds the port.
                if (lineIO != null) lineIO.sp.Close();
                lineIO = new LineIO(comboBoxPort.Text, baudRate);
                lineIO.PongReceived += (s, e) => zaloguj("Pong přijat");

                fsIO = new FsIO_RS232();
                fsIO.LineIo = lineIO;

                driveFactory = new DriveFactory();
                driveFactory.FsIO = fsIO;
                // Formatting and reading both report the disk number, which posunProgress turns
                // into a bar position.
                driveFactory.FloppyFormatted += (s, e) => posunProgress(e.CisloDiskety);
                driveFactory.DisketaPrectena += (s, e) => posunProgress(e.CisloDiskety);
                driveFactory.FormatDone += (s, e) => zaloguj("Formátování karty dokončeno");
            }
            return driveFactory;
        }

        private void zaloguj(string text)
        {
            Logger.addMessage(text, false);
            Logger.logToFile(DateTime.Now + " " + text);
        }

        private void posunProgress(uint cisloDiskety)
        {
            // Disk numbers start at 0, so disk 2 sets the bar to 3, and the last of pocet disks
            // fills a bar whose Maximum is pocet. Update repaints at once rather than waiting for
            // the message loop.
            progressBar.Value = (int)cisloDiskety + 1;
            progressBar.Update();
        }

        /// <summary>
        /// Chybu akce ukáže uživateli
        /// </summary>
        private void proved(Action akce)
        {
            // Nothing is rethrown. An action that fails stops at the failing step, and steps
            // already done stay done.
            try
            {
                akce();
            }
            catch (Exception ex)
            {
                Logger.addMessage(ex.Message, true);
            }
        }

        private Floppy vybranaDisketa()
        {
            // Thrown here rather than indexing with -1. proved shows the message.
            if (listBoxDiskety.SelectedIndex < 0) throw new Exception("Není vybrána disketa");
            return pripoj().SeznamDisket[listBoxDiskety.SelectedIndex];
        }

        private void buttonPing_Click(object sender, EventArgs e)
        {
            // pripoj runs first so lineIO exists. The reply is logged by the PongReceived handler
            // wired in pripoj.
            proved(() => { pripoj(); lineIO.sendPing(); });
        }

        private void buttonFormat_Click(object sender, EventArgs e)
        {
            proved(() =>
            {
                // Disks are numbered 0 to pocet-1, all 2.88 MB with a new FAT12. Maximum is set
                // before makeDrive so every progress value fits.
                int pocet = (int)numericUpDownPocet.Value;
                Floppy[] diskety = new Floppy[pocet];
                for (int i = 0; i < pocet; i++)
                {
                    diskety[i] = new Floppy();
                    diskety[i].CisloDiskety = i;
                    diskety[i].TypDiskety = (int)DriveFactory.FLOPPY_2880;
                    diskety[i].Fat = new FAT12();
                }
                pripoj().SeznamDisket = diskety;
                progressBar.Maximum = pocet;
                driveFactory.makeDrive(pocet);
            });
        }

        private void buttonNacist_Click(object sender, EventArgs e)
        {
            proved(() =>
            {
                listBoxDiskety.Items.Clear();
                progressBar.Maximum = 100;
                // Any type other than FLOPPY_2880 is shown as 1.44 MB.
                foreach (Floppy f in pripoj().readSeznamDisket())
                {
                    listBoxDiskety.Items.Add(f.CisloDiskety + ": " + f.Fat.VolumeLabel + ", " + f.Fat.VolumeSerialNum + ", "
                        + (f.TypDiskety == DriveFactory.FLOPPY_2880 ? "2,88 MB" : "1,44 MB"));
                }
            });
        }

        private void buttonAktivovat_Click(object sender, EventArgs e)
        {
            proved(() =>
            {
                Floppy disketa = vybranaDisketa();
                driveFactory.makeDriveActive(disketa);
                zaloguj("Aktivní je disketa " + disketa.CisloDiskety);
            });
        }

        private void buttonUlozit_Click(object sender, EventArgs e)
        {
            proved(() =>
            {
                Floppy disketa = vybranaDisketa();
                driveFactory.saveDrive(disketa);
                zaloguj("Aktivní disketa uložena do diskety " + disketa.CisloDiskety);
            });
        }

        private void buttonSoubory_Click(object sender, EventArgs e)
        {
            proved(() =>
            {
                Floppy disketa = vybranaDisketa();
                fsIO.Fat = disketa.Fat;
                // Disk n starts at slot n+1; slot 0 holds the active image, which CardTests reads
                // at sector 0. Fat and SectorOffset must be set before the three reads below,
                // which read relative to them.
                fsIO.SectorOffset = (uint)((disketa.CisloDiskety + 1) * DriveFactory.FLOPPY_2880_CELKEM_SEKTORU);
                disketa.FATClustery = fsIO.readFatSectors();
                disketa.RootDirClustery = fsIO.readRootDirSectors();
                disketa.DataClustery = fsIO.readDataSectors();

                Fat12DirFactory dirFactory = new Fat12DirFactory();
                dirFactory.FATClustery = disketa.FATClustery;
                dirFactory.RootDirClustery = disketa.RootDirClustery;
                dirFactory.DataClustery = disketa.DataClustery;
                // Parses the FAT, root directory and data buffers into the DirEntry tree shown
                // below.
                dirFactory.getListFromByteField();

                treeViewSoubory.Nodes.Clear();
                pridejUzly(treeViewSoubory.Nodes, dirFactory.DirEntry);
            });
        }

        private void pridejUzly(TreeNodeCollection uzly, FATDirEntry adresar)
        {
            // Recurse only into entries marked MaPodadresare. Files become leaf nodes.
            foreach (FATDirEntry polozka in adresar.Podadresare)
            {
                TreeNode uzel = uzly.Add(polozka.ToString());
                if (polozka.MaPodadresare) pridejUzly(uzel.Nodes, polozka);
            }
        }

        private void buttonUsb_Click(object sender, EventArgs e)
        {
            proved(() =>
            {
                listBoxUsb.Items.Clear();
                FD[] disky = new FlashDisk().getList();
                // A null list is an error for proved to show, while null entries in the list are
                // skipped.
                if (disky == null) throw new Exception("Seznam USB disků se nepodařilo načíst");
                foreach (FD fd in disky)
                {
                    if (fd != null) listBoxUsb.Items.Add(fd.caption + " " + fd.deviceID);
                }
            });
        }
    }
}
