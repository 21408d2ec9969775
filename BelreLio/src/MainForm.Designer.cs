using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Reflection.Emit;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Linq;


using ZendaZa;

namespace BelreLio
{
	public partial class MainForm : Form
	{
		/// <summary>
		/// Layout stays suspended until every control is configured and nested, then resumes once,
		/// so add new controls between these phases.
		/// </summary>
		private void InitializeComponent()
		{
			this.uxTestRsdButton = new System.Windows.Forms.Button();
			this.uxUseCasesPanel = new System.Windows.Forms.Panel();
			this.uxUseCasePanel = new System.Windows.Forms.Panel();
			this.uxDescriptionLabel = new System.Windows.Forms.Label();
			this.uxUseCaseLabel = new System.Windows.Forms.Label();
			this.uxUseCaseImage = new System.Windows.Forms.PictureBox();
			this.uxMenuBar = new System.Windows.Forms.MenuStrip();
			this.uxFileMenu = new System.Windows.Forms.ToolStripMenuItem();
			this.uxPrintMenu = new System.Windows.Forms.ToolStripMenuItem();
			this.uxExitMenu = new System.Windows.Forms.ToolStripMenuItem();
			this.uxOptionsMenu = new System.Windows.Forms.ToolStripMenuItem();
			this.uxErrorReportMenu = new System.Windows.Forms.ToolStripMenuItem();
			this.uxStatusBar = new System.Windows.Forms.StatusStrip();
			this.uxDevicesPanel = new System.Windows.Forms.Panel();
			this.uxDevicePanel = new System.Windows.Forms.Panel();
			this.uxDeviceProcessButton = new System.Windows.Forms.Button();
			this.uxDevicePortLabel = new System.Windows.Forms.Label();
			this.uxDeviceStateLabel = new System.Windows.Forms.Label();
			this.uxDeviceModelNameLabel = new System.Windows.Forms.Label();
			this.uxDeviceStatusLabel = new System.Windows.Forms.Label();
			this.uxDeviceSerialNumberLabel = new System.Windows.Forms.Label();
			this.uxDeviceImage = new System.Windows.Forms.PictureBox();
			this.uxTabPages = new System.Windows.Forms.TabControl();
			this.uxDebugPage = new System.Windows.Forms.TabPage();
			this.uxTestEquipmentButton = new System.Windows.Forms.Button();
			this.uxTestDeviceButton = new System.Windows.Forms.Button();
			this.uxDebugLogViewerButton = new System.Windows.Forms.Button();
			this.uxTestBelreLioButton = new System.Windows.Forms.Button();
			this.uxMemoryLogButton = new System.Windows.Forms.Button();
			this.uxFakeDeviceButton = new System.Windows.Forms.Button();
			this.uxTestUtilsButton = new System.Windows.Forms.Button();
			this.uxTestWebButton = new System.Windows.Forms.Button();
			this.uxTestCitButton = new System.Windows.Forms.Button();
			this.uxSetupPage = new System.Windows.Forms.TabPage();
			this.uxDashboardGroup = new System.Windows.Forms.GroupBox();
			this.uxProblemLink = new System.Windows.Forms.LinkLabel();
			this.uxSupportLink = new System.Windows.Forms.LinkLabel();
			this.uxDashboardList = new System.Windows.Forms.ListView();
			this.uxCategoryHeader = new System.Windows.Forms.ColumnHeader();
			this.uxLevelHeader = new System.Windows.Forms.ColumnHeader();
			this.uxTimeHeader = new System.Windows.Forms.ColumnHeader();
			this.uxStatusCodeHeader = new System.Windows.Forms.ColumnHeader();
			this.uxDescriptionTextHeader = new System.Windows.Forms.ColumnHeader();
			this.uxDevicePortsBox = new System.Windows.Forms.GroupBox();
			this.uxPortMode = new System.Windows.Forms.Label();
			this.uxPortSetupStatus = new System.Windows.Forms.Label();
			this.uxRsdServerBox = new System.Windows.Forms.GroupBox();
			this.uxStationIdStatus = new System.Windows.Forms.Label();
			this.uxLoginButton = new System.Windows.Forms.Button();
			this.uxUpdateStatus = new 
System.Windows.Forms.Label();
			this.uxLoginStatus = new System.Windows.Forms.Label();
			this.uxMultiUpResultsPage = new System.Windows.Forms.TabPage();
			this.uxRefreshButton = new System.Windows.Forms.Button();
			this.uxFirmwareFileBrowseButton = new System.Windows.Forms.Button();
			this.uxFirmwareFileLabel = new System.Windows.Forms.Label();
			this.uxRecipeLabel = new System.Windows.Forms.Label();
			this.uxRecipeBox = new System.Windows.Forms.ComboBox();
			this.uxModelLabel = new System.Windows.Forms.Label();
			this.uxModelBox = new System.Windows.Forms.ComboBox();
			this.uxCarrierLabel = new System.Windows.Forms.Label();
			this.uxCarrierBox = new System.Windows.Forms.ComboBox();
			this.uxProcessAllButton = new System.Windows.Forms.Button();
			this.uxDevicesReadyLabel = new System.Windows.Forms.Label();
			this.uxMultiUpResultsList = new System.Windows.Forms.ListView();
			this.uxPortHeader = new System.Windows.Forms.ColumnHeader();
			this.uxStepHeader = new System.Windows.Forms.ColumnHeader();
			this.uxPercentageHeader = new System.Windows.Forms.ColumnHeader();
			this.uxStateHeader = new System.Windows.Forms.ColumnHeader();
			this.uxStatusHeader = new System.Windows.Forms.ColumnHeader();
			this.uxResultHeader = new System.Windows.Forms.ColumnHeader();
			this.uxFirmwareFileBox = new System.Windows.Forms.TextBox();
			this.uxCitAnalyzer = new System.Windows.Forms.TabPage();
			this.uxRecipeTypeLabel = new System.Windows.Forms.Label();
			this.uxRecipeTypeBox = new System.Windows.Forms.ComboBox();
			this.uxComplaintTypesLabel = new System.Windows.Forms.Label();
			this.uxComplaintTypesBox = new System.Windows.Forms.ComboBox();
			this.uxToggleButton = new System.Windows.Forms.Button();
			this.uxLoadRecipeButton = new System.Windows.Forms.Button();
			this.uxDeveloperNoteLabel = new System.Windows.Forms.Label();
			this.uxAnalyzerList = new System.Windows.Forms.ListView();
			this.uxStepAnalyzerHeader = new System.Windows.Forms.ColumnHeader();
			this.uxUpHeader = new System.Windows.Forms.ColumnHeader();
			this.uxDownHeader = new System.Windows.Forms.ColumnHeader();
			this.uxTestHeader = new System.Windows.Forms.ColumnHeader();
			this.uxDescriptionHeader = new System.Windows.Forms.ColumnHeader();
			this.uxTypesHeader = new System.Windows.Forms.ColumnHeader();
			this.uxValidationOptionsPage = new System.Windows.Forms.TabPage();
			this.uxMemorySizeBox = new System.Windows.Forms.ComboBox();
			this.uxMemorySizeLabel = new System.Windows.Forms.Label();
			this.uxDeviceResultsPage = new System.Windows.Forms.TabPage();
			this.uxDeviceResultsPanel = new System.Windows.Forms.Panel();
			this.uxErrorDescriptionLabel = new System.Windows.Forms.Label();
			this.uxLegalNoticeLabel = new System.Windows.Forms.Label();
			this.uxDeviceDataList = new System.Windows.Forms.ListView();
			this.uxDataNameHeader = new System.Windows.Forms.ColumnHeader();
			this.uxDataValueHeader = new System.Windows.Forms.ColumnHeader();
			this.uxLargeDeviceImage = new System.Windows.Forms.PictureBox();
			this.uxDeviceResultsList = new System.Windows.Forms.ListView();
			this.uxNumberHeader = new System.Windows.Forms.ColumnHeader();
			this.uxStepNameHeader = new System.Windows.Forms.ColumnHeader();
			this.uxStepResultHeader = new System.Windows.Forms.ColumnHeader();
			this.uxCitTestPage = new System.Windows.Forms.TabPage();
			this.uxInstructionIconBox = new System.Windows.Forms.PictureBox();
			this.uxInsturctionsLabel = new System.Windows.Forms.Label();
			this.uxVisualInstructionBox = new System.Windows.Forms.PictureBox();
			this.uxQuitButton = new System.Windows.Forms.Button();
			this.uxFailButton = new System.Windows.Forms.Button();
			this.uxPassButton = new System.Windows.Forms.Button();
			this.listView1 = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.listView2 = new System.Windows.Forms.ListView();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
			this.uxStepLowLimit = new System.Windows.Forms.ColumnHeader();
			this.uxStepHighLimit = new System.Windows.Forms.ColumnHeader();
			this.uxUseCasesPanel.SuspendLayout();
			this.uxUseCasePanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.uxUseCaseImage)).BeginInit();
			this.uxMenuBar.SuspendLayout();
			this.uxDevicesPanel.SuspendLayout();
			this.uxDevicePanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.uxDeviceImage)).BeginInit();
			this.uxTabPages.SuspendLayout();
			this.uxDebugPage.SuspendLayout();
			this.uxSetupPage.SuspendLayout();
			this.uxDashboardGroup.SuspendLayout();
			this.uxDevicePortsBox.SuspendLayout();
			this.uxRsdServerBox.SuspendLayout();
			this.uxMultiUpResultsPage.SuspendLayout();
			this.uxCitAnalyzer.SuspendLayout();
			this.uxValidationOptionsPage.SuspendLayout();
			this.uxDeviceResultsPage.SuspendLayout();
			this.uxDeviceResultsPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.uxLargeDeviceImage)).BeginInit();
			this.uxCitTestPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.uxInstructionIconBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.uxVisualInstructionBox)).BeginInit();
			this.SuspendLayout();
			// 
			// uxTestRsdButton
			// 
			this.uxTestRsdButton.Location = new System.Drawing.Point(35, 36);
			this.uxTestRsdButton.Name = "uxTestRsdButton";
			this.uxTestRsdButton.Size = new System.Drawing.Size(71, 31);
			this.uxTestRsdButton.TabIndex = 0;
			this.uxTestRsdButton.Text = "TestRSD";
			this.uxTestRsdButton.UseVisualStyleBackColor = true;
			this.uxTestRsdButton.Click += new System.EventHandler(this.uxTestRsdButton_Click);
			// 
			// uxUseCasesPanel
			// 
			this.uxUseCasesPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.uxUseCasesPanel.AutoScroll = true;
			this.uxUseCasesPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.uxUseCasesPanel.Controls.Add(this.uxUseCasePanel);
			this.uxUseCasesPanel.Location = new System.Drawing.Point(0, 27);
			this.uxUseCasesPanel.Name = "uxUseCasesPanel";
			this.uxUseCasesPanel.Size = new System.Drawing.Size(133, 521);
			this.uxUseCasesPanel.TabIndex = 2;
			// 
			// uxUseCasePanel
			// 
			this.uxUseCasePanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.uxUseCasePanel.Controls.Add(this.uxDescriptionLabel);
			this.uxUseCasePanel.Controls.Add(this.uxUseCaseLabel);
			this.uxUseCasePanel.Controls.Add(this.uxUseCaseImage);
			this.uxUseCasePanel.Location = new System.Drawing.Point(0, 0);
			this.uxUseCasePanel.Name = "uxUseCasePanel";
			this.uxUseCasePanel.Size = new System.Drawing.Size(113, 107);
			this.uxUseCasePanel.TabIndex = 0;
			// 
			// uxDescriptionLabel
			// 
			this.uxDescriptionLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.uxDescriptionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.uxDescriptionLabel.Location = new System.Drawing.Point(-1, 90);
			this.uxDescriptionLabel.Name = "uxDescriptionLabel";
			this.uxDescriptionLabel.Size = new System.Drawing.Size(113, 14);
			this.uxDescriptionLabel.TabIndex = 2;
			this.uxDescriptionLabel.Text = "Description";
			this.uxDescriptionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// uxUseCaseLabel
			// 
			this.uxUseCaseLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.uxUseCaseLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.uxUseCaseLabel.Location = new System.Drawing.Point(-1, 70);
			this.uxUseCaseLabel.Name = "uxUseCaseLabel";
			this.uxUseCaseLabel.Size = new System.Drawing.Size(113, 23);
			this.uxUseCaseLabel.TabIndex = 1;
			this.uxUseCaseLabel.Text = "Use Case";
			this.uxUseCaseLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// uxUseCaseImage
			// 
			this.uxUseCaseImage.Location = new System.Drawing.Point(24, 3);
			this.uxUseCaseImage.Name = "uxUseCaseImage";
			this.uxUseCaseImage.Size = new System.Drawing.Size(64, 64);
			this.uxUseCaseImage.TabIndex = 0;
			this.uxUseCaseImage.TabStop = false;
			// 
			// uxMenuBar
			// 
			this.uxMenuBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.uxFileMenu,
            this.uxOptionsMenu,
            this.uxErrorReportMenu});
			this.uxMenuBar.Location = new System.Drawing.Point(0, 0);
			this.uxMenuBar.Name = "uxMenuBar";
			this.uxMenuBar.Size = new System.Drawing.Size(1016, 24);
			this.uxMenuBar.TabIndex = 3;
            // 
			// uxFileMenu
			// 
			this.uxFileMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.uxPrintMenu,
            this.uxExitMenu});
			this.uxFileMenu.Name = "uxFileMenu";
			this.uxFileMenu.Size = new System.Drawing.Size(37, 20);
			this.uxFileMenu.Text = "&File";
			// 
			// uxPrintMenu
			// 
			this.uxPrintMenu.Name = "uxPrintMenu";
			this.uxPrintMenu.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P)));
			this.uxPrintMenu.Size = new System.Drawing.Size(140, 22);
			this.uxPrintMenu.Text = "&Print";
			this.uxPrintMenu.Click += new System.EventHandler(this.uxPrintMenu_Click);
			// 
			// uxExitMenu
			// 
			this.uxExitMenu.Name = "uxExitMenu";
			this.uxExitMenu.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.F4)));
			this.uxExitMenu.Size = new System.Drawing.Size(140, 22);
			this.uxExitMenu.Text = "E&xit";
			this.uxExitMenu.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
			// 
			// uxOptionsMenu
			// 
			this.uxOptionsMenu.Name = "uxOptionsMenu";
			this.uxOptionsMenu.Size = new System.Drawing.Size(61, 20);
			this.uxOptionsMenu.Text = "&Options";
			this.uxOptionsMenu.Click += new System.EventHandler(this.uxOptionsMenu_Click);
			// 
			// uxErrorReportMenu
			// 
			this.uxErrorReportMenu.Name = "uxErrorReportMenu";
			this.uxErrorReportMenu.Size = new System.Drawing.Size(82, 20);
			this.uxErrorReportMenu.Text = "&Error Report";
			this.uxErrorReportMenu.Click += new System.EventHandler(this.uxErrorReportMenu_Click);
			// 
			// uxStatusBar
			// 
			this.uxStatusBar.Location = new System.Drawing.Point(0, 551);
			this.uxStatusBar.Name = "uxStatusBar";
			this.uxStatusBar.Size = new System.Drawing.Size(1016, 22);
			this.uxStatusBar.TabIndex = 4;
			this.uxStatusBar.Text = "Status";
			// 
			// uxDevicesPanel
			// 
            this.uxDevicesPanel.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
			this.uxDevicesPanel.AutoScroll = true;
			this.uxDevicesPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.uxDevicesPanel.Controls.Add(this.uxDevicePanel);
			this.uxDevicesPanel.Location = new System.Drawing.Point(139, 427);
			this.uxDevicesPanel.Name = "uxDevicesPanel";
			this.uxDevicesPanel.Size = new System.Drawing.Size(877, 121);
			this.uxDevicesPanel.TabIndex = 5;
			// 
			// uxDevicePanel
			// 
			this.uxDevicePanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.uxDevicePanel.Controls.Add(this.uxDeviceProcessButton);
			this.uxDevicePanel.Controls.Add(this.uxDevicePortLabel);
			this.uxDevicePanel.Controls.Add(this.uxDeviceStateLabel);
			this.uxDevicePanel.Controls.Add(this.uxDeviceModelNameLabel);
			this.uxDevicePanel.Controls.Add(this.uxDeviceStatusLabel);
			this.uxDevicePanel.Controls.Add(this.uxDeviceSerialNumberLabel);
			this.uxDevicePanel.Controls.Add(this.uxDeviceImage);
			this.uxDevicePanel.Location = new System.Drawing.Point(0, 0);
			this.uxDevicePanel.Name = "uxDevicePanel";
			this.uxDevicePanel.Size = new System.Drawing.Size(109, 101);
			this.uxDevicePanel.TabIndex = 0;
			// 
			// uxDeviceProcessButton
			// 
			this.uxDeviceProcessButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.uxDeviceProcessButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.uxDeviceProcessButton.Location = new System.Drawing.Point(0, -1);
			this.uxDeviceProcessButton.Name = "uxDeviceProcessButton";
			this.uxDeviceProcessButton.Size = new System.Drawing.Size(110, 18);
			this.uxDeviceProcessButton.TabIndex = 0;
			this.uxDeviceProcessButton.Text = "Go";
			this.uxDeviceProcessButton.UseVisualStyleBackColor = true;
			this.uxDeviceProcessButton.Visible = false;
			// 
			// uxDevicePortLabel
			// 
			this.uxDevicePortLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.uxDevicePortLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.uxDevicePortLabel.Location = new System.Drawing.Point(36, 20);
			this.uxDevicePortLabel.Name = "uxDevicePortLabel";
			this.uxDevicePortLabel.Size = new System.Drawing.Size(68, 10);
			this.uxDevicePortLabel.TabIndex = 3;
			this.uxDevicePortLabel.Text = "Port ##";
			this.uxDevicePortLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// uxDeviceStateLabel
			// 
			this.uxDeviceStateLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.uxDeviceStateLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.uxDeviceStateLabel.Location = new System.Drawing.Point(34, 47);
			this.uxDeviceStateLabel.Name = "uxDeviceStateLabel";
			this.uxDeviceStateLabel.Size = new System.Drawing.Size(70, 10);
			this.uxDeviceStateLabel.TabIndex = 6;
			this.uxDeviceStateLabel.Text = "State";
			this.uxDeviceStateLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// uxDeviceModelNameLabel
			// 
			this.uxDeviceModelNameLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.uxDeviceModelNameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.uxDeviceModelNameLabel.Location = new System.Drawing.Point(34, 30);
			this.uxDeviceModelNameLabel.Name = "uxDeviceModelNameLabel";
			this.uxDeviceModelNameLabel.Size = new System.Drawing.Size(70, 17);
			this.uxDeviceModelNameLabel.TabIndex = 5;
			this.uxDeviceModelNameLabel.Text = "Model Name";
			this.uxDeviceModelNameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// uxDeviceStatusLabel
			// 
			this.uxDeviceStatusLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.uxDeviceStatusLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.uxDeviceStatusLabel.Location = new System.Drawing.Point(34, 57);
			this.uxDeviceStatusLabel.Name = "uxDeviceStatusLabel";
			this.uxDeviceStatusLabel.Size = new System.Drawing.Size(70, 10);
			this.uxDeviceStatusLabel.TabIndex = 4;
			this.uxDeviceStatusLabel.Text = "Status";
			this.uxDeviceStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// uxDeviceSerialNumberLabel
			// 
			this.uxDeviceSerialNumberLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.uxDeviceSerialNumberLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.uxDeviceSerialNumberLabel.Location = new System.Drawing.Point(-1, 81);
			this.uxDeviceSerialNumberLabel.Name = "uxDeviceSerialNumberLabel";
			this.uxDeviceSerialNumberLabel.Size = new System.Drawing.Size(109, 17);
			this.uxDeviceSerialNumberLabel.TabIndex = 2;
			this.uxDeviceSerialNumberLabel.Text = "Device Serial Number";
			this.uxDeviceSerialNumberLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// uxDeviceImage
			// 
			this.uxDeviceImage.Location = new System.Drawing.Point(0, 20);
			this.uxDeviceImage.Name = "uxDeviceImage";
			this.uxDeviceImage.Size = new System.Drawing.Size(30, 60);
			this.uxDeviceImage.TabIndex = 1;
			this.uxDeviceImage.TabStop = false;
			// 
			// uxTabPages
			// 
            this.uxTabPages.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.uxTabPages.Controls.Add(this.uxDebugPage);
			this.uxTabPages.Controls.Add(this.uxSetupPage);
			this.uxTabPages.Controls.Add(this.uxMultiUpResultsPage);
			this.uxTabPages.Controls.Add(this.uxCitAnalyzer);
			this.uxTabPages.Controls.Add(this.uxValidationOptionsPage);
			this.uxTabPages.Controls.Add(this.uxDeviceResultsPage);
			this.uxTabPages.Controls.Add(this.uxCitTestPage);
			this.uxTabPages.Location = new System.Drawing.Point(139, 27);
			this.uxTabPages.Name = "uxTabPages";
			this.uxTabPages.SelectedIndex = 0;
			this.uxTabPages.Size = new System.Drawing.Size(877, 394);
			this.uxTabPages.TabIndex = 6;
			this.uxTabPages.Tag = "";
			// 
			// uxDebugPage
			// 
			this.uxDebugPage.Controls.Add(this.uxTestEquipmentButton);
			this.uxDebugPage.Controls.Add(this.uxTestDeviceButton);
			this.uxDebugPage.Controls.Add(this.uxDebugLogViewerButton);
			this.uxDebugPage.Controls.Add(this.uxTestBelreLioButton);
			this.uxDebugPage.Controls.Add(this.uxMemoryLogButton);
			this.uxDebugPage.Controls.Add(this.uxFakeDeviceButton);
			this.uxDebugPage.Controls.Add(this.uxTestUtilsButton);
			this.uxDebugPage.Controls.Add(this.uxTestWebButton);
			this.uxDebugPage.Controls.Add(this.uxTestCitButton);
			this.uxDebugPage.Controls.Add(this.uxTestRsdButton);
			this.uxDebugPage.Location = new System.Drawing.Point(4, 22);
			this.uxDebugPage.Name = "uxDebugPage";
			this.uxDebugPage.Padding = new System.Windows.Forms.Padding(3);
			this.uxDebugPage.Size = new System.Drawing.Size(869, 368);
            this.uxDebugPage.TabIndex = 0;
			this.uxDebugPage.Tag = "Debug";
			this.uxDebugPage.Text = "Debug";
			this.uxDebugPage.UseVisualStyleBackColor = true;
			// 
			// uxTestEquipmentButton
			// 
			this.uxTestEquipmentButton.Location = new System.Drawing.Point(523, 36);
			this.uxTestEquipmentButton.Name = "uxTestEquipmentButton";
			this.uxTestEquipmentButton.Size = new System.Drawing.Size(90, 31);
			this.uxTestEquipmentButton.TabIndex = 9;
			this.uxTestEquipmentButton.Text = "TestEquipment";
			this.uxTestEquipmentButton.UseVisualStyleBackColor = true;
			this.uxTestEquipmentButton.Click += new System.EventHandler(this.uxTestEquipmentButton_Click);
			// 
			// uxTestDeviceButton
			// 
			this.uxTestDeviceButton.Location = new System.Drawing.Point(446, 36);
			this.uxTestDeviceButton.Name = "uxTestDeviceButton";
			this.uxTestDeviceButton.Size = new System.Drawing.Size(71, 31);
			this.uxTestDeviceButton.TabIndex = 8;
			this.uxTestDeviceButton.Text = "TestDevice";
			this.uxTestDeviceButton.UseVisualStyleBackColor = true;
			this.uxTestDeviceButton.Click += new System.EventHandler(this.uxTestDeviceButton_Click);
			// 
			// uxDebugLogViewerButton
			// 
			this.uxDebugLogViewerButton.Location = new System.Drawing.Point(224, 123);
			this.uxDebugLogViewerButton.Name = "uxDebugLogViewerButton";
			this.uxDebugLogViewerButton.Size = new System.Drawing.Size(86, 31);
			this.uxDebugLogViewerButton.TabIndex = 7;
			this.uxDebugLogViewerButton.Text = "Log Viewer";
			this.uxDebugLogViewerButton.UseVisualStyleBackColor = true;
			this.uxDebugLogViewerButton.Click += new System.EventHandler(this.uxDebugLogViewerButton_Click);
			// 
			// uxTestBelreLioButton
			// 
			this.uxTestBelreLioButton.Location = new System.Drawing.Point(343, 36);
			this.uxTestBelreLioButton.Name = "uxTestBelreLioButton";
			this.uxTestBelreLioButton.Size = new System.Drawing.Size(97, 31);
			this.uxTestBelreLioButton.TabIndex = 6;
			this.uxTestBelreLioButton.Text = "TestBelreLio";
			this.uxTestBelreLioButton.UseVisualStyleBackColor = true;
			this.uxTestBelreLioButton.Click += new System.EventHandler(this.uxTestBelreLioButton_Click);
			// 
			// uxMemoryLogButton
			// 
			this.uxMemoryLogButton.Location = new System.Drawing.Point(132, 123);
			this.uxMemoryLogButton.Name = "uxMemoryLogButton";
			this.uxMemoryLogButton.Size = new System.Drawing.Size(86, 31);
			this.uxMemoryLogButton.TabIndex = 5;
			this.uxMemoryLogButton.Text = "Memory Log";
			this.uxMemoryLogButton.UseVisualStyleBackColor = true;
			this.uxMemoryLogButton.Click += new System.EventHandler(this.uxMemoryLogButton_Click);
			// 
			// uxFakeDeviceButton
			// 
			this.uxFakeDeviceButton.Location = new System.Drawing.Point(35, 123);
			this.uxFakeDeviceButton.Name = "uxFakeDeviceButton";
			this.uxFakeDeviceButton.Size = new System.Drawing.Size(91, 31);
			this.uxFakeDeviceButton.TabIndex = 4;
			this.uxFakeDeviceButton.Text = "Fake Device";
			this.uxFakeDeviceButton.UseVisualStyleBackColor = true;
			this.uxFakeDeviceButton.Click += new System.EventHandler(this.uxFakeDeviceButton_Click);
			// 
			// uxTestUtilsButton
			// 
			this.uxTestUtilsButton.Location = new System.Drawing.Point(266, 36);
			this.uxTestUtilsButton.Name = "uxTestUtilsButton";
			this.uxTestUtilsButton.Size = new System.Drawing.Size(71, 31);
			this.uxTestUtilsButton.TabIndex = 3;
			this.uxTestUtilsButton.Text = "TestUtils";
			this.uxTestUtilsButton.UseVisualStyleBackColor = true;
			this.uxTestUtilsButton.Click += new System.EventHandler(this.uxTestUtilsButton_Click);
			// 
			// uxTestWebButton
			// 
			this.uxTestWebButton.Location = new System.Drawing.Point(189, 36);
			this.uxTestWebButton.Name = "uxTestWebButton";
			this.uxTestWebButton.Size = new System.Drawing.Size(71, 31);
			this.uxTestWebButton.TabIndex = 2;
			this.uxTestWebButton.Text = "TestWeb";
			this.uxTestWebButton.UseVisualStyleBackColor = true;
			this.uxTestWebButton.Click += new System.EventHandler(this.uxTestWebButton_Click);
			// 
			// uxTestCitButton
			// 
			this.uxTestCitButton.Location = new System.Drawing.Point(112, 36);
			this.uxTestCitButton.Name = "uxTestCitButton";
			this.uxTestCitButton.Size = new System.Drawing.Size(71, 31);
			this.uxTestCitButton.TabIndex = 1;
			this.uxTestCitButton.Text = "TestCIT";
			this.uxTestCitButton.UseVisualStyleBackColor = true;
			this.uxTestCitButton.Click += new System.EventHandler(this.uxTestCitButton_Click);
			// 
			// uxSetupPage
			// 
			this.uxSetupPage.Controls.Add(this.uxDashboardGroup);
			this.uxSetupPage.Controls.Add(this.uxDevicePortsBox);
			this.uxSetupPage.Controls.Add(this.uxRsdServerBox);
			this.uxSetupPage.Location = new System.Drawing.Point(4, 22);
			this.uxSetupPage.Name = "uxSetupPage";
			this.uxSetupPage.Padding = new System.Windows.Forms.Padding(3);
			this.uxSetupPage.Size = new System.Drawing.Size(869, 368);
			this.uxSetupPage.TabIndex = 1;
			this.uxSetupPage.Tag = "Setup";
			this.uxSetupPage.Text = "Setup";
			this.uxSetupPage.UseVisualStyleBackColor = true;
			// 
			// uxDashboardGroup
			// 
            this.uxDashboardGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.uxDashboardGroup.Controls.Add(this.uxProblemLink);
			this.uxDashboardGroup.Controls.Add(this.uxSupportLink);
			this.uxDashboardGroup.Controls.Add(this.uxDashboardList);
			this.uxDashboardGroup.Location = new System.Drawing.Point(411, 7);
			this.uxDashboardGroup.Name = "uxDashboardGroup";
            this.uxDashboardGroup.Size = new System.Drawing.Size(450, 355);
            this.uxDashboardGroup.TabIndex = 5;
			this.uxDashboardGroup.TabStop = false;
			this.uxDashboardGroup.Text = "Dashboard";
			// 
			// uxProblemLink
			// 
			this.uxProblemLink.AutoSize = true;
			this.uxProblemLink.Location = new System.Drawing.Point(101, 24);
			this.uxProblemLink.Name = "uxProblemLink";
			this.uxProblemLink.Size = new System.Drawing.Size(124, 13);
			this.uxProblemLink.TabIndex = 3;
			this.uxProblemLink.TabStop = true;
			this.uxProblemLink.Text = "Submit a Problem Report";
			this.uxProblemLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.uxProblemLink_LinkClicked);
			// 
			// uxSupportLink
			// 
			this.uxSupportLink.AutoSize = true;
			this.uxSupportLink.Location = new System.Drawing.Point(6, 24);
			this.uxSupportLink.Name = "uxSupportLink";
			this.uxSupportLink.Size = new System.Drawing.Size(89, 13);
			this.uxSupportLink.TabIndex = 2;
			this.uxSupportLink.TabStop = true;
			this.uxSupportLink.Text = "Support and FAQ";
			this.uxSupportLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.uxSupportLink_LinkClicked);
			// 
			// uxDashboardList
			// 
            this.uxDashboardList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.uxDashboardList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.uxCategoryHeader,
            this.uxLevelHeader,
            this.uxTimeHeader,
            this.uxStatusCodeHeader,
            this.uxDescriptionTextHeader});
			this.uxDashboardList.FullRowSelect = true;
			this.uxDashboardList.Location = new System.Drawing.Point(6, 43);
			this.uxDashboardList.Name = "uxDashboardList";
			this.uxDashboardList.Size = new System.Drawing.Size(438, 306);
			this.uxDashboardList.TabIndex = 1;
			this.uxDashboardList.UseCompatibleStateImageBehavior = false;
            this.uxDashboardList.View = System.Windows.Forms.View.Details;
			// 
			// uxCategoryHeader
			// 
			this.uxCategoryHeader.Text = "Category";
			this.uxCategoryHeader.Width = 70;
			// 
			// uxLevelHeader
			// 
			this.uxLevelHeader.Text = "Level";
			this.uxLevelHeader.Width = 40;
			// 
			// uxTimeHeader
			// 
			this.uxTimeHeader.Text = "Time";
			this.uxTimeHeader.Width = 45;
			// 
			// uxStatusCodeHeader
			// 
			this.uxStatusCodeHeader.Text = "Status Code";
			this.uxStatusCodeHeader.Width = 76;
			// 
			// uxDescriptionTextHeader
			// 
			this.uxDescriptionTextHeader.Text = "Description";
			this.uxDescriptionTextHeader.Width = 192;
			// 
			// uxDevicePortsBox
			// 
			this.uxDevicePortsBox.Controls.Add(this.uxPortMode);
			this.uxDevicePortsBox.Controls.Add(this.uxPortSetupStatus);
			this.uxDevicePortsBox.Location = new System.Drawing.Point(6, 132);
			this.uxDevicePortsBox.Name = "uxDevicePortsBox";
			this.uxDevicePortsBox.Size = new System.Drawing.Size(399, 86);
			this.uxDevicePortsBox.TabIndex = 4;
			this.uxDevicePortsBox.TabStop = false;
			this.uxDevicePortsBox.Text = "Device Ports";
			// 
			// uxPortMode
			// 
			this.uxPortMode.Location = new System.Drawing.Point(6, 29);
			this.uxPortMode.Name = "uxPortMode";
			this.uxPortMode.Size = new System.Drawing.Size(387, 13);
			this.uxPortMode.TabIndex = 4;
			this.uxPortMode.Text = "Port Mode";
			this.uxPortMode.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// uxPortSetupStatus
			// 
			this.uxPortSetupStatus.Location = new System.Drawing.Point(6, 58);
			this.uxPortSetupStatus.Name = "uxPortSetupStatus";
			this.uxPortSetupStatus.Size = new System.Drawing.Size(387, 13);
			this.uxPortSetupStatus.TabIndex = 3;
			this.uxPortSetupStatus.Text = "Port Setup Status";
			this.uxPortSetupStatus.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// uxRsdServerBox
			// 
			this.uxRsdServerBox.Controls.Add(this.uxStationIdStatus);
			this.uxRsdServerBox.Controls.Add(this.uxLoginButton);
			this.uxRsdServerBox.Controls.Add(this.uxUpdateStatus);
			this.uxRsdServerBox.Controls.Add(this.uxLoginStatus);
			this.uxRsdServerBox.Location = new System.Drawing.Point(6, 7);
			this.uxRsdServerBox.Name = "uxRsdServerBox";
			this.uxRsdServerBox.Size = new System.Drawing.Size(399, 119);
			this.uxRsdServerBox.TabIndex = 3;
			this.uxRsdServerBox.TabStop = false;
			this.uxRsdServerBox.Text = "RSD Server";
			// 
			// uxStationIdStatus
			// 
            this.uxStationIdStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.uxStationIdStatus.Location = new System.Drawing.Point(6, 98);
			this.uxStationIdStatus.Name = "uxStationIdStatus";
			this.uxStationIdStatus.Size = new System.Drawing.Size(387, 13);
			this.uxStationIdStatus.TabIndex = 3;
			this.uxStationIdStatus.Text = "Station ID: Unknown";
			this.uxStationIdStatus.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// uxLoginButton
			// 
			this.uxLoginButton.Location = new System.Drawing.Point(6, 24);
			this.uxLoginButton.Name = "uxLoginButton";
			this.uxLoginButton.Size = new System.Drawing.Size(61, 22);
			this.uxLoginButton.TabIndex = 0;
			this.uxLoginButton.Text = "Login";
			this.uxLoginButton.UseVisualStyleBackColor = true;
			this.uxLoginButton.Click += new System.EventHandler(this.uxLoginButton_Click);
			// 
			// uxUpdateStatus
			// 
            this.uxUpdateStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.uxUpdateStatus.Location = new System.Drawing.Point(6, 58);
            this.uxUpdateStatus.Name = "uxUpdateStatus";
			this.uxUpdateStatus.Size = new System.Drawing.Size(387, 33);
			this.uxUpdateStatus.TabIndex = 2;
			this.uxUpdateStatus.Text = "Update Status";
			this.uxUpdateStatus.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// uxLoginStatus
			// 
            this.uxLoginStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.uxLoginStatus.Location = new System.Drawing.Point(73, 29);
			this.uxLoginStatus.Name = "uxLoginStatus";
			this.uxLoginStatus.Size = new System.Drawing.Size(320, 13);
			this.uxLoginStatus.TabIndex = 1;
			this.uxLoginStatus.Text = "Login Status";
			this.uxLoginStatus.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// uxMultiUpResultsPage
			// 
			this.uxMultiUpResultsPage.Controls.Add(this.uxRefreshButton);
			this.uxMultiUpResultsPage.Controls.Add(this.uxFirmwareFileBrowseButton);
			this.uxMultiUpResultsPage.Controls.Add(this.uxFirmwareFileLabel);
			this.uxMultiUpResultsPage.Controls.Add(this.uxRecipeLabel);
			this.uxMultiUpResultsPage.Controls.Add(this.uxRecipeBox);
			this.uxMultiUpResultsPage.Controls.Add(this.uxModelLabel);
			this.uxMultiUpResultsPage.Controls.Add(this.uxModelBox);
			this.uxMultiUpResultsPage.Controls.Add(this.uxCarrierLabel);
			this.uxMultiUpResultsPage.Controls.Add(this.uxCarrierBox);
			this.uxMultiUpResultsPage.Controls.Add(this.uxProcessAllButton);
			this.uxMultiUpResultsPage.Controls.Add(this.uxDevicesReadyLabel);
			this.uxMultiUpResultsPage.Controls.Add(this.uxMultiUpResultsList);
			this.uxMultiUpResultsPage.Controls.Add(this.uxFirmwareFileBox);
            this.uxMultiUpResultsPage.Location = new System.Drawing.Point(4, 22);
			this.uxMultiUpResultsPage.Name = "uxMultiUpResultsPage";
			this.uxMultiUpResultsPage.Size = new System.Drawing.Size(869, 368);
			this.uxMultiUpResultsPage.TabIndex = 2;
			this.uxMultiUpResultsPage.Tag = "MultiUpResults";
			this.uxMultiUpResultsPage.Text = "Multi-Up Results";
			this.uxMultiUpResultsPage.UseVisualStyleBackColor = true;
			// 
			// uxRefreshButton
			// 
			this.uxRefreshButton.Location = new System.Drawing.Point(118, 27);
			this.uxRefreshButton.Name = "uxRefreshButton";
			this.uxRefreshButton.Size = new System.Drawing.Size(58, 24);
			this.uxRefreshButton.TabIndex = 13;
			this.uxRefreshButton.Text = "Refresh";
			this.uxRefreshButton.UseVisualStyleBackColor = true;
			this.uxRefreshButton.Click += new System.EventHandler(this.uxRefreshButton_Click);
			// 
			// uxFirmwareFileBrowseButton
			// 
			this.uxFirmwareFileBrowseButton.Location = new System.Drawing.Point(694, 29);
			this.uxFirmwareFileBrowseButton.Name = "uxFirmwareFileBrowseButton";
			this.uxFirmwareFileBrowseButton.Size = new System.Drawing.Size(51, 24);
			this.uxFirmwareFileBrowseButton.TabIndex = 12;
			this.uxFirmwareFileBrowseButton.Text = "Browse";
			this.uxFirmwareFileBrowseButton.UseVisualStyleBackColor = true;
			this.uxFirmwareFileBrowseButton.Click += new System.EventHandler(this.uxFirmwareFileBrowseButton_Click);
			// 
			// uxFirmwareFileLabel
			// 
            this.uxFirmwareFileLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.uxFirmwareFileLabel.Location = new System.Drawing.Point(753, 9);
			this.uxFirmwareFileLabel.Name = "uxFirmwareFileLabel";
			this.uxFirmwareFileLabel.Size = new System.Drawing.Size(108, 15);
			this.uxFirmwareFileLabel.TabIndex = 10;
			this.uxFirmwareFileLabel.Text = "Firmware File";
			this.uxFirmwareFileLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// uxRecipeLabel
			// 
			this.uxRecipeLabel.Location = new System.Drawing.Point(567, 9);
			this.uxRecipeLabel.Name = "uxRecipeLabel";
			this.uxRecipeLabel.Size = new System.Drawing.Size(119, 15);
			this.uxRecipeLabel.TabIndex = 8;
			this.uxRecipeLabel.Text = "Recipe";
			this.uxRecipeLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// uxRecipeBox
			// 
            this.uxRecipeBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxRecipeBox.FormattingEnabled = true;
			this.uxRecipeBox.Location = new System.Drawing.Point(567, 30);
			this.uxRecipeBox.Name = "uxRecipeBox";
			this.uxRecipeBox.Size = new System.Drawing.Size(119, 21);
			this.uxRecipeBox.TabIndex = 7;
			this.uxRecipeBox.SelectedIndexChanged += new System.EventHandler(this.uxRecipeBox_SelectedIndexChanged);
			// 
			// uxModelLabel
			// 
			this.uxModelLabel.Location = new System.Drawing.Point(396, 9);
			this.uxModelLabel.Name = "uxModelLabel";
			this.uxModelLabel.Size = new System.Drawing.Size(160, 15);
			this.uxModelLabel.TabIndex = 6;
			this.uxModelLabel.Text = "Model";
			this.uxModelLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// uxModelBox
			// 
            this.uxModelBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxModelBox.FormattingEnabled = true;
			this.uxModelBox.Location = new System.Drawing.Point(396, 30);
			this.uxModelBox.Name = "uxModelBox";
			this.uxModelBox.Size = new System.Drawing.Size(160, 21);
			this.uxModelBox.TabIndex = 5;
			this.uxModelBox.SelectedIndexChanged += new System.EventHandler(this.uxModelBox_SelectedIndexChanged);
			// 
			// uxCarrierLabel
			// 
			this.uxCarrierLabel.Location = new System.Drawing.Point(232, 9);
			this.uxCarrierLabel.Name = "uxCarrierLabel";
			this.uxCarrierLabel.Size = new System.Drawing.Size(145, 15);
			this.uxCarrierLabel.TabIndex = 4;
			this.uxCarrierLabel.Text = "Carrier";
			this.uxCarrierLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// uxCarrierBox
			// 
            this.uxCarrierBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxCarrierBox.FormattingEnabled = true;
			this.uxCarrierBox.Location = new System.Drawing.Point(235, 30);
			this.uxCarrierBox.Name = "uxCarrierBox";
			this.uxCarrierBox.Size = new System.Drawing.Size(142, 21);
			this.uxCarrierBox.TabIndex = 3;
			this.uxCarrierBox.SelectedIndexChanged += new System.EventHandler(this.uxCarrierBox_SelectedIndexChanged);
			// 
			// uxProcessAllButton
			// 
			this.uxProcessAllButton.Location = new System.Drawing.Point(3, 27);
			this.uxProcessAllButton.Name = "uxProcessAllButton";
			this.uxProcessAllButton.Size = new System.Drawing.Size(109, 24);
			this.uxProcessAllButton.TabIndex = 2;
			this.uxProcessAllButton.Text = "Process All";
			this.uxProcessAllButton.UseVisualStyleBackColor = true;
			this.uxProcessAllButton.Click += new System.EventHandler(this.uxProcessAllButton_Click);
			// 
			// uxDevicesReadyLabel
			// 
			this.uxDevicesReadyLabel.Location = new System.Drawing.Point(3, 9);
			this.uxDevicesReadyLabel.Name = "uxDevicesReadyLabel";
			this.uxDevicesReadyLabel.Size = new System.Drawing.Size(109, 15);
			this.uxDevicesReadyLabel.TabIndex = 1;
			this.uxDevicesReadyLabel.Text = "Devices Ready";
			this.uxDevicesReadyLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// uxMultiUpResultsList
			// 
            this.uxMultiUpResultsList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.uxMultiUpResultsList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.uxPortHeader,
            this.uxStepHeader,
            this.uxPercentageHeader,
            this.uxStateHeader,
            this.uxStatusHeader,
            this.uxResultHeader});
			this.uxMultiUpResultsList.Location = new System.Drawing.Point(3, 67);
			this.uxMultiUpResultsList.Name = "uxMultiUpResultsList";
			this.uxMultiUpResultsList.Size = new System.Drawing.Size(863, 298);
			this.uxMultiUpResultsList.TabIndex = 0;
			this.uxMultiUpResultsList.UseCompatibleStateImageBehavior = false;
            this.uxMultiUpResultsList.View = System.Windows.Forms.View.Details;
			// 
			// uxPortHeader
			// 
			this.uxPortHeader.Text = "Port";
			this.uxPortHeader.Width = 32;
			// 
			// uxStepHeader
			// 
			this.uxStepHeader.Text = "Step";
			this.uxStepHeader.Width = 47;
			// 
			// uxPercentageHeader
			// 
			this.uxPercentageHeader.Text = "%";
			this.uxPercentageHeader.Width = 36;
			// 
			// uxStateHeader
			// 
			this.uxStateHeader.Text = "State";
			this.uxStateHeader.Width = 127;
			// 
			// uxStatusHeader
			// 
			this.uxStatusHeader.Text = "Status";
			this.uxStatusHeader.Width = 476;
			// 
			// uxResultHeader
			// 
			this.uxResultHeader.Text = "Result";
			// 
			// uxFirmwareFileBox
			// 
            this.uxFirmwareFileBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.uxFirmwareFileBox.Location = new System.Drawing.Point(753, 31);
			this.uxFirmwareFileBox.Name = "uxFirmwareFileBox";
			this.uxFirmwareFileBox.Size = new System.Drawing.Size(108, 20);
			this.uxFirmwareFileBox.TabIndex = 11;
			this.uxFirmwareFileBox.TextChanged += new EventHandler(this.uxFirmwareFileBox_TextChanged);
			// 
			// uxCitAnalyzer
			// 
			this.uxCitAnalyzer.Controls.Add(this.uxRecipeTypeLabel);
			this.uxCitAnalyzer.Controls.Add(this.uxRecipeTypeBox);
			this.uxCitAnalyzer.Controls.Add(this.uxComplaintTypesLabel);
			this.uxCitAnalyzer.Controls.Add(this.uxComplaintTypesBox);
			this.uxCitAnalyzer.Controls.Add(this.uxToggleButton);
			this.uxCitAnalyzer.Controls.Add(this.uxLoadRecipeButton);
			this.uxCitAnalyzer.Controls.Add(this.uxDeveloperNoteLabel);
			this.uxCitAnalyzer.Controls.Add(this.uxAnalyzerList);
			this.uxCitAnalyzer.Location = new System.Drawing.Point(4, 22);
			this.uxCitAnalyzer.Name = "uxCitAnalyzer";
			this.uxCitAnalyzer.Padding = new System.Windows.Forms.Padding(3);
			this.uxCitAnalyzer.Size = new System.Drawing.Size(869, 368);
            this.uxCitAnalyzer.TabIndex = 5;
			this.uxCitAnalyzer.Tag = "CitAnalyzer";
			this.uxCitAnalyzer.Text = "CIT Analyzer";
			this.uxCitAnalyzer.UseVisualStyleBackColor = true;
			// 
			// uxRecipeTypeLabel
			// 
			this.uxRecipeTypeLabel.Location = new System.Drawing.Point(105, 10);
			this.uxRecipeTypeLabel.Name = "uxRecipeTypeLabel";
			this.uxRecipeTypeLabel.Size = new System.Drawing.Size(119, 15);
			this.uxRecipeTypeLabel.TabIndex = 18;
			this.uxRecipeTypeLabel.Text = "Recipe Type";
			this.uxRecipeTypeLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// uxRecipeTypeBox
			// 
            this.uxRecipeTypeBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxRecipeTypeBox.FormattingEnabled = true;
			this.uxRecipeTypeBox.Location = new System.Drawing.Point(105, 31);
			this.uxRecipeTypeBox.Name = "uxRecipeTypeBox";
			this.uxRecipeTypeBox.Size = new System.Drawing.Size(119, 21);
			this.uxRecipeTypeBox.TabIndex = 17;
			this.uxRecipeTypeBox.SelectedIndexChanged += new EventHandler(this.uxRecipeTypeBox_SelectedIndexChanged);
			// 
			// uxComplaintTypesLabel
			// 
			this.uxComplaintTypesLabel.Location = new System.Drawing.Point(583, 10);
			this.uxComplaintTypesLabel.Name = "uxComplaintTypesLabel";
			this.uxComplaintTypesLabel.Size = new System.Drawing.Size(172, 15);
			this.uxComplaintTypesLabel.TabIndex = 16;
			this.uxComplaintTypesLabel.Text = "Complaint Types";
			this.uxComplaintTypesLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// uxComplaintTypesBox
			// 
            this.uxComplaintTypesBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxComplaintTypesBox.FormattingEnabled = true;
			this.uxComplaintTypesBox.Location = new System.Drawing.Point(651, 30);
			this.uxComplaintTypesBox.Name = "uxComplaintTypesBox";
			this.uxComplaintTypesBox.Size = new System.Drawing.Size(104, 21);
			this.uxComplaintTypesBox.TabIndex = 15;
			// 
			// uxToggleButton
			// 
			this.uxToggleButton.Location = new System.Drawing.Point(583, 28);
			this.uxToggleButton.Name = "uxToggleButton";
			this.uxToggleButton.Size = new System.Drawing.Size(62, 24);
			this.uxToggleButton.TabIndex = 14;
			this.uxToggleButton.Text = "Toggle";
			this.uxToggleButton.UseVisualStyleBackColor = true;
			this.uxToggleButton.Click += new System.EventHandler(this.uxToggleButton_Click);
			// 
			// uxLoadRecipeButton
			// 
			this.uxLoadRecipeButton.Location = new System.Drawing.Point(6, 28);
			this.uxLoadRecipeButton.Name = "uxLoadRecipeButton";
			this.uxLoadRecipeButton.Size = new System.Drawing.Size(84, 24);
			this.uxLoadRecipeButton.TabIndex = 13;
			this.uxLoadRecipeButton.Text = "Load Recipe";
			this.uxLoadRecipeButton.UseVisualStyleBackColor = true;
			this.uxLoadRecipeButton.Click += new System.EventHandler(this.uxLoadRecipeButton_Click);
			// 
			// uxDeveloperNoteLabel
			// 
			this.uxDeveloperNoteLabel.Location = new System.Drawing.Point(230, 3);
			this.uxDeveloperNoteLabel.Name = "uxDeveloperNoteLabel";
			this.uxDeveloperNoteLabel.Size = new System.Drawing.Size(322, 44);
			this.uxDeveloperNoteLabel.TabIndex = 12;
			this.uxDeveloperNoteLabel.Text = "Note: Carrier and Model boxes will be copied here from Multi-Up Results";
			this.uxDeveloperNoteLabel.Visible = false;
			// 
			// uxAnalyzerList
			// 
            this.uxAnalyzerList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.uxAnalyzerList.CheckBoxes = true;
			this.uxAnalyzerList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.uxStepAnalyzerHeader,
            this.uxUpHeader,
            this.uxDownHeader,
            this.uxTestHeader,
            this.uxDescriptionHeader,
            this.uxTypesHeader});
			this.uxAnalyzerList.FullRowSelect = true;
			this.uxAnalyzerList.Location = new System.Drawing.Point(3, 67);
			this.uxAnalyzerList.Name = "uxAnalyzerList";
			this.uxAnalyzerList.Size = new System.Drawing.Size(863, 298);
			this.uxAnalyzerList.TabIndex = 11;
			this.uxAnalyzerList.UseCompatibleStateImageBehavior = false;
            this.uxAnalyzerList.View = System.Windows.Forms.View.Details;
			this.uxAnalyzerList.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.uxAnalyzerList_ItemChecked);
			this.uxAnalyzerList.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.uxAnalyzerList_KeyPress);
			this.uxAnalyzerList.Click += new System.EventHandler(this.uxAnalyzerList_Click);
			// 
			// uxStepAnalyzerHeader
			// 
			this.uxStepAnalyzerHeader.Text = "Step";
			this.uxStepAnalyzerHeader.Width = 37;
            // 
			// uxUpHeader
			// 
            this.uxUpHeader.Text = "";
			this.uxUpHeader.Width = 19;
            // 
			// uxDownHeader
			// 
            this.uxDownHeader.Text = "";
			this.uxDownHeader.Width = 23;
            // 
			// uxTestHeader
			// 
			this.uxTestHeader.Text = "Test";
			this.uxTestHeader.Width = 210;
			// 
			// uxDescriptionHeader
			// 
			this.uxDescriptionHeader.Text = "Description";
			this.uxDescriptionHeader.Width = 217;
			// 
			// uxTypesHeader
			// 
			this.uxTypesHeader.Text = "Types";
			this.uxTypesHeader.Width = 265;
            // 
			// uxValidationOptionsPage
			// 
			this.uxValidationOptionsPage.Controls.Add(this.uxMemorySizeBox);
			this.uxValidationOptionsPage.Controls.Add(this.uxMemorySizeLabel);
			this.uxValidationOptionsPage.Location = new System.Drawing.Point(4, 22);
			this.uxValidationOptionsPage.Name = "uxValidationOptionsPage";
			this.uxValidationOptionsPage.Size = new System.Drawing.Size(869, 368);
            this.uxValidationOptionsPage.TabIndex = 6;
			this.uxValidationOptionsPage.Tag = "Validation";
			this.uxValidationOptionsPage.Text = "Validation Options";
			this.uxValidationOptionsPage.UseVisualStyleBackColor = true;
			// 
			// uxMemorySizeBox
			// 
            this.uxMemorySizeBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxMemorySizeBox.FormattingEnabled = true;
			this.uxMemorySizeBox.Location = new System.Drawing.Point(89, 18);
			this.uxMemorySizeBox.Name = "uxMemorySizeBox";
			this.uxMemorySizeBox.Size = new System.Drawing.Size(61, 21);
			this.uxMemorySizeBox.TabIndex = 1;
			this.uxMemorySizeBox.SelectedIndexChanged += new EventHandler(this.uxMemorySizeBox_SelectedIndexChanged);
			// 
			// uxMemorySizeLabel
			// 
			this.uxMemorySizeLabel.AutoSize = true;
			this.uxMemorySizeLabel.Location = new System.Drawing.Point(13, 21);
			this.uxMemorySizeLabel.Name = "uxMemorySizeLabel";
			this.uxMemorySizeLabel.Size = new System.Drawing.Size(70, 13);
			this.uxMemorySizeLabel.TabIndex = 0;
			this.uxMemorySizeLabel.Text = "Memory Size:";
			// 
			// uxDeviceResultsPage
			// 
			this.uxDeviceResultsPage.Controls.Add(this.uxDeviceResultsPanel);
			this.uxDeviceResultsPage.Location = new System.Drawing.Point(4, 22);
			this.uxDeviceResultsPage.Name = "uxDeviceResultsPage";
			this.uxDeviceResultsPage.Size = new System.Drawing.Size(869, 368);
            this.uxDeviceResultsPage.TabIndex = 3;
			this.uxDeviceResultsPage.Tag = "DeviceResults";
			this.uxDeviceResultsPage.Text = "Device Results";
			this.uxDeviceResultsPage.UseVisualStyleBackColor = true;
			// 
			// uxDeviceResultsPanel
			// 
            this.uxDeviceResultsPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.uxDeviceResultsPanel.Controls.Add(this.uxErrorDescriptionLabel);
			this.uxDeviceResultsPanel.Controls.Add(this.uxLegalNoticeLabel);
			this.uxDeviceResultsPanel.Controls.Add(this.uxDeviceDataList);
			this.uxDeviceResultsPanel.Controls.Add(this.uxLargeDeviceImage);
			this.uxDeviceResultsPanel.Controls.Add(this.uxDeviceResultsList);
			this.uxDeviceResultsPanel.Location = new System.Drawing.Point(3, 3);
			this.uxDeviceResultsPanel.Name = "uxDeviceResultsPanel";
			this.uxDeviceResultsPanel.Size = new System.Drawing.Size(865, 348);
			this.uxDeviceResultsPanel.TabIndex = 0;
			// 
			// uxErrorDescriptionLabel
			// 
            this.uxErrorDescriptionLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.uxErrorDescriptionLabel.Location = new System.Drawing.Point(3, 306);
			this.uxErrorDescriptionLabel.Name = "uxErrorDescriptionLabel";
			this.uxErrorDescriptionLabel.Size = new System.Drawing.Size(389, 37);
			this.uxErrorDescriptionLabel.TabIndex = 6;
			this.uxErrorDescriptionLabel.Text = "Error Description";
			// 
			// uxLegalNoticeLabel
			// 
            this.uxLegalNoticeLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.uxLegalNoticeLabel.AutoSize = true;
			this.uxLegalNoticeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.uxLegalNoticeLabel.Location = new System.Drawing.Point(408, 315);
			this.uxLegalNoticeLabel.Name = "uxLegalNoticeLabel";
			this.uxLegalNoticeLabel.Size = new System.Drawing.Size(361, 13);
			this.uxLegalNoticeLabel.TabIndex = 5;
			this.uxLegalNoticeLabel.Text = "Licensee will comply with federal, state and local requirements";
			// 
			// uxDeviceDataList
			// 
            this.uxDeviceDataList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.uxDeviceDataList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.uxDataNameHeader,
            this.uxDataValueHeader});
			this.uxDeviceDataList.Location = new System.Drawing.Point(411, 3);
			this.uxDeviceDataList.Name = "uxDeviceDataList";
			this.uxDeviceDataList.Size = new System.Drawing.Size(307, 297);
			this.uxDeviceDataList.TabIndex = 4;
			this.uxDeviceDataList.UseCompatibleStateImageBehavior = false;
            this.uxDeviceDataList.View = System.Windows.Forms.View.Details;
			this.uxDeviceDataList.KeyDown += new System.Windows.Forms.KeyEventHandler(this.uxDeviceDataList_KeyDown);
			// 
			// uxDataNameHeader
			// 
			this.uxDataNameHeader.Text = "Name";
			this.uxDataNameHeader.Width = 68;
			// 
			// uxDataValueHeader
			// 
			this.uxDataValueHeader.Text = "Data";
			this.uxDataValueHeader.Width = 235;
			// 
			// uxLargeDeviceImage
			// 
            this.uxLargeDeviceImage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.uxLargeDeviceImage.Location = new System.Drawing.Point(738, 30);
			this.uxLargeDeviceImage.Name = "uxLargeDeviceImage";
			this.uxLargeDeviceImage.Size = new System.Drawing.Size(120, 240);
			this.uxLargeDeviceImage.TabIndex = 3;
			this.uxLargeDeviceImage.TabStop = false;
			// 
			// uxDeviceResultsList
			// 
            this.uxDeviceResultsList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right))); 
            this.uxDeviceResultsList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.uxNumberHeader,
            this.uxStepNameHeader,
            this.uxStepResultHeader, this.uxStepLowLimit, this.uxStepHighLimit});
			this.uxDeviceResultsList.Location = new System.Drawing.Point(3, 3);
			this.uxDeviceResultsList.Name = "uxDeviceResultsList";
			this.uxDeviceResultsList.Size = new System.Drawing.Size(391, 297);
			this.uxDeviceResultsList.TabIndex = 2;
			this.uxDeviceResultsList.UseCompatibleStateImageBehavior = false;
            this.uxDeviceResultsList.View = System.Windows.Forms.View.Details;
			// 
			// uxNumberHeader
			// 
			this.uxNumberHeader.Text = "#";
			this.uxNumberHeader.Width = 31;
			// 
			// uxStepNameHeader
			// 
			this.uxStepNameHeader.Text = "Step";
			this.uxStepNameHeader.Width = 147;
			// 
			// uxStepResultHeader
			// 
			this.uxStepResultHeader.Text = "Result";
			this.uxStepResultHeader.Width = 62;
			// 
			// uxCitTestPage
			// 
			this.uxCitTestPage.Controls.Add(this.uxInstructionIconBox);
			this.uxCitTestPage.Controls.Add(this.uxInsturctionsLabel);
			this.uxCitTestPage.Controls.Add(this.uxVisualInstructionBox);
			this.uxCitTestPage.Controls.Add(this.uxQuitButton);
			this.uxCitTestPage.Controls.Add(this.uxFailButton);
			this.uxCitTestPage.Controls.Add(this.uxPassButton);
			this.uxCitTestPage.Controls.Add(this.listView1);
			this.uxCitTestPage.Controls.Add(this.listView2);
			this.uxCitTestPage.Location = new System.Drawing.Point(4, 22);
			this.uxCitTestPage.Name = "uxCitTestPage";
			this.uxCitTestPage.Size = new System.Drawing.Size(869, 368);
            this.uxCitTestPage.TabIndex = 4;
			this.uxCitTestPage.Tag = "CitTesting";
			this.uxCitTestPage.Text = "CIT Testing";
			this.uxCitTestPage.UseVisualStyleBackColor = true;
			// 
			// uxInstructionIconBox
			// 
			this.uxInstructionIconBox.Location = new System.Drawing.Point(400, 3);
			this.uxInstructionIconBox.Name = "uxInstructionIconBox";
			this.uxInstructionIconBox.Size = new System.Drawing.Size(64, 64);
			this.uxInstructionIconBox.TabIndex = 12;
			this.uxInstructionIconBox.TabStop = false;
			// 
			// uxInsturctionsLabel
			// 
            this.uxInsturctionsLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.uxInsturctionsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 5.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.uxInsturctionsLabel.Location = new System.Drawing.Point(470, 0);
			this.uxInsturctionsLabel.Name = "uxInsturctionsLabel";
			this.uxInsturctionsLabel.Size = new System.Drawing.Size(396, 67);
			this.uxInsturctionsLabel.TabIndex = 11;
			this.uxInsturctionsLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// uxVisualInstructionBox
			// 
            this.uxVisualInstructionBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.uxVisualInstructionBox.Location = new System.Drawing.Point(400, 73);
			this.uxVisualInstructionBox.Name = "uxVisualInstructionBox";
			this.uxVisualInstructionBox.Size = new System.Drawing.Size(466, 234);
			this.uxVisualInstructionBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.uxVisualInstructionBox.TabIndex = 10;
			this.uxVisualInstructionBox.TabStop = false;
			// 
			// uxQuitButton
			// 
            this.uxQuitButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.uxQuitButton.Location = new System.Drawing.Point(765, 321);
			this.uxQuitButton.Name = "uxQuitButton";
			this.uxQuitButton.Size = new System.Drawing.Size(96, 32);
			this.uxQuitButton.TabIndex = 9;
			this.uxQuitButton.Text = "Quit";
			this.uxQuitButton.UseVisualStyleBackColor = true;
			// 
			// uxFailButton
			// 
            this.uxFailButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.uxFailButton.BackColor = System.Drawing.Color.Red;
			this.uxFailButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.uxFailButton.Location = new System.Drawing.Point(566, 313);
			this.uxFailButton.Name = "uxFailButton";
			this.uxFailButton.Size = new System.Drawing.Size(145, 47);
			this.uxFailButton.TabIndex = 8;
			this.uxFailButton.Text = "FAIL";
			this.uxFailButton.UseVisualStyleBackColor = false;
			// 
			// uxPassButton
			// 
            this.uxPassButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.uxPassButton.BackColor = System.Drawing.Color.LightGreen;
			this.uxPassButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.uxPassButton.Location = new System.Drawing.Point(400, 313);
			this.uxPassButton.Name = "uxPassButton";
			this.uxPassButton.Size = new System.Drawing.Size(145, 47);
			this.uxPassButton.TabIndex = 7;
			this.uxPassButton.Text = "PASS";
			this.uxPassButton.UseVisualStyleBackColor = false;
			// 
			// listView1
			// 
            this.listView1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
			this.listView1.Location = new System.Drawing.Point(3, 215);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(391, 150);
			this.listView1.TabIndex = 6;
			this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Name";
			this.columnHeader1.Width = 68;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Data";
			this.columnHeader2.Width = 317;
			// 
			// listView2
			// 
            this.listView2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)); 
            this.listView2.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader3,
            this.columnHeader4,
            this.columnHeader5});
			this.listView2.Location = new System.Drawing.Point(3, 0);
			this.listView2.Name = "listView2";
			this.listView2.Size = new System.Drawing.Size(391, 209);
			this.listView2.TabIndex = 5;
			this.listView2.UseCompatibleStateImageBehavior = false;
            this.listView2.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "#";
			this.columnHeader3.Width = 31;
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "Step";
			this.columnHeader4.Width = 256;
			// 
			// columnHeader5
			// 
			this.columnHeader5.Text = "Result";
			this.columnHeader5.Width = 62;
			//
			// uxStepLowLimit
			//
			this.uxStepLowLimit.Text = "Low Limit";
			//
			// uxStepHighLimit
			//
			this.uxStepHighLimit.Text = "High Limit";
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1016, 573);
			this.Controls.Add(this.uxTabPages);
			this.Controls.Add(this.uxDevicesPanel);
			this.Controls.Add(this.uxStatusBar);
			this.Controls.Add(this.uxUseCasesPanel);
			this.Controls.Add(this.uxMenuBar);
			this.MainMenuStrip = this.uxMenuBar;
			this.Name = "MainForm";
			this.Text = "BelreLio";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
			this.uxUseCasesPanel.ResumeLayout(false);
			this.uxUseCasePanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.uxUseCaseImage)).EndInit();
			this.uxMenuBar.ResumeLayout(false);
			this.uxMenuBar.PerformLayout();
			this.uxDevicesPanel.ResumeLayout(false);
			this.uxDevicePanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.uxDeviceImage)).EndInit();
			this.uxTabPages.ResumeLayout(false);
			this.uxDebugPage.ResumeLayout(false);
			this.uxSetupPage.ResumeLayout(false);
			this.uxDashboardGroup.ResumeLayout(false);
			this.uxDashboardGroup.PerformLayout();
			this.uxDevicePortsBox.ResumeLayout(false);
			this.uxRsdServerBox.ResumeLayout(false);
			this.uxMultiUpResultsPage.ResumeLayout(false);
			this.uxMultiUpResultsPage.PerformLayout();
			this.uxCitAnalyzer.ResumeLayout(false);
			this.uxValidationOptionsPage.ResumeLayout(false);
			this.uxValidationOptionsPage.PerformLayout();
			this.uxDeviceResultsPage.ResumeLayout(false);
			this.uxDeviceResultsPanel.ResumeLayout(false);
			this.uxDeviceResultsPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.uxLargeDeviceImage)).EndInit();
			this.uxCitTestPage.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.uxInstructionIconBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.uxVisualInstructionBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
