namespace FDD_emu
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelPort = new System.Windows.Forms.Label();
            this.comboBoxPort = new System.Windows.Forms.ComboBox();
            this.labelBaud = new System.Windows.Forms.Label();
            this.numericUpDownBaud = new System.Windows.Forms.NumericUpDown();
            this.buttonPing = new System.Windows.Forms.Button();
            this.numericUpDownPocet = new System.Windows.Forms.NumericUpDown();
            this.buttonFormat = new System.Windows.Forms.Button();
            this.buttonNacist = new System.Windows.Forms.Button();
            this.buttonUsb = new System.Windows.Forms.Button();
            this.listBoxDiskety = new System.Windows.Forms.ListBox();
            this.treeViewSoubory = new System.Windows.Forms.TreeView();
            this.buttonAktivovat = new System.Windows.Forms.Button();
            this.buttonUlozit = new System.Windows.Forms.Button();
            this.buttonSoubory = new System.Windows.Forms.Button();
            this.listBoxUsb = new System.Windows.Forms.ListBox();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.textBoxLog = new System.Windows.Forms.TextBox();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelPort
            // 
            this.labelPort.Location = new System.Drawing.Point(12, 15);
            this.labelPort.Name = "labelPort";
            this.labelPort.Size = new System.Drawing.Size(40, 20);
            this.labelPort.TabIndex = 0;
            this.labelPort.Text = "Port:";
            // 
            // comboBoxPort
            // 
            this.comboBoxPort.Location = new System.Drawing.Point(60, 12);
            this.comboBoxPort.Name = "comboBoxPort";
            this.comboBoxPort.Size = new System.Drawing.Size(120, 21);
            this.comboBoxPort.TabIndex = 1;
            // 
            // labelBaud
            // 
            this.labelBaud.Location = new System.Drawing.Point(190, 15);
            this.labelBaud.Name = "labelBaud";
            this.labelBaud.Size = new System.Drawing.Size(60, 20);
            this.labelBaud.TabIndex = 2;
            this.labelBaud.Text = "Rychlost:";
            // 
            // numericUpDownBaud
            // 
            this.numericUpDownBaud.Location = new System.Drawing.Point(250, 12);
            this.numericUpDownBaud.Name = "numericUpDownBaud";
            this.numericUpDownBaud.Size = new System.Drawing.Size(90, 20);
            this.numericUpDownBaud.TabIndex = 3;
            this.numericUpDownBaud.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.numericUpDownBaud.Minimum = new decimal(new int[] { 300, 0, 0, 0 });
            this.numericUpDownBaud.Value = new decimal(new int[] { 115200, 0, 0, 0 });
            // 
            // buttonPing
            // 
            this.buttonPing.Location = new System.Drawing.Point(350, 10);
            this.buttonPing.Name = "buttonPing";
            this.buttonPing.Size = new System.Drawing.Size(90, 25);
            this.buttonPing.TabIndex = 4;
            this.buttonPing.Text = "Ping";
            this.buttonPing.Click += new System.EventHandler(this.buttonPing_Click);
            // 
            // numericUpDownPocet
            // 
            this.numericUpDownPocet.Location = new System.Drawing.Point(12, 47);
            this.numericUpDownPocet.Name = "numericUpDownPocet";
            this.numericUpDownPocet.Size = new System.Drawing.Size(60, 20);
            this.numericUpDownPocet.TabIndex = 5;
            this.numericUpDownPocet.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
            this.numericUpDownPocet.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownPocet.Value = new decimal(new int[] { 3, 0, 0, 0 });
            // 
            // buttonFormat
            // 
            this.buttonFormat.Location = new System.Drawing.Point(80, 45);
            this.buttonFormat.Name = "buttonFormat";
            this.buttonFormat.Size = new System.Drawing.Size(130, 25);
            this.buttonFormat.TabIndex = 6;
            this.buttonFormat.Text = "Formátovat kartu";
            this.buttonFormat.Click += new System.EventHandler(this.buttonFormat_Click);
            // 
            // buttonNacist
            // 
            this.buttonNacist.Location = new System.Drawing.Point(220, 45);
            this.buttonNacist.Name = "buttonNacist";
            this.buttonNacist.Size = new System.Drawing.Size(130, 25);
            this.buttonNacist.TabIndex = 7;
            this.buttonNacist.Text = "Načíst seznam disket";
            this.buttonNacist.Click += new System.EventHandler(this.buttonNacist_Click);
            // 
            // buttonUsb
            // 
            this.buttonUsb.Location = new System.Drawing.Point(400, 45);
            this.buttonUsb.Name = "buttonUsb";
            this.buttonUsb.Size = new System.Drawing.Size(130, 25);
            this.buttonUsb.TabIndex = 8;
            this.buttonUsb.Text = "USB disky";
            this.buttonUsb.Click += new System.EventHandler(this.buttonUsb_Click);
            // 
            // listBoxDiskety
            // 
            this.listBoxDiskety.Location = new System.Drawing.Point(12, 80);
            this.listBoxDiskety.Name = "listBoxDiskety";
            this.listBoxDiskety.Size = new System.Drawing.Size(380, 200);
            this.listBoxDiskety.TabIndex = 9;
            // 
            // treeViewSoubory
            // 
            this.treeViewSoubory.Location = new System.Drawing.Point(400, 80);
            this.treeViewSoubory.Name = "treeViewSoubory";
            this.treeViewSoubory.Size = new System.Drawing.Size(380, 200);
            this.treeViewSoubory.TabIndex = 10;
            // 
            // buttonAktivovat
            // 
            this.buttonAktivovat.Location = new System.Drawing.Point(12, 290);
            this.buttonAktivovat.Name = "buttonAktivovat";
            this.buttonAktivovat.Size = new System.Drawing.Size(120, 25);
            this.buttonAktivovat.TabIndex = 11;
            this.buttonAktivovat.Text = "Aktivovat";
            this.buttonAktivovat.Click += new System.EventHandler(this.buttonAktivovat_Click);
            // 
            // buttonUlozit
            // 
            this.buttonUlozit.Location = new System.Drawing.Point(140, 290);
            this.buttonUlozit.Name = "buttonUlozit";
            this.buttonUlozit.Size = new System.Drawing.Size(120, 25);
            this.buttonUlozit.TabIndex = 12;
            this.buttonUlozit.Text = "Uložit aktivní";
            this.buttonUlozit.Click += new System.EventHandler(this.buttonUlozit_Click);
            // 
            // buttonSoubory
            // 
            this.buttonSoubory.Location = new System.Drawing.Point(268, 290);
            this.buttonSoubory.Name = "buttonSoubory";
            this.buttonSoubory.Size = new System.Drawing.Size(124, 25);
            this.buttonSoubory.TabIndex = 13;
            this.buttonSoubory.Text = "Zobrazit soubory";
            this.buttonSoubory.Click += new System.EventHandler(this.buttonSoubory_Click);
            // 
            // listBoxUsb
            // 
            this.listBoxUsb.Location = new System.Drawing.Point(400, 290);
            this.listBoxUsb.Name = "listBoxUsb";
            this.listBoxUsb.Size = new System.Drawing.Size(380, 60);
            this.listBoxUsb.TabIndex = 14;
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(12, 360);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(768, 20);
            this.progressBar.TabIndex = 15;
            // 
            // textBoxLog
            // 
            this.textBoxLog.Location = new System.Drawing.Point(12, 390);
            this.textBoxLog.Name = "textBoxLog";
            this.textBoxLog.Size = new System.Drawing.Size(768, 150);
            this.textBoxLog.TabIndex = 16;
            this.textBoxLog.Multiline = true;
            this.textBoxLog.ReadOnly = true;
            this.textBoxLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel});
            this.statusStrip.Location = new System.Drawing.Point(0, 548);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(792, 22);
            this.statusStrip.TabIndex = 17;
            // 
            // toolStripStatusLabel
            // 
            this.toolStripStatusLabel.Name = "toolStripStatusLabel";
            this.toolStripStatusLabel.Size = new System.Drawing.Size(0, 17);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(792, 570);
            this.Controls.Add(this.labelPort);
            this.Controls.Add(this.comboBoxPort);
            this.Controls.Add(this.labelBaud);
            this.Controls.Add(this.numericUpDownBaud);
            this.Controls.Add(this.buttonPing);
            this.Controls.Add(this.numericUpDownPocet);
            this.Controls.Add(this.buttonFormat);
            this.Controls.Add(this.buttonNacist);
            this.Controls.Add(this.buttonUsb);
            this.Controls.Add(this.listBoxDiskety);
            this.Controls.Add(this.treeViewSoubory);
            this.Controls.Add(this.buttonAktivovat);
            this.Controls.Add(this.buttonUlozit);
            this.Controls.Add(this.buttonSoubory);
            this.Controls.Add(this.listBoxUsb);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.textBoxLog);
            this.Controls.Add(this.statusStrip);
            this.Name = "Form1";
            this.Text = "FDD emulátor";
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label labelPort;
        private System.Windows.Forms.ComboBox comboBoxPort;
        private System.Windows.Forms.Label labelBaud;
        private System.Windows.Forms.NumericUpDown numericUpDownBaud;
        private System.Windows.Forms.Button buttonPing;
        private System.Windows.Forms.NumericUpDown numericUpDownPocet;
        private System.Windows.Forms.Button buttonFormat;
        private System.Windows.Forms.Button buttonNacist;
        private System.Windows.Forms.Button buttonUsb;
        private System.Windows.Forms.ListBox listBoxDiskety;
        private System.Windows.Forms.TreeView treeViewSoubory;
        private System.Windows.Forms.Button buttonAktivovat;
        private System.Windows.Forms.Button buttonUlozit;
        private System.Windows.Forms.Button buttonSoubory;
        private System.Windows.Forms.ListBox listBoxUsb;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.TextBox textBoxLog;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;
    }
}
