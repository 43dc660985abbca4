using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.IO.Ports;
using System.Windows.Forms;

namespace FDD_emu
{
    /// <summary>
    /// Záznam logu
    /// </summary>
    class LogEntry
    {
        /// <summary>
        /// Hláška
        /// </summary>
        private String text;
        /// <summary>
        /// Čas generování hlášky
        /// </summary>
        private DateTime cas;

        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }

        public DateTime Cas
        {
            get
            {
                return cas;
            }
            set
            {
                cas = value;
            }
        }
	
    }

    /// <summary>
    /// A single static log shared by the whole program. Controls registered here are written from
    /// whichever thread calls addMessage, and WinForms controls must be used from their own UI
    /// thread.
    /// </summary>
    static class Logger
    {
        /// <summary>
        /// Seznam všech hlášek
        /// </summary>
        private static List<LogEntry> hlasky = new List<LogEntry>();

        /// <summary>
        /// Seznam všech textoví komponent
        /// </summary>
        private static List<TextBox> textBoxy = new List<TextBox>();

        /// <summary>
        /// Textová komponenta
        /// </summary>
        private static ToolStripStatusLabel label = null;

        /// <summary>
        /// LOg soubor
        /// </summary>
        private static string logFileName;

        /// <summary>
        /// Meotda přidá hlášku do logu a do všech komponent
        /// </summary>
        /// <param name="text">Text hlášky</param>
        /// <param name="show">Ukázat, že zpráva je dulžitá</param>
        public static void addMessage(String text, bool show)
        {
            LogEntry entry = new LogEntry();
            // TrimEnd with an empty array removes trailing whitespace. A null text throws here
            // before anything is logged.
            entry.Text = text.TrimEnd(new char[] { });
            entry.Cas = DateTime.Now;

            // The entry is added before showing or updating, because both of those read the last
            // item in the list.
            hlasky.Add(entry);

            if (show)
            {
                showLastMessage();
            }

            updatePole();
        }

        /// <summary>
        /// Resetuje log
        /// </summary>
        public static void clearMessages()
        {
            // Only the list is cleared, and text already shown in the boxes stays.
            hlasky.Clear();
        }


        private static void showLastMessage()
        {
            MessageBox.Show(getLastMessage());
            
        }

        private static string getLastMessage()
        {
            // Last() throws on an empty list, so this is only reached right after an Add.
            return hlasky.Last().Text;
        }

        /// <summary>
        /// Přídáí hlášku do souboru
        /// </summary>
        /// <param name="s"></param>
        public static void logToFile(string s)
        { 
            using (StreamWriter w = File.AppendText(logFileName))
            {
                w.WriteLine(s);
                w.Flush();
            }
        }

        /// <summary>
        /// Nastaví log soubor
        /// </summary>
        /// <param name="fileName"></param>
        public static void setFileName(string fileName)
        {
            logFileName = fileName;
        }

        public static void addTextBox(TextBox tb)
        {
            textBoxy.Add(tb);
        }

        public static void setToolStripStatusLabel(ToolStripStatusLabel l)
        {
            label = l;
        }

        private static void updatePole()
        {
            if (label != null)
                label.Text = getLastMessage().Replace(Environment.NewLine, " ");

            foreach (TextBox t in textBoxy)
            {
                // Milliseconds are appended separately because the default DateTime text stops at
                // seconds.
                t.Text += hlasky.Last().Cas.ToLocalTime() + " " + hlasky.Last().Cas.Millisecond + "\t" + getLastMessage() + Environment.NewLine;
                t.SelectionStart = t.Text.Length;
                // Moving the caret to the end keeps the newest message in view.
                t.ScrollToCaret();
            }
        }
    }
}
