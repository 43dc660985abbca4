using System;
using System.Collections.Concurrent;
using System.IO.Ports;
using System.Threading;
using System.Linq;

namespace FDD_emu
{
    /// <summary>
    /// Host side of the serial link. Every command goes out as a fixed 32-byte frame, and every
    /// reply is a fixed 32-byte frame, except the sector that follows the reply to
    /// CMD_READ_SECTOR: 512 data bytes and their big-endian CRC16. The caller waits on a semaphore
    /// until the receive handler has collected a full reply.
    /// </summary>
    class LineIO
    {
        public const int REPLY_TIMEOUT_MS = 1000;
        public const int TX_RETRIES = 6;
        public const int TXBUFFER_SIZE = 32;
        public const int RXBUFFER_SIZE = 512 + 2;

        public const byte REPLY_OK = 1;
        public const byte REPLY_CRCOK = 4;
        public const byte CMD_GET_ACTIVE_FLOPPY = 1;
        public const byte CMD_PING = 2;
        public const byte CMD_WRITE_SECTOR = 3;
        public const byte CMD_READ_SECTOR = 4;
        public const byte CMD_COPY_SECTORS = 5;
        public const byte CMD_SET_DISP_VAL = 6;
        public const byte CMD_GET_MMC_CID = 8;
        public const byte CMD_GET_MMC_CSD = 9;
        public const byte CMD_LED0_TOGGLE = 10;
        public const byte CMD_SET_FLOPPY_NUM = 11;
        public const byte CMD_SET_PHYDRIVE_PARS = 12;
        public const byte CMD_SET_BUTTONS_ENABLED = 13;

        public event EventHandler SectorWrote;
        public event EventHandler SectorRead;
        public event EventHandler Timeout;
        public event EventHandler ByteReceived;
        public event EventHandler CmdSent;
        public event EventHandler ReplyReceived;
        public event EventHandler PongReceived;

        public string portName;
        public int baudRate;

        /// <summary>
        /// The DataReceived thread releases this once for each complete reply, and getReply
        /// consumes it. The maximum count of 2 means that if two replies stay unconsumed, a third
        /// Release throws SemaphoreFullException.
        /// </summary>
        private Semaphore pokracovat = new Semaphore(0, 2);
        public SerialPort sp = new SerialPort();
        private Crc16Ccitt crc = new Crc16Ccitt(Crc16Ccitt.InitialCrcValue.Zeros);
        private Crc7 crc7 = new Crc7();

        private byte cmd = 0xff;

        public byte ReceivedReplyCode = 0;

        public byte[] ReceiveBuffer;
        int ReceiveByteIndex = 0;
        // Prijate odpovedi, ktere jeste nevyzvedl getReply
        private ConcurrentQueue<byte[]> odpovedi = new ConcurrentQueue<byte[]>();
        // Delka ocekavane odpovedi: ramec, po potvrzeni CMD_READ_SECTOR sektor s CRC16
        int delkaOdpovedi = TXBUFFER_SIZE;
        public byte[] TransmitBuffer;
        public int BytesInBuffer = 0;

        uint recCmdCounter = 0;
        uint sentRepCounter = 0;

        public LineIO(string portName, int baudRate)
        {
            ReceiveBuffer = new byte[RXBUFFER_SIZE];
            TransmitBuffer = new byte[TXBUFFER_SIZE];
            this.portName = portName;
            this.baudRate = baudRate;
            sp.PortName = this.portName;
            sp.BaudRate = this.baudRate;
            sp.DataBits = 8;
            sp.Handshake = Handshake.None;
            sp.NewLine = '\n'.ToString();
            sp.Parity = Parity.None;
            sp.ReadTimeout = 2000;
            sp.StopBits = StopBits.One;
            sp.WriteTimeout = 2000;
            sp.WriteBufferSize = 1024;
            sp.ReadBufferSize = 1024;

            //Nastaveni zpracovani prijatych bytu
            sp.DataReceived += new SerialDataReceivedEventHandler(bytesReceived);
            // Mono DataReceived nevyvolava, prijate byty proto predava vlakno na pozadi
            if (Type.GetType("Mono.Runtime") != null)
                new Thread(prijimej) { IsBackground = true }.Start();
        }

        private void prijimej()
        {
            while (true)
            {
                try
                {
                    if (sp.IsOpen && sp.BytesToRead > 0) bytesReceived(sp, null);
                }
                catch (Exception) { }
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Frame layout: [0]='C', [2]=command, parameters from [4], and a CRC7 over bytes 0..30 in
        /// [31]. Bytes 1 and 3, and any unused parameter bytes, keep whatever the previous frame
        /// left there, and the CRC covers them.
        /// </summary>
        public void sendCmd(byte cmd, byte[] parametry)
        {
            if (parametry == null) parametry = new byte[0];

            if (!sp.IsOpen) sp.Open();

            this.cmd = cmd;
            ReceiveByteIndex = 0;

            TransmitBuffer[0] = (byte)'C';
            TransmitBuffer[2] = cmd;

            // This guard checks Length+2, but the parameters start at index 4, so it does not keep
            // them out of the CRC byte. A 4-byte address fills bytes 4..7.
            if (parametry.Length + 2 > TransmitBuffer.Length)
            {
                throw new Exception("Je pozadovano odeslani vic dat nez je delka transmit bufferu");
            }
            for (int i = 0; i < parametry.Length; i++)
            {
                TransmitBuffer[4 + i] = parametry[i];
            }
            TransmitBuffer[31] = crc7.CRC7_get(TransmitBuffer, 31);

            byte[] reply = null;
            int retry = TX_RETRIES;
            byte replycode = 0;
            // Resend until the device sets the REPLY_CRCOK bit. That bit means the device's own
            // CRC7 matched the frame. At most TX_RETRIES (6) attempts are made.
            while ((retry-- > 0) && ((replycode & REPLY_CRCOK) == 0))
            {
                // Discard stale bytes and replies that came after their wait timed out, so an old
                // reply can't be mistaken for the answer to this frame.
                sp.DiscardInBuffer();
                sp.DiscardOutBuffer();
                while (pokracovat.WaitOne(0)) odpovedi.TryDequeue(out reply);
                delkaOdpovedi = TXBUFFER_SIZE;

                sp.Write(TransmitBuffer, 0, TXBUFFER_SIZE);
                try
                {
                    reply = getReply();
                    replycode = reply[2];
                }
                catch (Exception)
                {
                    Logger.addMessage("sendCmd(): CMD" + cmd + ": reply timeout", false);
                    // 128 marks a timeout. If the last attempt timed out, the timeout exception
                    // below takes precedence over the CRC one.
                    replycode = 128;
                    continue;
                }
                if (CmdSent != null)
                {
                    CmdSent(this, new CmdEventArgs(cmd));
                    recCmdCounter = 0;
                }
            }
            if (replycode == 128)
            {
                sp.Close();
                throw new Exception("Čtení ze zařízení vytimeoutovalo");
            }
            if ((replycode & REPLY_CRCOK) == 0)
            {
                sp.Close();
                throw new Exception("CRC7 příkazu na straně zařízení nesouhlasí s odeslaném");
            }
        }

        /// <summary>
        /// Blocks for up to REPLY_TIMEOUT_MS. It returns the oldest complete reply, copied from
        /// ReceiveBuffer when it completed, so a reply that follows at once does not overwrite it.
        /// </summary>
        public byte[] getReply()
        {
            if (! pokracovat.WaitOne(REPLY_TIMEOUT_MS))
            {
                if (Timeout != null) Timeout(this, EventArgs.Empty);
                ReceiveByteIndex = 0;
                throw new Exception("LineIO.getReply(): vyprsel cas pro prijeti odpovedi");
            }
            byte[] odpoved;
            odpovedi.TryDequeue(out odpoved);
            return odpoved;
        }

        /// <summary>
        /// Sends the write command with a big-endian address, then 512 data bytes plus a big-endian
        /// CRC16. For example, address 0x00000102 goes out as 00 00 01 02. Up to 10 rounds are
        /// tried. Each round resends the command, and each command has its own retries.
        /// </summary>
        public void writeSector(byte[] sectory, uint adresa)
        {
            if (!sp.IsOpen) sp.Open();

            byte[] txAddr = BitConverter.GetBytes(adresa).Reverse().ToArray();
            ushort crc16 = crc.ComputeChecksum(sectory);
            byte[] txCrc16 = BitConverter.GetBytes(crc16).Reverse().ToArray();

            int retry = 10;
            byte[] reply = null;
            byte replycode = 0;

            // The data must be at least 512 bytes long; CopyTo throws if it is longer.
            byte[] bloc = new byte[512 + 2];
            sectory.CopyTo(bloc, 0);
            txCrc16.CopyTo(bloc, 512);

            // Loop while the reply code is not exactly REPLY_CRCOK, so a reply with extra flag
            // bits also retries.
            while ((retry-- > 0) && (replycode != REPLY_CRCOK))
            {
                cmd = CMD_WRITE_SECTOR;
                sendCmd(cmd, txAddr);

                sp.Write(bloc, 0, bloc.Length);
                try
                {
                    reply = getReply();
                    replycode = reply[2];
                }
                catch (Exception)
                {
                    Logger.addMessage("writeSector(): addr:" + adresa + ": reply timeout", false);
                    replycode = 128;
                }
            }
            if (replycode == 128)
            {
                sp.Close();
                throw new Exception("Zápis vytimeoutoval");
            }
            if ((replycode & REPLY_CRCOK) == 0)
            {
                sp.Close();
                throw new Exception("CRC16 bloku zapsaného do zařízení nesouhlasí s odeslaném CRC16");
            }
            if (SectorWrote != null) SectorWrote(this, EventArgs.Empty);
        }

        /// <summary>
        /// Requests a sector and checks the CRC16 carried in bytes 512..513 against one computed
        /// over the first 512 bytes. Up to 5 attempts are made. The sector comes from getReply,
        /// which returns the ReceiveBuffer after the command's reply frame.
        /// </summary>
        public void readSector(byte[] sectory, uint adresa)
        {
            if (!sp.IsOpen) sp.Open();

            byte[] txAddr = BitConverter.GetBytes(adresa).Reverse().ToArray();
            ushort calcCRC = 0;
            ushort recCRC = 1;

            int retry = 5;
            byte[] reply = null;
            byte replycode = 0;
            while ((replycode != REPLY_CRCOK) && (retry-- > 0))
            {
                cmd = LineIO.CMD_READ_SECTOR;
                sendCmd(cmd, txAddr);

                try
                {
                    reply = getReply();
                    recCRC = (ushort)(reply[513] | reply[512] << 8);
                    calcCRC = crc.CRC16_getCcittCrc(reply.Take(512).ToArray());

                    if (recCRC == calcCRC) replycode = REPLY_CRCOK;
                }
                catch (Exception)
                {
                    Logger.addMessage("receiveSector(): addr:" + adresa + ": reply timeout", false);
                    // 171 marks a timeout. It has no REPLY_CRCOK bit set, so its own branch
                    // comes before the CRC check.
                    replycode = 171;
                }
            }
            if (replycode == 171)
            {
                sp.Close();
                throw new Exception("Čtení vytimeoutovalo");
            }
            if ((replycode & REPLY_CRCOK) == 0)
            {
                sp.Close();
                throw new Exception("CRC16 bloku přijatého ze zařízení nesouhlasí s přijatým CRC16");
            }
            reply.Take(512).ToArray().CopyTo(sectory, 0);
            if (SectorRead != null) SectorRead(this, EventArgs.Empty);
        }

        /// <summary>
        /// sendCmd has already consumed the command's reply, so this waits for a second reply frame
        /// before raising PongReceived.
        /// </summary>
        public void sendPing()
        {
            if (!sp.IsOpen) sp.Open();

            cmd = CMD_PING;
            sendCmd(cmd, null);
            byte[] reply = getReply();
            if (reply[2] == REPLY_OK)
            {
                if (PongReceived != null)
                {
                    PongReceived(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Runs on the serial port's event thread (under Mono on the reader thread). Bytes are
        /// stored only up to the length of the expected reply; the rest stays in the port for the
        /// next reply. A reply counts as complete when all its bytes have been stored.
        /// </summary>
        public void bytesReceived(object sender, SerialDataReceivedEventArgs e)
        {
            while (sp.BytesToRead > 0 && ReceiveByteIndex < delkaOdpovedi)
            {
                ReceiveBuffer[ReceiveByteIndex++] = (byte)sp.ReadByte();
            }
            //Kdyz se prijal platny konec zpravy, nastavi se vahadlo ven
            bool finished = false;
            switch (cmd)
            {
                case CMD_GET_ACTIVE_FLOPPY:
                case CMD_PING:
                case CMD_WRITE_SECTOR:
                case CMD_READ_SECTOR:
                case CMD_COPY_SECTORS:
                case CMD_SET_DISP_VAL:
                case CMD_GET_MMC_CID:
                case CMD_GET_MMC_CSD:
                case CMD_LED0_TOGGLE:
                case CMD_SET_FLOPPY_NUM:
                case CMD_SET_PHYDRIVE_PARS:
                case CMD_SET_BUTTONS_ENABLED:
                    if (ReceiveByteIndex == delkaOdpovedi)
                    {
                        finished = true;
                    }
                    break;
            }
            if (finished)
            {
                if (ReplyReceived != null)
                {
                    ReplyReceived(this, EventArgs.Empty);
                }
                // The index is reset before Release so the waiting thread finds it cleared for the
                // next reply.
                odpovedi.Enqueue(ReceiveBuffer.Take(ReceiveByteIndex).ToArray());
                ReceiveByteIndex = 0;
                // Po ramci potvrzujicim CMD_READ_SECTOR prichazi sektor s CRC16
                delkaOdpovedi = (cmd == CMD_READ_SECTOR && delkaOdpovedi == TXBUFFER_SIZE) ? RXBUFFER_SIZE : TXBUFFER_SIZE;
                pokracovat.Release();
            }
        }
    }
}
