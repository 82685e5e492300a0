namespace UpdateApp
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            FirmwareVersion = "1.0.1";
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.buttonConnect = new System.Windows.Forms.Button();
            this.buttonUpdate = new System.Windows.Forms.Button();
            this.txBxFile = new System.Windows.Forms.TextBox();
            this.TxBxLog = new System.Windows.Forms.TextBox();
            this.ListComPort = new System.Windows.Forms.ListBox();
            this.buttonFile = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.UpdateIdTextBox = new System.Windows.Forms.TextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.AtCommandBrief = new System.Windows.Forms.GroupBox();
            this.CommandBrief = new System.Windows.Forms.TextBox();
            this.SendAtBtn = new System.Windows.Forms.Button();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.txNewCommand = new System.Windows.Forms.TextBox();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.ParamLabel6 = new System.Windows.Forms.Label();
            this.ParamLabel5 = new System.Windows.Forms.Label();
            this.ParamField6 = new System.Windows.Forms.TextBox();
            this.ParamField5 = new System.Windows.Forms.TextBox();
            this.ParamField4 = new System.Windows.Forms.TextBox();
            this.ParamField3 = new System.Windows.Forms.TextBox();
            this.ParamField2 = new System.Windows.Forms.TextBox();
            this.ParamLabel4 = new System.Windows.Forms.Label();
            this.ParamLabel3 = new System.Windows.Forms.Label();
            this.ParamLabel2 = new System.Windows.Forms.Label();
            this.ParamLabel1 = new System.Windows.Forms.Label();
            this.ParamField1 = new System.Windows.Forms.TextBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.AtListBox = new System.Windows.Forms.ListBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.ButtonClear = new System.Windows.Forms.Button();
            this.toolTip2 = new System.Windows.Forms.ToolTip(this.components);
            this.toolTip3 = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.AtCommandBrief.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonConnect
            // 
            this.buttonConnect.AutoSize = true;
            this.buttonConnect.Location = new System.Drawing.Point(118, 56);
            this.buttonConnect.Name = "buttonConnect";
            this.buttonConnect.Size = new System.Drawing.Size(83, 30);
            this.buttonConnect.TabIndex = 1;
            this.buttonConnect.Text = "Connect";
            this.toolTip1.SetToolTip(this.buttonConnect, "Połącz z wybranym portem COM");
            this.buttonConnect.UseVisualStyleBackColor = true;
            this.buttonConnect.Click += new System.EventHandler(this.button2_Click);
            // 
            // buttonUpdate
            // 
            this.buttonUpdate.Location = new System.Drawing.Point(203, 56);
            this.buttonUpdate.Name = "buttonUpdate";
            this.buttonUpdate.Size = new System.Drawing.Size(119, 28);
            this.buttonUpdate.TabIndex = 2;
            this.buttonUpdate.Text = "Update";
            this.toolTip1.SetToolTip(this.buttonUpdate, "Aktualizuj urządzenie o wybranym id");
            this.buttonUpdate.UseVisualStyleBackColor = true;
            this.buttonUpdate.Click += new System.EventHandler(this.button3_Click);
            // 
            // txBxFile
            // 
            this.txBxFile.Location = new System.Drawing.Point(6, 30);
            this.txBxFile.Name = "txBxFile";
            this.txBxFile.Size = new System.Drawing.Size(251, 20);
            this.txBxFile.TabIndex = 3;
            this.toolTip1.SetToolTip(this.txBxFile, "Ścieżka dostępu do pliku aktualizacji");
            // 
            // TxBxLog
            // 
            this.TxBxLog.Location = new System.Drawing.Point(6, 19);
            this.TxBxLog.Multiline = true;
            this.TxBxLog.Name = "TxBxLog";
            this.TxBxLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.TxBxLog.Size = new System.Drawing.Size(447, 513);
            this.TxBxLog.TabIndex = 4;
            // 
            // ListComPort
            // 
            this.ListComPort.FormattingEnabled = true;
            this.ListComPort.Location = new System.Drawing.Point(6, 19);
            this.ListComPort.Name = "ListComPort";
            this.ListComPort.Size = new System.Drawing.Size(100, 69);
            this.ListComPort.TabIndex = 5;
            this.toolTip1.SetToolTip(this.ListComPort, "Lista dostępnych portów szeregowych");
            this.ListComPort.SelectedIndexChanged += new System.EventHandler(this.ListComPort_SelectedIndexChanged);
            // 
            // buttonFile
            // 
            this.buttonFile.Location = new System.Drawing.Point(6, 54);
            this.buttonFile.Name = "buttonFile";
            this.buttonFile.Size = new System.Drawing.Size(114, 30);
            this.buttonFile.TabIndex = 6;
            this.buttonFile.Text = "Browse file";
            this.toolTip1.SetToolTip(this.buttonFile, "Przeglądaj komputer, aby znaleźć plik aktualizacji");
            this.buttonFile.UseVisualStyleBackColor = true;
            this.buttonFile.Click += new System.EventHandler(this.button1_Click_1);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.UpdateIdTextBox);
            this.groupBox1.Controls.Add(this.buttonUpdate);
            this.groupBox1.Controls.Add(this.buttonFile);
            this.groupBox1.Controls.Add(this.txBxFile);
            this.groupBox1.Location = new System.Drawing.Point(482, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(331, 90);
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Update";
            this.toolTip1.SetToolTip(this.groupBox1, resources.GetString("groupBox1.ToolTip"));
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(29, 13);
            this.label2.TabIndex = 18;
            this.label2.Text = "FILE";
            this.label2.Click += new System.EventHandler(this.label2_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(263, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(18, 13);
            this.label1.TabIndex = 17;
            this.label1.Text = "ID";
            this.label1.Click += new System.EventHandler(this.label1_Click_1);
            // 
            // UpdateIdTextBox
            // 
            this.UpdateIdTextBox.Location = new System.Drawing.Point(263, 30);
            this.UpdateIdTextBox.Name = "UpdateIdTextBox";
            this.UpdateIdTextBox.Size = new System.Drawing.Size(59, 20);
            this.UpdateIdTextBox.TabIndex = 16;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.AtCommandBrief);
            this.groupBox2.Controls.Add(this.SendAtBtn);
            this.groupBox2.Controls.Add(this.groupBox6);
            this.groupBox2.Controls.Add(this.groupBox5);
            this.groupBox2.Controls.Add(this.groupBox4);
            this.groupBox2.Location = new System.Drawing.Point(482, 106);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(544, 489);
            this.groupBox2.TabIndex = 8;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Communication";
            // 
            // AtCommandBrief
            // 
            this.AtCommandBrief.Controls.Add(this.CommandBrief);
            this.AtCommandBrief.Location = new System.Drawing.Point(16, 196);
            this.AtCommandBrief.Name = "AtCommandBrief";
            this.AtCommandBrief.Size = new System.Drawing.Size(276, 174);
            this.AtCommandBrief.TabIndex = 11;
            this.AtCommandBrief.TabStop = false;
            this.AtCommandBrief.Text = "Command description";
            this.AtCommandBrief.Enter += new System.EventHandler(this.AtCommandBrief_Enter);
            // 
            // CommandBrief
            // 
            this.CommandBrief.Location = new System.Drawing.Point(9, 19);
            this.CommandBrief.Multiline = true;
            this.CommandBrief.Name = "CommandBrief";
            this.CommandBrief.ReadOnly = true;
            this.CommandBrief.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.CommandBrief.Size = new System.Drawing.Size(252, 137);
            this.CommandBrief.TabIndex = 11;
            // 
            // SendAtBtn
            // 
            this.SendAtBtn.Location = new System.Drawing.Point(172, 444);
            this.SendAtBtn.Name = "SendAtBtn";
            this.SendAtBtn.Size = new System.Drawing.Size(109, 29);
            this.SendAtBtn.TabIndex = 6;
            this.SendAtBtn.Text = "Send";
            this.toolTip1.SetToolTip(this.SendAtBtn, "Wyślij wybraną/wpisaną komendę poprzez port COM");
            this.SendAtBtn.UseVisualStyleBackColor = true;
            this.SendAtBtn.Click += new System.EventHandler(this.button1_Click_2);
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.txNewCommand);
            this.groupBox6.Location = new System.Drawing.Point(0, 376);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(292, 62);
            this.groupBox6.TabIndex = 10;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "Your own command";
            this.toolTip1.SetToolTip(this.groupBox6, "Wpisz poniżej własną komendę, w dowolnym formacie. Pamiętaj, że urządzenie współpracuje z komendami AT");
            // 
            // txNewCommand
            // 
            this.txNewCommand.Location = new System.Drawing.Point(25, 36);
            this.txNewCommand.Name = "txNewCommand";
            this.txNewCommand.Size = new System.Drawing.Size(256, 20);
            this.txNewCommand.TabIndex = 11;
            this.txNewCommand.Click += new System.EventHandler(this.txNewCommand_Click);
            this.txNewCommand.TextChanged += new System.EventHandler(this.txNewCommand_TextChanged);
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.ParamLabel6);
            this.groupBox5.Controls.Add(this.ParamLabel5);
            this.groupBox5.Controls.Add(this.ParamField6);
            this.groupBox5.Controls.Add(this.ParamField5);
            this.groupBox5.Controls.Add(this.ParamField4);
            this.groupBox5.Controls.Add(this.ParamField3);
            this.groupBox5.Controls.Add(this.ParamField2);
            this.groupBox5.Controls.Add(this.ParamLabel4);
            this.groupBox5.Controls.Add(this.ParamLabel3);
            this.groupBox5.Controls.Add(this.ParamLabel2);
            this.groupBox5.Controls.Add(this.ParamLabel1);
            this.groupBox5.Controls.Add(this.ParamField1);
            this.groupBox5.Location = new System.Drawing.Point(16, 32);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(276, 158);
            this.groupBox5.TabIndex = 9;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Parameters";
            this.toolTip1.SetToolTip(this.groupBox5, "Parametry dostępne dla danej komendy AT");
            // 
            // ParamLabel6
            // 
            this.ParamLabel6.AutoSize = true;
            this.ParamLabel6.Location = new System.Drawing.Point(164, 102);
            this.ParamLabel6.Name = "ParamLabel6";
            this.ParamLabel6.Size = new System.Drawing.Size(43, 13);
            this.ParamLabel6.TabIndex = 26;
            this.ParamLabel6.Text = "Param6";
            // 
            // ParamLabel5
            // 
            this.ParamLabel5.AutoSize = true;
            this.ParamLabel5.Location = new System.Drawing.Point(164, 63);
            this.ParamLabel5.Name = "ParamLabel5";
            this.ParamLabel5.Size = new System.Drawing.Size(43, 13);
            this.ParamLabel5.TabIndex = 25;
            this.ParamLabel5.Text = "Param5";
            // 
            // ParamField6
            // 
            this.ParamField6.Enabled = false;
            this.ParamField6.Location = new System.Drawing.Point(167, 120);
            this.ParamField6.Name = "ParamField6";
            this.ParamField6.Size = new System.Drawing.Size(94, 20);
            this.ParamField6.TabIndex = 24;
            // 
            // ParamField5
            // 
            this.ParamField5.Enabled = false;
            this.ParamField5.Location = new System.Drawing.Point(167, 79);
            this.ParamField5.Name = "ParamField5";
            this.ParamField5.Size = new System.Drawing.Size(94, 20);
            this.ParamField5.TabIndex = 23;
            // 
            // ParamField4
            // 
            this.ParamField4.Enabled = false;
            this.ParamField4.Location = new System.Drawing.Point(167, 37);
            this.ParamField4.Name = "ParamField4";
            this.ParamField4.Size = new System.Drawing.Size(94, 20);
            this.ParamField4.TabIndex = 22;
            // 
            // ParamField3
            // 
            this.ParamField3.Enabled = false;
            this.ParamField3.Location = new System.Drawing.Point(9, 120);
            this.ParamField3.Name = "ParamField3";
            this.ParamField3.Size = new System.Drawing.Size(94, 20);
            this.ParamField3.TabIndex = 21;
            // 
            // ParamField2
            // 
            this.ParamField2.Enabled = false;
            this.ParamField2.Location = new System.Drawing.Point(9, 79);
            this.ParamField2.Name = "ParamField2";
            this.ParamField2.Size = new System.Drawing.Size(94, 20);
            this.ParamField2.TabIndex = 20;
            // 
            // ParamLabel4
            // 
            this.ParamLabel4.AutoSize = true;
            this.ParamLabel4.Location = new System.Drawing.Point(164, 21);
            this.ParamLabel4.Name = "ParamLabel4";
            this.ParamLabel4.Size = new System.Drawing.Size(43, 13);
            this.ParamLabel4.TabIndex = 19;
            this.ParamLabel4.Text = "Param4";
            // 
            // ParamLabel3
            // 
            this.ParamLabel3.AutoSize = true;
            this.ParamLabel3.Location = new System.Drawing.Point(6, 104);
            this.ParamLabel3.Name = "ParamLabel3";
            this.ParamLabel3.Size = new System.Drawing.Size(43, 13);
            this.ParamLabel3.TabIndex = 18;
            this.ParamLabel3.Text = "Param3";
            // 
            // ParamLabel2
            // 
            this.ParamLabel2.AutoSize = true;
            this.ParamLabel2.Location = new System.Drawing.Point(6, 63);
            this.ParamLabel2.Name = "ParamLabel2";
            this.ParamLabel2.Size = new System.Drawing.Size(43, 13);
            this.ParamLabel2.TabIndex = 17;
            this.ParamLabel2.Text = "Param2";
            // 
            // ParamLabel1
            // 
            this.ParamLabel1.AutoSize = true;
            this.ParamLabel1.Location = new System.Drawing.Point(6, 21);
            this.ParamLabel1.Name = "ParamLabel1";
            this.ParamLabel1.Size = new System.Drawing.Size(43, 13);
            this.ParamLabel1.TabIndex = 16;
            this.ParamLabel1.Text = "Param1";
            // 
            // ParamField1
            // 
            this.ParamField1.Enabled = false;
            this.ParamField1.Location = new System.Drawing.Point(9, 37);
            this.ParamField1.Name = "ParamField1";
            this.ParamField1.Size = new System.Drawing.Size(94, 20);
            this.ParamField1.TabIndex = 15;
            this.ParamField1.TextChanged += new System.EventHandler(this.ParamField1_TextChanged);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.AtListBox);
            this.groupBox4.Location = new System.Drawing.Point(298, 32);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(240, 432);
            this.groupBox4.TabIndex = 7;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "AT Command";
            // 
            // AtListBox
            // 
            this.AtListBox.FormattingEnabled = true;
            this.AtListBox.Items.AddRange(new object[] {
            ""});
            this.AtListBox.Location = new System.Drawing.Point(6, 21);
            this.AtListBox.Name = "AtListBox";
            this.AtListBox.Size = new System.Drawing.Size(228, 407);
            this.AtListBox.TabIndex = 6;
            this.toolTip1.SetToolTip(this.AtListBox, "Dostępne komendy AT");
            this.AtListBox.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.ListComPort);
            this.groupBox3.Controls.Add(this.buttonConnect);
            this.groupBox3.Location = new System.Drawing.Point(819, 12);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(207, 90);
            this.groupBox3.TabIndex = 9;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Serial Port";
            // 
            // ButtonClear
            // 
            this.ButtonClear.Location = new System.Drawing.Point(346, 538);
            this.ButtonClear.Name = "ButtonClear";
            this.ButtonClear.Size = new System.Drawing.Size(107, 29);
            this.ButtonClear.TabIndex = 10;
            this.ButtonClear.Text = "Clear";
            this.toolTip1.SetToolTip(this.ButtonClear, "Usuwa historie logow");
            this.ButtonClear.UseVisualStyleBackColor = true;
            this.ButtonClear.Click += new System.EventHandler(this.ButtonClear_Click);
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.TxBxLog);
            this.groupBox7.Controls.Add(this.ButtonClear);
            this.groupBox7.Location = new System.Drawing.Point(12, 12);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new System.Drawing.Size(464, 583);
            this.groupBox7.TabIndex = 11;
            this.groupBox7.TabStop = false;
            this.groupBox7.Text = "Logs";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(1063, 611);
            this.Controls.Add(this.groupBox7);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(2150, 1284);
            this.MinimumSize = new System.Drawing.Size(1075, 642);
            this.Name = "Form1";
            this.Text = "Aura Service Tool " + FirmwareVersion;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.AtCommandBrief.ResumeLayout(false);
            this.AtCommandBrief.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Button buttonConnect;
        private System.Windows.Forms.Button buttonUpdate;
        private System.Windows.Forms.TextBox txBxFile;
        private System.Windows.Forms.TextBox TxBxLog;
        private System.Windows.Forms.ListBox ListComPort;
        private System.Windows.Forms.Button buttonFile;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.ListBox AtListBox;
        private System.Windows.Forms.Button SendAtBtn;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.TextBox txNewCommand;
        private System.Windows.Forms.Label ParamLabel4;
        private System.Windows.Forms.Label ParamLabel3;
        private System.Windows.Forms.Label ParamLabel2;
        private System.Windows.Forms.Label ParamLabel1;
        private System.Windows.Forms.TextBox ParamField1;
        private System.Windows.Forms.Label ParamLabel6;
        private System.Windows.Forms.Label ParamLabel5;
        private System.Windows.Forms.TextBox ParamField6;
        private System.Windows.Forms.TextBox ParamField5;
        private System.Windows.Forms.TextBox ParamField4;
        private System.Windows.Forms.TextBox ParamField3;
        private System.Windows.Forms.TextBox ParamField2;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.ToolTip toolTip2;
        private System.Windows.Forms.ToolTip toolTip3;
        private System.Windows.Forms.GroupBox AtCommandBrief;
        private System.Windows.Forms.TextBox CommandBrief;
        private System.Windows.Forms.Button ButtonClear;
        private System.Windows.Forms.GroupBox groupBox7;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox UpdateIdTextBox;
        private System.Windows.Forms.Label label2;
    }
}
