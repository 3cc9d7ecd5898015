namespace QuadaBex
{
    public partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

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
        /// Required method for Designer support
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.tabProcess = new System.Windows.Forms.TabControl();
            this.tabFile = new System.Windows.Forms.TabPage();
            this.buFileNext = new System.Windows.Forms.Button();
            this.ProgressImages = new System.Windows.Forms.ImageList(this.components);
            this.buFileOpen = new System.Windows.Forms.Button();
            this.tbFilename = new System.Windows.Forms.TextBox();
            this.fileTitlePanel = new System.Windows.Forms.Panel();
            this.lblFileTabHeader = new System.Windows.Forms.Label();
            this.lblRequestFirmwareFile = new System.Windows.Forms.Label();
            this.tabDevice = new System.Windows.Forms.TabPage();
            this.lblDeviceInstructions6 = new System.Windows.Forms.Label();
            this.lblDeviceInstructions5 = new System.Windows.Forms.Label();
            this.buRescanDevices = new System.Windows.Forms.Button();
            this.lblDeviceInstructions7 = new System.Windows.Forms.Label();
            this.lblDeviceInstructions4 = new System.Windows.Forms.Label();
            this.lblDeviceInstructions3 = new System.Windows.Forms.Label();
            this.lblDeviceInstructions2 = new System.Windows.Forms.Label();
            this.lblDeviceInstructions1 = new System.Windows.Forms.Label();
            this.comboBoxDeviceList = new System.Windows.Forms.ComboBox();
            this.buDeviceNext = new System.Windows.Forms.Button();
            this.deviceTitlePanel = new System.Windows.Forms.Panel();
            this.lblDeviceTabHeader = new System.Windows.Forms.Label();
            this.tabInformation = new System.Windows.Forms.TabPage();
            this.lblStatus = new System.Windows.Forms.Label();
            this.buProgram = new System.Windows.Forms.Button();
            this.lbSummary = new System.Windows.Forms.ListBox();
            this.summaryTitlePanel = new System.Windows.Forms.Panel();
            this.lblInfomationTabHeader = new System.Windows.Forms.Label();
            this.tabProgramming = new System.Windows.Forms.TabPage();
            this.lblProgrammingStatus = new System.Windows.Forms.Label();
            this.lblPercentage = new System.Windows.Forms.Label();
            this.pbProgress = new System.Windows.Forms.ProgressBar();
            this.programmingTitlePanel = new System.Windows.Forms.Panel();
            this.lblProgrammingTabHeader = new System.Windows.Forms.Label();
            this.tabFinish = new System.Windows.Forms.TabPage();
            this.lblFinalSay = new System.Windows.Forms.Label();
            this.finishImage = new System.Windows.Forms.PictureBox();
            this.doneTitlePanel = new System.Windows.Forms.Panel();
            this.lblFinishedTabHeader = new System.Windows.Forms.Label();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusMessage = new System.Windows.Forms.ToolStripStatusLabel();
            this.tabProcess.SuspendLayout();
            this.tabFile.SuspendLayout();
            this.fileTitlePanel.SuspendLayout();
            this.tabDevice.SuspendLayout();
            this.deviceTitlePanel.SuspendLayout();
            this.tabInformation.SuspendLayout();
            this.summaryTitlePanel.SuspendLayout();
            this.tabProgramming.SuspendLayout();
            this.programmingTitlePanel.SuspendLayout();
            this.tabFinish.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.finishImage)).BeginInit();
            this.doneTitlePanel.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabProcess
            // 
            this.tabProcess.Alignment = System.Windows.Forms.TabAlignment.Left;
            this.tabProcess.Controls.Add(this.tabFile);
            this.tabProcess.Controls.Add(this.tabDevice);
            this.tabProcess.Controls.Add(this.tabInformation);
            this.tabProcess.Controls.Add(this.tabProgramming);
            this.tabProcess.Controls.Add(this.tabFinish);
            this.tabProcess.Dock = System.Windows.Forms.DockStyle.Top;
            this.tabProcess.ImageList = this.ProgressImages;
            this.tabProcess.ItemSize = new System.Drawing.Size(64, 64);
            this.tabProcess.Location = new System.Drawing.Point(0, 0);
            this.tabProcess.Margin = new System.Windows.Forms.Padding(0);
            this.tabProcess.Multiline = true;
            this.tabProcess.Name = "tabProcess";
            this.tabProcess.Padding = new System.Drawing.Point(0, 0);
            this.tabProcess.SelectedIndex = 0;
            this.tabProcess.Size = new System.Drawing.Size(403, 255);
            this.tabProcess.TabIndex = 0;
            this.tabProcess.SelectedIndexChanged += new System.EventHandler(this.TabProcessSelectedIndexChanged);
            // 
            // tabFile
            // 
            this.tabFile.Controls.Add(this.buFileNext);
            this.tabFile.Controls.Add(this.buFileOpen);
            this.tabFile.Controls.Add(this.tbFilename);
            this.tabFile.Controls.Add(this.fileTitlePanel);
            this.tabFile.Controls.Add(this.lblRequestFirmwareFile);
            this.tabFile.ImageIndex = 5;
            this.tabFile.Location = new System.Drawing.Point(68, 4);
            this.tabFile.Name = "tabFile";
            this.tabFile.Padding = new System.Windows.Forms.Padding(3);
            this.tabFile.Size = new System.Drawing.Size(331, 247);
            this.tabFile.TabIndex = 0;
            this.tabFile.UseVisualStyleBackColor = true;
            // 
            // buFileNext
            // 
            this.buFileNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buFileNext.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.buFileNext.ImageIndex = 0;
            this.buFileNext.ImageList = this.ProgressImages;
            this.buFileNext.Location = new System.Drawing.Point(261, 177);
            this.buFileNext.Name = "buFileNext";
            this.buFileNext.Size = new System.Drawing.Size(64, 64);
            this.buFileNext.TabIndex = 4;
            this.buFileNext.UseVisualStyleBackColor = true;
            this.buFileNext.Click += new System.EventHandler(this.ButtonFileNextClick);
            // 
            // ProgressImages
            // 
            this.ProgressImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ProgressImages.ImageStream")));
            this.ProgressImages.TransparentColor = System.Drawing.Color.Transparent;
            this.ProgressImages.Images.SetKeyName(0, "Forward 2.ico");
            this.ProgressImages.Images.SetKeyName(1, "Spell.ico");
            this.ProgressImages.Images.SetKeyName(2, "Stop 2.ico");
            this.ProgressImages.Images.SetKeyName(3, "Properties.ico");
            this.ProgressImages.Images.SetKeyName(4, "Download.ico");
            this.ProgressImages.Images.SetKeyName(5, "Forward - Next.ico");
            this.ProgressImages.Images.SetKeyName(6, "Favourites.ico");
            this.ProgressImages.Images.SetKeyName(7, "Browse 1.ico");
            this.ProgressImages.Images.SetKeyName(8, "Search.ico");
            this.ProgressImages.Images.SetKeyName(9, "Calendar Day.ico");
            // 
            // buFileOpen
            // 
            this.buFileOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buFileOpen.ImageIndex = 7;
            this.buFileOpen.ImageList = this.ProgressImages;
            this.buFileOpen.Location = new System.Drawing.Point(261, 85);
            this.buFileOpen.Name = "buFileOpen";
            this.buFileOpen.Size = new System.Drawing.Size(64, 64);
            this.buFileOpen.TabIndex = 3;
            this.buFileOpen.UseVisualStyleBackColor = true;
            this.buFileOpen.Click += new System.EventHandler(this.ButtonFileOpenClick);
            // 
            // tbFilename
            // 
            this.tbFilename.Location = new System.Drawing.Point(75, 62);
            this.tbFilename.Name = "tbFilename";
            this.tbFilename.ReadOnly = true;
            this.tbFilename.Size = new System.Drawing.Size(160, 20);
            this.tbFilename.TabIndex = 2;
            // 
            // fileTitlePanel
            // 
            this.fileTitlePanel.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.fileTitlePanel.Controls.Add(this.lblFileTabHeader);
            this.fileTitlePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.fileTitlePanel.Location = new System.Drawing.Point(3, 3);
            this.fileTitlePanel.Name = "fileTitlePanel";
            this.fileTitlePanel.Size = new System.Drawing.Size(325, 38);
            this.fileTitlePanel.TabIndex = 1;
            // 
            // lblFileTabHeader
            // 
            this.lblFileTabHeader.AutoSize = true;
            this.lblFileTabHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFileTabHeader.Location = new System.Drawing.Point(3, 2);
            this.lblFileTabHeader.Name = "FileTabHeader";
            this.lblFileTabHeader.Size = new System.Drawing.Size(236, 25);
            this.lblFileTabHeader.TabIndex = 0;
            // 
            // lblRequestFirmwareFile
            // 
            this.lblRequestFirmwareFile.AutoSize = true;
            this.lblRequestFirmwareFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRequestFirmwareFile.Location = new System.Drawing.Point(6, 106);
            this.lblRequestFirmwareFile.Name = "label1";
            this.lblRequestFirmwareFile.Size = new System.Drawing.Size(243, 20);
            this.lblRequestFirmwareFile.TabIndex = 0;
            // 
            // tabDevice
            // 
            this.tabDevice.Controls.Add(this.lblDeviceInstructions6);
            this.tabDevice.Controls.Add(this.lblDeviceInstructions5);
            this.tabDevice.Controls.Add(this.buRescanDevices);
            this.tabDevice.Controls.Add(this.lblDeviceInstructions7);
            this.tabDevice.Controls.Add(this.lblDeviceInstructions4);
            this.tabDevice.Controls.Add(this.lblDeviceInstructions3);
            this.tabDevice.Controls.Add(this.lblDeviceInstructions2);
            this.tabDevice.Controls.Add(this.lblDeviceInstructions1);
            this.tabDevice.Controls.Add(this.comboBoxDeviceList);
            this.tabDevice.Controls.Add(this.buDeviceNext);
            this.tabDevice.Controls.Add(this.deviceTitlePanel);
            this.tabDevice.ImageIndex = 0;
            this.tabDevice.Location = new System.Drawing.Point(68, 4);
            this.tabDevice.Name = "tabDevice";
            this.tabDevice.Padding = new System.Windows.Forms.Padding(3);
            this.tabDevice.Size = new System.Drawing.Size(331, 247);
            this.tabDevice.TabIndex = 1;
            this.tabDevice.UseVisualStyleBackColor = true;
            // 
            // lblDeviceInstructions1
            // 
            this.lblDeviceInstructions1.AutoSize = true;
            this.lblDeviceInstructions1.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDeviceInstructions1.Location = new System.Drawing.Point(6, 99);
            this.lblDeviceInstructions1.Name = "lblDeviceInstructions1";
            this.lblDeviceInstructions1.Size = new System.Drawing.Size(200, 18);
            this.lblDeviceInstructions1.TabIndex = 7;
            // 
            // lblDeviceInstructions2
            // 
            this.lblDeviceInstructions2.AutoSize = true;
            this.lblDeviceInstructions2.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            this.lblDeviceInstructions2.Location = new System.Drawing.Point(6, 118);
            this.lblDeviceInstructions2.Name = "lblDeviceInstructions2";
            this.lblDeviceInstructions2.Size = new System.Drawing.Size(224, 18);
            this.lblDeviceInstructions2.TabIndex = 8;
            // 
            // lblDeviceInstructions3
            // 
            this.lblDeviceInstructions3.AutoSize = true;
            this.lblDeviceInstructions3.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            this.lblDeviceInstructions3.Location = new System.Drawing.Point(6, 137);
            this.lblDeviceInstructions3.Name = "lblDeviceInstructions3";
            this.lblDeviceInstructions3.Size = new System.Drawing.Size(226, 18);
            this.lblDeviceInstructions3.TabIndex = 9;
            // 
            // lblDeviceInstructions4
            // 
            this.lblDeviceInstructions4.AutoSize = true;
            this.lblDeviceInstructions4.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            this.lblDeviceInstructions4.Location = new System.Drawing.Point(6, 155);
            this.lblDeviceInstructions4.Name = "lblDeviceInstructions4";
            this.lblDeviceInstructions4.Size = new System.Drawing.Size(219, 18);
            this.lblDeviceInstructions4.TabIndex = 10;
            // 
            // lblDeviceInstructions5
            // 
            this.lblDeviceInstructions5.AutoSize = true;
            this.lblDeviceInstructions5.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            this.lblDeviceInstructions5.Location = new System.Drawing.Point(6, 187);
            this.lblDeviceInstructions5.Name = "lblDeviceInstructions5";
            this.lblDeviceInstructions5.Size = new System.Drawing.Size(240, 18);
            this.lblDeviceInstructions5.TabIndex = 13;
            // 
            // lblDeviceInstructions6
            // 
            this.lblDeviceInstructions6.AutoSize = true;
            this.lblDeviceInstructions6.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            this.lblDeviceInstructions6.Location = new System.Drawing.Point(6, 205);
            this.lblDeviceInstructions6.Name = "lblDeviceInstructions6";
            this.lblDeviceInstructions6.Size = new System.Drawing.Size(242, 18);
            this.lblDeviceInstructions6.TabIndex = 14;
            // 
            // lblDeviceInstructions7
            // 
            this.lblDeviceInstructions7.AutoSize = true;
            this.lblDeviceInstructions7.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            this.lblDeviceInstructions7.Location = new System.Drawing.Point(6, 223);
            this.lblDeviceInstructions7.Name = "lblDeviceInstructions7";
            this.lblDeviceInstructions7.Size = new System.Drawing.Size(195, 18);
            this.lblDeviceInstructions7.TabIndex = 11;
            // 
            // buRescanDevices
            // 
            this.buRescanDevices.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buRescanDevices.ImageIndex = 8;
            this.buRescanDevices.ImageList = this.ProgressImages;
            this.buRescanDevices.Location = new System.Drawing.Point(261, 85);
            this.buRescanDevices.Name = "buRescanDevices";
            this.buRescanDevices.Size = new System.Drawing.Size(64, 64);
            this.buRescanDevices.TabIndex = 12;
            this.buRescanDevices.UseVisualStyleBackColor = true;
            this.buRescanDevices.Click += new System.EventHandler(this.ButtonRescanDevicesClick);
            // 
            // comboBoxDeviceList
            // 
            this.comboBoxDeviceList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDeviceList.FormattingEnabled = true;
            this.comboBoxDeviceList.Location = new System.Drawing.Point(75, 62);
            this.comboBoxDeviceList.Name = "cbDeviceList";
            this.comboBoxDeviceList.Size = new System.Drawing.Size(160, 21);
            this.comboBoxDeviceList.TabIndex = 6;
            this.comboBoxDeviceList.SelectedIndexChanged += new System.EventHandler(this.ComboBoxDeviceListSelectedIndexChanged);
            // 
            // buDeviceNext
            // 
            this.buDeviceNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buDeviceNext.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.buDeviceNext.ImageIndex = 0;
            this.buDeviceNext.ImageList = this.ProgressImages;
            this.buDeviceNext.Location = new System.Drawing.Point(261, 177);
            this.buDeviceNext.Name = "buDeviceNext";
            this.buDeviceNext.Size = new System.Drawing.Size(64, 64);
            this.buDeviceNext.TabIndex = 5;
            this.buDeviceNext.UseVisualStyleBackColor = true;
            this.buDeviceNext.Click += new System.EventHandler(this.ButtonDeviceNextClick);
            // 
            // deviceTitlePanel
            // 
            this.deviceTitlePanel.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.deviceTitlePanel.Controls.Add(this.lblDeviceTabHeader);
            this.deviceTitlePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.deviceTitlePanel.Location = new System.Drawing.Point(3, 3);
            this.deviceTitlePanel.Name = "deviceTitlePanel";
            this.deviceTitlePanel.Size = new System.Drawing.Size(325, 38);
            this.deviceTitlePanel.TabIndex = 0;
            // 
            // lblDeviceTabHeader
            // 
            this.lblDeviceTabHeader.AutoSize = true;
            this.lblDeviceTabHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDeviceTabHeader.Location = new System.Drawing.Point(3, 2);
            this.lblDeviceTabHeader.Name = "lblDeviceTabHeader";
            this.lblDeviceTabHeader.Size = new System.Drawing.Size(207, 25);
            this.lblDeviceTabHeader.TabIndex = 0;
            // 
            // tabInformation
            // 
            this.tabInformation.BackColor = System.Drawing.SystemColors.Control;
            this.tabInformation.Controls.Add(this.lblStatus);
            this.tabInformation.Controls.Add(this.buProgram);
            this.tabInformation.Controls.Add(this.lbSummary);
            this.tabInformation.Controls.Add(this.summaryTitlePanel);
            this.tabInformation.ImageIndex = 3;
            this.tabInformation.Location = new System.Drawing.Point(68, 4);
            this.tabInformation.Name = "tabInformation";
            this.tabInformation.Padding = new System.Windows.Forms.Padding(3);
            this.tabInformation.Size = new System.Drawing.Size(331, 247);
            this.tabInformation.TabIndex = 2;
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Font = new System.Drawing.Font("Calibri", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStatus.Location = new System.Drawing.Point(11, 177);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(0, 29);
            this.lblStatus.TabIndex = 7;
            // 
            // buProgram
            // 
            this.buProgram.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buProgram.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.buProgram.ImageIndex = 4;
            this.buProgram.ImageList = this.ProgressImages;
            this.buProgram.Location = new System.Drawing.Point(261, 177);
            this.buProgram.Name = "buProgram";
            this.buProgram.Size = new System.Drawing.Size(64, 64);
            this.buProgram.TabIndex = 6;
            this.buProgram.UseVisualStyleBackColor = true;
            this.buProgram.Click += new System.EventHandler(this.ButtonProgramClick);
            // 
            // lbSummary
            // 
            this.lbSummary.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbSummary.FormattingEnabled = true;
            this.lbSummary.ItemHeight = 16;
            this.lbSummary.Location = new System.Drawing.Point(3, 47);
            this.lbSummary.Name = "lbSummary";
            this.lbSummary.ScrollAlwaysVisible = true;
            this.lbSummary.Size = new System.Drawing.Size(325, 116);
            this.lbSummary.TabIndex = 1;
            // 
            // summaryTitlePanel
            // 
            this.summaryTitlePanel.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.summaryTitlePanel.Controls.Add(this.lblInfomationTabHeader);
            this.summaryTitlePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.summaryTitlePanel.Location = new System.Drawing.Point(3, 3);
            this.summaryTitlePanel.Name = "summaryTitlePanel";
            this.summaryTitlePanel.Size = new System.Drawing.Size(325, 38);
            this.summaryTitlePanel.TabIndex = 0;
            // 
            // lblInfomationTabHeader
            // 
            this.lblInfomationTabHeader.AutoSize = true;
            this.lblInfomationTabHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Bold);
            this.lblInfomationTabHeader.Location = new System.Drawing.Point(3, 2);
            this.lblInfomationTabHeader.Name = "lblInfomationTabHeader";
            this.lblInfomationTabHeader.Size = new System.Drawing.Size(109, 25);
            this.lblInfomationTabHeader.TabIndex = 0;
            // 
            // tabProgramming
            // 
            this.tabProgramming.Controls.Add(this.lblProgrammingStatus);
            this.tabProgramming.Controls.Add(this.lblPercentage);
            this.tabProgramming.Controls.Add(this.pbProgress);
            this.tabProgramming.Controls.Add(this.programmingTitlePanel);
            this.tabProgramming.ImageIndex = 4;
            this.tabProgramming.Location = new System.Drawing.Point(68, 4);
            this.tabProgramming.Name = "tabProgramming";
            this.tabProgramming.Padding = new System.Windows.Forms.Padding(3);
            this.tabProgramming.Size = new System.Drawing.Size(331, 247);
            this.tabProgramming.TabIndex = 3;
            this.tabProgramming.UseVisualStyleBackColor = true;
            // 
            // lblProgrammingStatus
            // 
            this.lblProgrammingStatus.AutoSize = true;
            this.lblProgrammingStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 20.25F, System.Drawing.FontStyle.Bold);
            this.lblProgrammingStatus.Location = new System.Drawing.Point(20, 188);
            this.lblProgrammingStatus.Name = "lblProgrammingStatus";
            this.lblProgrammingStatus.Size = new System.Drawing.Size(292, 31);
            this.lblProgrammingStatus.TabIndex = 3;
            this.lblProgrammingStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblPercentage
            // 
            this.lblPercentage.AutoSize = true;
            this.lblPercentage.Font = new System.Drawing.Font("Microsoft Sans Serif", 20.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPercentage.Location = new System.Drawing.Point(105, 132);
            this.lblPercentage.Name = "lblPercentage";
            this.lblPercentage.Size = new System.Drawing.Size(0, 31);
            this.lblPercentage.TabIndex = 2;
            this.lblPercentage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pbProgress
            // 
            this.pbProgress.Location = new System.Drawing.Point(6, 65);
            this.pbProgress.Maximum = 10000;
            this.pbProgress.Name = "pbProgress";
            this.pbProgress.Size = new System.Drawing.Size(317, 45);
            this.pbProgress.TabIndex = 1;
            // 
            // programmingTitlePanel
            // 
            this.programmingTitlePanel.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.programmingTitlePanel.Controls.Add(this.lblProgrammingTabHeader);
            this.programmingTitlePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.programmingTitlePanel.Location = new System.Drawing.Point(3, 3);
            this.programmingTitlePanel.Name = "programmingTitlePanel";
            this.programmingTitlePanel.Size = new System.Drawing.Size(325, 38);
            this.programmingTitlePanel.TabIndex = 0;
            // 
            // lblProgrammingTabHeader
            // 
            this.lblProgrammingTabHeader.AutoSize = true;
            this.lblProgrammingTabHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Bold);
            this.lblProgrammingTabHeader.Location = new System.Drawing.Point(3, 2);
            this.lblProgrammingTabHeader.Name = "lblProgrammingTabHeader";
            this.lblProgrammingTabHeader.Size = new System.Drawing.Size(150, 25);
            this.lblProgrammingTabHeader.TabIndex = 0;
            // 
            // tabFinish
            // 
            this.tabFinish.Controls.Add(this.lblFinalSay);
            this.tabFinish.Controls.Add(this.finishImage);
            this.tabFinish.Controls.Add(this.doneTitlePanel);
            this.tabFinish.ImageIndex = 6;
            this.tabFinish.Location = new System.Drawing.Point(68, 4);
            this.tabFinish.Name = "tabFinish";
            this.tabFinish.Padding = new System.Windows.Forms.Padding(3);
            this.tabFinish.Size = new System.Drawing.Size(331, 247);
            this.tabFinish.TabIndex = 4;
            this.tabFinish.UseVisualStyleBackColor = true;
            // 
            // lblFinalSay
            // 
            this.lblFinalSay.AutoSize = true;
            this.lblFinalSay.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFinalSay.Location = new System.Drawing.Point(1, 220);
            this.lblFinalSay.Name = "lblFinalSay";
            this.lblFinalSay.Size = new System.Drawing.Size(319, 24);
            this.lblFinalSay.TabIndex = 4;
            // 
            // finishImage
            // 
            this.finishImage.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.finishImage.Image = global::QuadaBex.Properties.ImageResources.Good;
            this.finishImage.Location = new System.Drawing.Point(88, 47);
            this.finishImage.Name = "finishImage";
            this.finishImage.Size = new System.Drawing.Size(159, 170);
            this.finishImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.finishImage.TabIndex = 1;
            this.finishImage.TabStop = false;
            // 
            // doneTitlePanel
            // 
            this.doneTitlePanel.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.doneTitlePanel.Controls.Add(this.lblFinishedTabHeader);
            this.doneTitlePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.doneTitlePanel.Location = new System.Drawing.Point(3, 3);
            this.doneTitlePanel.Name = "doneTitlePanel";
            this.doneTitlePanel.Size = new System.Drawing.Size(325, 38);
            this.doneTitlePanel.TabIndex = 0;
            // 
            // lblFinishedTabHeader
            // 
            this.lblFinishedTabHeader.AutoSize = true;
            this.lblFinishedTabHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Bold);
            this.lblFinishedTabHeader.Location = new System.Drawing.Point(3, 2);
            this.lblFinishedTabHeader.Name = "lblFinishedTabHeader";
            this.lblFinishedTabHeader.Size = new System.Drawing.Size(67, 25);
            this.lblFinishedTabHeader.TabIndex = 0;
            // 
            // openFileDialog
            // 
            this.openFileDialog.DefaultExt = "bin";
            this.openFileDialog.Filter = "Dravilio Firmware Files|*.bin.crc|All Files|*.*";
            this.openFileDialog.ReadOnlyChecked = true;
            this.openFileDialog.SupportMultiDottedExtensions = true;
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusMessage});
            this.statusStrip.Location = new System.Drawing.Point(0, 255);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(403, 22);
            this.statusStrip.TabIndex = 1;
            // 
            // toolStripStatusMessage
            // 
            this.toolStripStatusMessage.Name = "toolStripStatusMessage";
            this.toolStripStatusMessage.Size = new System.Drawing.Size(388, 17);
            this.toolStripStatusMessage.Spring = true;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(403, 277);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.tabProcess);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "Main";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainFormClosing);
            this.Load += new System.EventHandler(this.MainLoad);
            this.tabProcess.ResumeLayout(false);
            this.tabFile.ResumeLayout(false);
            this.tabFile.PerformLayout();
            this.fileTitlePanel.ResumeLayout(false);
            this.fileTitlePanel.PerformLayout();
            this.tabDevice.ResumeLayout(false);
            this.tabDevice.PerformLayout();
            this.deviceTitlePanel.ResumeLayout(false);
            this.deviceTitlePanel.PerformLayout();
            this.tabInformation.ResumeLayout(false);
            this.tabInformation.PerformLayout();
            this.summaryTitlePanel.ResumeLayout(false);
            this.summaryTitlePanel.PerformLayout();
            this.tabProgramming.ResumeLayout(false);
            this.tabProgramming.PerformLayout();
            this.programmingTitlePanel.ResumeLayout(false);
            this.programmingTitlePanel.PerformLayout();
            this.tabFinish.ResumeLayout(false);
            this.tabFinish.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.finishImage)).EndInit();
            this.doneTitlePanel.ResumeLayout(false);
            this.doneTitlePanel.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TabControl tabProcess;
        private System.Windows.Forms.TabPage tabFile;
        private System.Windows.Forms.TabPage tabDevice;
        private System.Windows.Forms.ImageList ProgressImages;
        private System.Windows.Forms.TabPage tabInformation;
        private System.Windows.Forms.TabPage tabProgramming;
        private System.Windows.Forms.TabPage tabFinish;
        private System.Windows.Forms.Label lblRequestFirmwareFile;
        private System.Windows.Forms.Button buFileOpen;
        private System.Windows.Forms.TextBox tbFilename;
        private System.Windows.Forms.Panel fileTitlePanel;
        private System.Windows.Forms.Label lblFileTabHeader;
        private System.Windows.Forms.Button buFileNext;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.Panel deviceTitlePanel;
        private System.Windows.Forms.Label lblDeviceTabHeader;
        private System.Windows.Forms.Button buDeviceNext;
        private System.Windows.Forms.ComboBox comboBoxDeviceList;
        private System.Windows.Forms.Label lblDeviceInstructions2;
        private System.Windows.Forms.Label lblDeviceInstructions1;
        private System.Windows.Forms.Label lblDeviceInstructions4;
        private System.Windows.Forms.Label lblDeviceInstructions3;
        private System.Windows.Forms.Label lblDeviceInstructions7;
        private System.Windows.Forms.Panel summaryTitlePanel;
        private System.Windows.Forms.Panel programmingTitlePanel;
        private System.Windows.Forms.Panel doneTitlePanel;
        private System.Windows.Forms.Label lblInfomationTabHeader;
        private System.Windows.Forms.Label lblProgrammingTabHeader;
        private System.Windows.Forms.Label lblFinishedTabHeader;
        private System.Windows.Forms.Label lblDeviceInstructions5;
        private System.Windows.Forms.Button buRescanDevices;
        private System.Windows.Forms.Label lblDeviceInstructions6;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Button buProgram;
        private System.Windows.Forms.ListBox lbSummary;
        private System.Windows.Forms.Label lblPercentage;
        private System.Windows.Forms.ProgressBar pbProgress;
        private System.Windows.Forms.PictureBox finishImage;
        private System.Windows.Forms.Label lblFinalSay;
        private System.Windows.Forms.Label lblProgrammingStatus;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusMessage;
    }
}
