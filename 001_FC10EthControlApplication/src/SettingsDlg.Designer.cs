namespace FC10Eth_Control_Application
{
    partial class SettingsDlg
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
            this.kLabel11 = new KMain.KControls.KLabel();
            this.txtBroadcastAddress = new KMain.KControls.KEditIp();
            this.btnSet = new KMain.KControls.KButton();
            this.btnCancel = new KMain.KControls.KButton();
            this.btnResetSettings = new KMain.KControls.KButton();
            this.kLabel1 = new KMain.KControls.KLabel();
            this.kComboNetworkInterfaces = new KMain.KControls.KCombo();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.richTextBoxDescription = new System.Windows.Forms.RichTextBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // kLabel11
            // 
            this.kLabel11.BackColor = System.Drawing.Color.White;
            this.kLabel11.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.kLabel11.ForeColor = System.Drawing.Color.Black;
            this.kLabel11.LabelText = "Broadcast address:";
            this.kLabel11.Location = new System.Drawing.Point(12, 49);
            this.kLabel11.Name = "kLabel11";
            this.kLabel11.Size = new System.Drawing.Size(141, 18);
            this.kLabel11.TabIndex = 58;
            this.kLabel11.Vertical = false;
            // 
            // txtBroadcastAddress
            // 
            this.txtBroadcastAddress.ControlEnable = true;
            this.txtBroadcastAddress.EditText = "000.000.000.000";
            this.txtBroadcastAddress.Location = new System.Drawing.Point(212, 45);
            this.txtBroadcastAddress.MarkOnEdit = false;
            this.txtBroadcastAddress.Name = "txtBroadcastAddress";
            this.txtBroadcastAddress.Size = new System.Drawing.Size(128, 25);
            this.txtBroadcastAddress.TabIndex = 59;
            this.txtBroadcastAddress.TextWasChanged = false;
            // 
            // btnSet
            // 
            this.btnSet.ActualColor = System.Drawing.Color.FromArgb(((int)(((byte)(148)))), ((int)(((byte)(149)))), ((int)(((byte)(153)))));
            this.btnSet.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSet.BackColor = System.Drawing.Color.White;
            this.btnSet.ButtonBorderColor = System.Drawing.Color.White;
            this.btnSet.ButtonEnabled = true;
            this.btnSet.ButtonText = "SET";
            this.btnSet.DisabledImage = null;
            this.btnSet.DrawImage = false;
            this.btnSet.FontSize = 9;
            this.btnSet.Image = null;
            this.btnSet.ImagePosition = new System.Drawing.Point(0, 0);
            this.btnSet.Location = new System.Drawing.Point(264, 257);
            this.btnSet.Name = "btnSet";
            this.btnSet.OverImage = null;
            this.btnSet.Seleceted = false;
            this.btnSet.SelecetedImage = null;
            this.btnSet.SelectOnClick = false;
            this.btnSet.Size = new System.Drawing.Size(76, 24);
            this.btnSet.TabIndex = 60;
            this.btnSet.TextHorizontalAnlignment = System.Drawing.StringAlignment.Center;
            this.btnSet.Click += new System.EventHandler(this.btnSet_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.ActualColor = System.Drawing.Color.FromArgb(((int)(((byte)(148)))), ((int)(((byte)(149)))), ((int)(((byte)(153)))));
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCancel.BackColor = System.Drawing.Color.White;
            this.btnCancel.ButtonBorderColor = System.Drawing.Color.White;
            this.btnCancel.ButtonEnabled = true;
            this.btnCancel.ButtonText = "CANCEL";
            this.btnCancel.DisabledImage = null;
            this.btnCancel.DrawImage = false;
            this.btnCancel.FontSize = 9;
            this.btnCancel.Image = null;
            this.btnCancel.ImagePosition = new System.Drawing.Point(0, 0);
            this.btnCancel.Location = new System.Drawing.Point(182, 257);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.OverImage = null;
            this.btnCancel.Seleceted = false;
            this.btnCancel.SelecetedImage = null;
            this.btnCancel.SelectOnClick = false;
            this.btnCancel.Size = new System.Drawing.Size(76, 24);
            this.btnCancel.TabIndex = 61;
            this.btnCancel.TextHorizontalAnlignment = System.Drawing.StringAlignment.Center;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnResetSettings
            // 
            this.btnResetSettings.ActualColor = System.Drawing.Color.FromArgb(((int)(((byte)(148)))), ((int)(((byte)(149)))), ((int)(((byte)(153)))));
            this.btnResetSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnResetSettings.BackColor = System.Drawing.Color.White;
            this.btnResetSettings.ButtonBorderColor = System.Drawing.Color.White;
            this.btnResetSettings.ButtonEnabled = true;
            this.btnResetSettings.ButtonText = "RESET";
            this.btnResetSettings.DisabledImage = null;
            this.btnResetSettings.DrawImage = false;
            this.btnResetSettings.FontSize = 9;
            this.btnResetSettings.Image = null;
            this.btnResetSettings.ImagePosition = new System.Drawing.Point(0, 0);
            this.btnResetSettings.Location = new System.Drawing.Point(12, 258);
            this.btnResetSettings.Name = "btnResetSettings";
            this.btnResetSettings.OverImage = null;
            this.btnResetSettings.Seleceted = false;
            this.btnResetSettings.SelecetedImage = null;
            this.btnResetSettings.SelectOnClick = false;
            this.btnResetSettings.Size = new System.Drawing.Size(76, 24);
            this.btnResetSettings.TabIndex = 62;
            this.btnResetSettings.TextHorizontalAnlignment = System.Drawing.StringAlignment.Center;
            this.btnResetSettings.Click += new System.EventHandler(this.btnResetSettings_Click);
            // 
            // kLabel1
            // 
            this.kLabel1.BackColor = System.Drawing.Color.White;
            this.kLabel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.kLabel1.ForeColor = System.Drawing.Color.Black;
            this.kLabel1.LabelText = "Card:";
            this.kLabel1.Location = new System.Drawing.Point(18, 26);
            this.kLabel1.Name = "kLabel1";
            this.kLabel1.Size = new System.Drawing.Size(37, 18);
            this.kLabel1.TabIndex = 63;
            this.kLabel1.Vertical = false;
            // 
            // kComboNetworkInterfaces
            // 
            this.kComboNetworkInterfaces.BackColor = System.Drawing.Color.White;
            this.kComboNetworkInterfaces.IsEnabled = true;
            this.kComboNetworkInterfaces.KImageList = null;
            this.kComboNetworkInterfaces.Location = new System.Drawing.Point(55, 22);
            this.kComboNetworkInterfaces.Name = "kComboNetworkInterfaces";
            this.kComboNetworkInterfaces.Open = false;
            this.kComboNetworkInterfaces.SelectedIndex = -1;
            this.kComboNetworkInterfaces.SelectedItem = "";
            this.kComboNetworkInterfaces.ShowLines = 3;
            this.kComboNetworkInterfaces.Size = new System.Drawing.Size(253, 24);
            this.kComboNetworkInterfaces.TabIndex = 64;
            this.kComboNetworkInterfaces.TextBold = false;
            this.kComboNetworkInterfaces.TextSize = 8;
            this.kComboNetworkInterfaces.TextValue = "";
            this.kComboNetworkInterfaces.SelectionChanged += new KMain.KControls.KCombo.SelectionChangedHandler(this.kComboNetworkInterfaces_SelectionChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.BackColor = System.Drawing.Color.Transparent;
            this.groupBox1.Controls.Add(this.richTextBoxDescription);
            this.groupBox1.Controls.Add(this.kLabel1);
            this.groupBox1.Controls.Add(this.kComboNetworkInterfaces);
            this.groupBox1.ForeColor = System.Drawing.Color.Black;
            this.groupBox1.Location = new System.Drawing.Point(13, 112);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(327, 133);
            this.groupBox1.TabIndex = 65;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Broadcast network interface";
            // 
            // richTextBoxDescription
            // 
            this.richTextBoxDescription.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richTextBoxDescription.Location = new System.Drawing.Point(20, 55);
            this.richTextBoxDescription.Name = "richTextBoxDescription";
            this.richTextBoxDescription.Size = new System.Drawing.Size(286, 69);
            this.richTextBoxDescription.TabIndex = 65;
            this.richTextBoxDescription.Text = "";
            // 
            // SettingsDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(354, 294);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnResetSettings);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSet);
            this.Controls.Add(this.txtBroadcastAddress);
            this.Controls.Add(this.kLabel11);
            this.Name = "SettingsDlg";
            this.ShowIcon = false;
            this.Text = "Settings";
            this.Load += new System.EventHandler(this.SettingsDlg_Load);
            this.Controls.SetChildIndex(this.kLabel11, 0);
            this.Controls.SetChildIndex(this.txtBroadcastAddress, 0);
            this.Controls.SetChildIndex(this.btnSet, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.btnResetSettings, 0);
            this.Controls.SetChildIndex(this.groupBox1, 0);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private KMain.KControls.KLabel kLabel11;
        private KMain.KControls.KEditIp txtBroadcastAddress;
        private KMain.KControls.KButton btnSet;
        private KMain.KControls.KButton btnCancel;
        private KMain.KControls.KButton btnResetSettings;
        private KMain.KControls.KLabel kLabel1;
        private KMain.KControls.KCombo kComboNetworkInterfaces;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RichTextBox richTextBoxDescription;
    }
}
