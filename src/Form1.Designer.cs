namespace konnektor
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
            this.pnlConnect = new System.Windows.Forms.Panel();
            this.lListening = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.bConnect = new System.Windows.Forms.Button();
            this.lAddress = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.tAddress = new System.Windows.Forms.TextBox();
            this.pnlConnecting = new System.Windows.Forms.Panel();
            this.bCancel = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.pnlConnected = new System.Windows.Forms.Panel();
            this.bDisconnect = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.fileDestinationDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.pnlTransfer = new System.Windows.Forms.Panel();
            this.lCurrentBytes = new System.Windows.Forms.Label();
            this.lFileName = new System.Windows.Forms.Label();
            this.lBytes = new System.Windows.Forms.Label();
            this.lTransfer = new System.Windows.Forms.Label();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.pnlConnect.SuspendLayout();
            this.pnlConnecting.SuspendLayout();
            this.pnlConnected.SuspendLayout();
            this.pnlTransfer.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlConnect
            // 
            this.pnlConnect.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlConnect.Controls.Add(this.lListening);
            this.pnlConnect.Controls.Add(this.label5);
            this.pnlConnect.Controls.Add(this.label4);
            this.pnlConnect.Controls.Add(this.label3);
            this.pnlConnect.Controls.Add(this.bConnect);
            this.pnlConnect.Controls.Add(this.lAddress);
            this.pnlConnect.Controls.Add(this.label1);
            this.pnlConnect.Controls.Add(this.tAddress);
            this.pnlConnect.Location = new System.Drawing.Point(12, 12);
            this.pnlConnect.Name = "pnlConnect";
            this.pnlConnect.Size = new System.Drawing.Size(260, 238);
            this.pnlConnect.TabIndex = 7;
            // 
            // lListening
            // 
            this.lListening.AutoSize = true;
            this.lListening.Location = new System.Drawing.Point(180, 203);
            this.lListening.Name = "lListening";
            this.lListening.Size = new System.Drawing.Size(75, 13);
            this.lListening.TabIndex = 14;
            this.lListening.Text = "Listening state";
            this.lListening.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.lListening.Visible = false;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(19, 182);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(60, 13);
            this.label5.TabIndex = 12;
            this.label5.Text = "Then click:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(14, 75);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(223, 16);
            this.label4.TabIndex = 11;
            this.label4.Text = "------------------ OR -------------------";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(19, 109);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(208, 13);
            this.label3.TabIndex = 10;
            this.label3.Text = "Type the other computers IP address here:";
            // 
            // bConnect
            // 
            this.bConnect.Location = new System.Drawing.Point(22, 198);
            this.bConnect.Name = "bConnect";
            this.bConnect.Size = new System.Drawing.Size(75, 23);
            this.bConnect.TabIndex = 13;
            this.bConnect.Text = "Connect";
            this.bConnect.UseVisualStyleBackColor = true;
            this.bConnect.Click += new System.EventHandler(this.bConnect_Click);
            // 
            // lAddress
            // 
            this.lAddress.AutoSize = true;
            this.lAddress.Location = new System.Drawing.Point(19, 41);
            this.lAddress.Name = "lAddress";
            this.lAddress.Size = new System.Drawing.Size(35, 13);
            this.lAddress.TabIndex = 9;
            this.lAddress.Text = "label2";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(19, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(213, 13);
            this.label1.TabIndex = 8;
            this.label1.Text = "Type this IP address on the other computer:";
            // 
            // tAddress
            // 
            this.tAddress.Location = new System.Drawing.Point(22, 125);
            this.tAddress.Name = "tAddress";
            this.tAddress.Size = new System.Drawing.Size(205, 20);
            this.tAddress.TabIndex = 7;
            this.tAddress.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tAddress_KeyDown);
            // 
            // pnlConnecting
            // 
            this.pnlConnecting.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlConnecting.Controls.Add(this.bCancel);
            this.pnlConnecting.Controls.Add(this.label2);
            this.pnlConnecting.Location = new System.Drawing.Point(543, 13);
            this.pnlConnecting.Name = "pnlConnecting";
            this.pnlConnecting.Size = new System.Drawing.Size(260, 237);
            this.pnlConnecting.TabIndex = 8;
            this.pnlConnecting.Visible = false;
            // 
            // bCancel
            // 
            this.bCancel.Location = new System.Drawing.Point(92, 197);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.TabIndex = 1;
            this.bCancel.Text = "Cancel";
            this.bCancel.UseVisualStyleBackColor = true;
            this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(61, 63);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(129, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Connecting, please wait...";
            // 
            // pnlConnected
            // 
            this.pnlConnected.AllowDrop = true;
            this.pnlConnected.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlConnected.Controls.Add(this.bDisconnect);
            this.pnlConnected.Controls.Add(this.label6);
            this.pnlConnected.Location = new System.Drawing.Point(278, 13);
            this.pnlConnected.Name = "pnlConnected";
            this.pnlConnected.Size = new System.Drawing.Size(259, 237);
            this.pnlConnected.TabIndex = 13;
            this.pnlConnected.Visible = false;
            this.pnlConnected.DragDrop += new System.Windows.Forms.DragEventHandler(this.pnlConnected_DragDrop);
            this.pnlConnected.DragEnter += new System.Windows.Forms.DragEventHandler(this.pnlConnected_DragEnter);
            // 
            // bDisconnect
            // 
            this.bDisconnect.Location = new System.Drawing.Point(91, 197);
            this.bDisconnect.Name = "bDisconnect";
            this.bDisconnect.Size = new System.Drawing.Size(75, 23);
            this.bDisconnect.TabIndex = 1;
            this.bDisconnect.Text = "Disconnect";
            this.bDisconnect.UseVisualStyleBackColor = true;
            this.bDisconnect.Click += new System.EventHandler(this.bDisconnect_Click);
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(42, 40);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(170, 36);
            this.label6.TabIndex = 0;
            this.label6.Text = "Connected. Drag and drop files here to send to the other computer";
            // 
            // pnlTransfer
            // 
            this.pnlTransfer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlTransfer.Controls.Add(this.lCurrentBytes);
            this.pnlTransfer.Controls.Add(this.lFileName);
            this.pnlTransfer.Controls.Add(this.lBytes);
            this.pnlTransfer.Controls.Add(this.lTransfer);
            this.pnlTransfer.Location = new System.Drawing.Point(809, 13);
            this.pnlTransfer.Name = "pnlTransfer";
            this.pnlTransfer.Size = new System.Drawing.Size(260, 237);
            this.pnlTransfer.TabIndex = 9;
            this.pnlTransfer.Visible = false;
            // 
            // lCurrentBytes
            // 
            this.lCurrentBytes.Location = new System.Drawing.Point(3, 181);
            this.lCurrentBytes.Name = "lCurrentBytes";
            this.lCurrentBytes.Size = new System.Drawing.Size(127, 34);
            this.lCurrentBytes.TabIndex = 3;
            this.lCurrentBytes.Text = "0";
            this.lCurrentBytes.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lFileName
            // 
            this.lFileName.Location = new System.Drawing.Point(3, 98);
            this.lFileName.Name = "lFileName";
            this.lFileName.Size = new System.Drawing.Size(252, 64);
            this.lFileName.TabIndex = 2;
            this.lFileName.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lBytes
            // 
            this.lBytes.Location = new System.Drawing.Point(128, 181);
            this.lBytes.Name = "lBytes";
            this.lBytes.Size = new System.Drawing.Size(127, 34);
            this.lBytes.TabIndex = 1;
            this.lBytes.Text = "/ bytes";
            this.lBytes.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lTransfer
            // 
            this.lTransfer.AutoSize = true;
            this.lTransfer.Location = new System.Drawing.Point(61, 63);
            this.lTransfer.Name = "lTransfer";
            this.lTransfer.Size = new System.Drawing.Size(114, 13);
            this.lTransfer.TabIndex = 0;
            this.lTransfer.Text = "Sending, please wait...";
            // 
            // linkLabel1
            // 
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.Location = new System.Drawing.Point(91, 262);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(90, 13);
            this.linkLabel1.TabIndex = 14;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "www.obrator.com";
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1106, 291);
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(this.pnlConnected);
            this.Controls.Add(this.pnlConnecting);
            this.Controls.Add(this.pnlConnect);
            this.Controls.Add(this.pnlTransfer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Konnektor";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.pnlConnect.ResumeLayout(false);
            this.pnlConnect.PerformLayout();
            this.pnlConnecting.ResumeLayout(false);
            this.pnlConnecting.PerformLayout();
            this.pnlConnected.ResumeLayout(false);
            this.pnlTransfer.ResumeLayout(false);
            this.pnlTransfer.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Panel pnlConnect;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button bConnect;
        private System.Windows.Forms.Label lAddress;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tAddress;
        private System.Windows.Forms.Panel pnlConnecting;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button bCancel;
        private System.Windows.Forms.Panel pnlConnected;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button bDisconnect;
        private System.Windows.Forms.Label lListening;
        private System.Windows.Forms.FolderBrowserDialog fileDestinationDialog;
        private System.Windows.Forms.Panel pnlTransfer;
        private System.Windows.Forms.Label lTransfer;
        private System.Windows.Forms.Label lBytes;
        private System.Windows.Forms.Label lFileName;
        private System.Windows.Forms.Label lCurrentBytes;
        private System.Windows.Forms.LinkLabel linkLabel1;

    }
}
