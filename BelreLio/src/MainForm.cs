/*
 * Builds the main window of a multi-port device station. The constructor logs the environment,
 * loads settings and picks the server mode. It then settles the color for each use case and
 * records which tab pages each use case shows. It lifts the designer's tab pages out of the tab
 * control so they can be looked up by page type. Next it builds the device panels and result
 * panels for PortCount ports and opens the options form when setup is incomplete. Finally it
 * starts three Windows Forms timers, whose Tick handlers run on the UI thread, and shows the login
 * dialog only when setup and ports were already in place.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZendaZa;
using System.Net.Sockets;
using Moto;
using Graphics = Moto.Graphics;

namespace BelreLio
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Number of device ports; the constructor passes it to both LoadDevicePanels and
        /// LoadDeviceResultsPanels.
        /// </summary>
        public const int PortCount = 8;
        /// <summary>
        /// Log tag, computed on each read from the runtime type's full name, so a derived form
        /// would log under its own type name.
        /// </summary>
        private string TAG { get { return GetType().FullName; } }

        private IDeviceManager deviceManager;
        private RecipeManager recipeManager;
        private UseCase currentUseCase = UseCase.Setup;
        /// <summary>
        /// Starts at -1, a value that no non-negative port number can equal.
        /// </summary>
        private int selectedDevicePort = -1;
        /// <summary>
        /// Both colors are set once in the constructor. Color is a struct, so later changes to the
        /// form's BackColor do not update them.
        /// </summary>
        private Color backColor { get; set; }
        private Color selectedColor { get; set; }
        /// <summary>
        /// The three timers are created and started near the end of the constructor, each with its
        /// own interval.
        /// </summary>
        private Timer deviceCheck;
        private Timer loginCheck;
        private Timer healthCheck;

        /// <summary>
        /// Lists of ProcessUpdate entries grouped under each StatusType key, sorted by that key.
        /// </summary>
        private SortedList<StatusType, List<ProcessUpdate>> registeredUpdates = new SortedList<StatusType, List<ProcessUpdate>>();
        private SortedList<UseCase, Panel> useCasePanels = new SortedList<UseCase, Panel>();
        /// <summary>
        /// Filled by SetDefaultColors and then adjusted in the constructor so that Setup alone
        /// holds the color in effect at startup.
        /// </summary>
        private SortedList<UseCase, MotoColor> useCaseColors = new SortedList<UseCase, MotoColor>();
        private SortedList<int, Panel> devicePanels = new SortedList<int, Panel>();
        private SortedList<int, Panel> deviceResultsPanels = new SortedList<int, Panel>();
        private SortedList<int, bool> devicesConnected = new SortedList<int, bool>();
        private SortedList<int, bool> devicesTroubleshooted = new SortedList<int, bool>();
        private SortedList<int, StepResult> deviceResults = new SortedList<int, StepResult>();
        /// <summary>
        /// Filled from the designer's tab pages before they are cleared from the tab control, so
        /// each page can still be found by its PageType afterwards.
        /// </summary>
        private SortedList<PageType, TabPage> tabPages = new SortedList<PageType, TabPage>();
        /// <summary>
        /// The PageType tabs each use case shows; it is filled once in the constructor.
        /// </summary>
        private SortedList<UseCase, List<PageType>> useCasePages = new SortedList<UseCase, List<PageType>>();
        private List<UseCase> allowedUseCases = new List<UseCase>();
        private int maxAutoPorts = 2;
        private List<UseCase> offlineUseCases = new List<UseCase>();
        private LoginManager loginManager;
        private bool finishedSetup = false;
        private bool ignoreDevices = false;

        private IContainer components;
        private Button uxTestRsdButton;
        private Panel uxUseCasesPanel;
        private Panel uxUseCasePanel;
        private PictureBox uxUseCaseImage;
        private Label uxUseCaseLabel;
        private MenuStrip uxMenuBar;
        private StatusStrip uxStatusBar;
        private Panel uxDevicesPanel;
        private TabControl uxTabPages;
        private TabPage uxDebugPage;
        private TabPage uxSetupPage;
        private ToolStripMenuItem uxFileMenu;
        private ToolStripMenuItem uxExitMenu;
        private TabPage uxMultiUpResultsPage;
        private TabPage uxDeviceResultsPage;
        private Panel uxDevicePanel;
        private PictureBox uxDeviceImage;
        private Button uxDeviceProcessButton;
        private Label uxDeviceSerialNumberLabel;
        private Label uxDevicePortLabel;
        private Label uxDeviceStatusLabel;
        private Label uxDeviceModelNameLabel;
        private Label uxDeviceStateLabel;
        private Button uxLoginButton;
        private Label uxLoginStatus;
        private Label uxUpdateStatus;
        private Button uxTestWebButton;
        private Button uxTestCitButton;
        private ListView uxMultiUpResultsList;
        private ColumnHeader uxPortHeader;
        private ColumnHeader uxStepHeader;
        private ColumnHeader uxStateHeader;
        private ColumnHeader uxStatusHeader;
        private ColumnHeader uxResultHeader;
        private Panel uxDeviceResultsPanel;
        private PictureBox uxLargeDeviceImage;
        private ListView uxDeviceResultsList;
        private ColumnHeader uxNumberHeader;
        private ColumnHeader uxStepNameHeader;
        private ColumnHeader uxStepResultHeader;
        private ListView uxDeviceDataList;
        private ColumnHeader uxDataNameHeader;
        private ColumnHeader uxDataValueHeader;
        private Button uxProcessAllButton;
        private Label uxDevicesReadyLabel;
        private Label uxCarrierLabel;
        private ComboBox uxCarrierBox;
        private Label uxModelLabel;
        private ComboBox uxModelBox;
        private GroupBox uxRsdServerBox;
        private GroupBox uxDevicePortsBox;
        private Label uxPortSetupStatus;
        private Label uxPortMode;
        private Button uxTestUtilsButton;
        private ToolStripMenuItem uxOptionsMenu;
        private ToolStripMenuItem uxErrorReportMenu;
        private Button uxFakeDeviceButton;
        private ColumnHeader uxPercentageHeader;
        private TabPage uxCitTestPage;
        private ListView listView1;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ListView listView2;
        private ColumnHeader columnHeader3;
        private ColumnHeader columnHeader4;
        private ColumnHeader columnHeader5;
        private Label uxInsturctionsLabel;
        private PictureBox uxVisualInstructionBox;
        private Button uxQuitButton;
        private Button uxFailButton;
        private Button uxPassButton;
        private PictureBox uxInstructionIconBox;
        private Button uxMemoryLogButton;
        private Button uxTestBelreLioButton;
        private Button uxDebugLogViewerButton;
        private Button uxTestDeviceButton;
        private Label uxRecipeLabel;
        private ComboBox uxRecipeBox;
        private Label uxFirmwareFileLabel;
        private TextBox uxFirmwareFileBox;
        private Button uxFirmwareFileBrowseButton;
        private Label uxDescriptionLabel;
        private TabPage uxCitAnalyzer;
        private ListView uxAnalyzerList;
        private ColumnHeader uxStepAnalyzerHeader;
        private ColumnHeader uxTestHeader;
        private ColumnHeader uxDescriptionHeader;
        private Label uxDeveloperNoteLabel;
        private Button uxLoadRecipeButton;
        private ColumnHeader uxTypesHeader;
        private Button uxToggleButton;
        private Label uxComplaintTypesLabel;
        private ComboBox uxComplaintTypesBox;
        private ColumnHeader uxUpHeader;
        private ColumnHeader uxDownHeader;
        private GroupBox uxDashboardGroup;
        private ListView uxDashboardList;
        private ColumnHeader uxCategoryHeader;
        private ColumnHeader uxLevelHeader;
        private ColumnHeader uxTimeHeader;
        private ColumnHeader uxStatusCodeHeader;
        private ColumnHeader uxDescriptionTextHeader;
        private Button uxRefreshButton;
        private LinkLabel uxProblemLink;
        private LinkLabel uxSupportLink;
        private Label uxStationIdStatus;
        private Button uxTestEquipmentButton;
        private TabPage uxValidationOptionsPage;
        private ComboBox uxMemorySizeBox;
        private Label uxMemorySizeLabel;
        private Label uxLegalNoticeLabel;
        private Label uxRecipeTypeLabel;
        private ComboBox uxRecipeTypeBox;
        private ToolStripMenuItem uxPrintMenu;
        private Label uxErrorDescriptionLabel;
        private ColumnHeader uxStepLowLimit;
        private ColumnHeader uxStepHighLimit;

        public MainForm()
        {
            // Must run first, because every ux control used below is created here.
            InitializeComponent();
            Icon = Graphics.MotoIcon;
            string version = App.Version;
            Log.Info(TAG, "Initializing " + App.Name + " " + version);
            Log.Info(TAG, "OS Version " + Environment.OSVersion.Version.Major.ToString());
            // Pointer size in bytes times 8, so 4 bytes logs "32-Bit" and 8 bytes logs "64-Bit".
            Log.Info(TAG, (IntPtr.Size * 8).ToString() + "-Bit");
            Log.Info(TAG, "Current Culture " + System.Threading.Thread.CurrentThread.CurrentCulture.Name);

            // Runs before translation and the server-type lookup below, and runs again after the
            // options form when setup is incomplete.
            LoadSettings();

            Locale.XlateUx(this);
            // The title is set after translation, so it shows the application name and version as
            // given here.
            Graphics.TextInvoke(this, string.Format("{0} {1}", App.Name, version));

            // Falls back to "Production" when no value is cached. Enum.Parse here is
            // case-sensitive and throws ArgumentException if the cached string names no
            // RsdServerType member.
            string serverType = AppOptions.Cache.Read<string>("RSDServerType", "Production");
            Rsd.ServerType = (RsdServerType)Enum.Parse(typeof(RsdServerType), serverType);
            // The Contains check keeps the suffix from being added a second time when the title
            // already carries it.
            if(Rsd.ServerType == RsdServerType.Trg && !this.Text.Contains("TRG SERVER"))
            {
                Graphics.TextInvoke(this, this.Text + " - TRG SERVER MODE");
            }

            // Captured before SetDefaultColors runs, so the comparison below uses the color that
            // was in effect on entry.
            MotoColor defaultColor = Graphics.MotoColor;
            SetDefaultColors();
            // If Setup was not given the entry color, the colors are swapped: every use case
            // holding the entry color takes Setup's color, and Setup takes the entry color. For
            // example, with Blue on entry, Setup Red and SWDL Blue, the result is SWDL Red and
            // Setup Blue. The indexer throws KeyNotFoundException if SetDefaultColors added no
            // Setup entry.
            if (useCaseColors[UseCase.Setup] != defaultColor)
            {
                MotoColor colorToChange = useCaseColors[UseCase.Setup];
                // Matches are gathered first and changed in a second loop, because setting a
                // SortedList value while enumerating its Keys invalidates the enumerator.
                List<UseCase> sameColorCases = new List<UseCase>();
                foreach (UseCase useCase in useCaseColors.Keys)
                {
                    if (useCaseColors[useCase] == defaultColor)
                    {
                        sameColorCases.Add(useCase);
                    }
                }
                foreach (UseCase useCase in sameColorCases)
                {
                    useCaseColors[useCase] = colorToChange;
                }
                // After this, Setup is the only use case holding the entry color, since every
                // other holder was moved to Setup's old color.
                useCaseColors[UseCase.Setup] = defaultColor;
            }
            // On both paths Setup's entry now equals the entry color, so the form starts in it.
            // The icon is read again after this change.
            Graphics.MotoColor = useCaseColors[UseCase.Setup];
            Icon = Graphics.MotoIcon;

            // Setup alone shows the Setup page, and every other entry includes DeviceResults.
            // CALCHECK and SDSWDLAU add CitAnalyzer, and ORQA_CALIBRATION adds Validation.
            // SortedList.Add throws on a repeated use case, so each use case may appear only once
            // here.
            useCasePages.Add(UseCase.Setup, new List<PageType>(new PageType[] { PageType.Setup }));
            useCasePages.Add(UseCase.SWDL, new List<PageType>(new PageType[] { PageType.MultiUpResults, PageType.DeviceResults }));
            useCasePages.Add(UseCase.AU, new List<PageType>(new PageType[] { PageType.MultiUpResults, PageType.DeviceResults}));
            useCasePages.Add(UseCase.REWORK, new List<PageType>(new PageType[] { PageType.MultiUpResults, PageType.DeviceResults}));
            useCasePages.Add(UseCase.EXTERNAL_CAL, new List<PageType>(new PageType[] { PageType.MultiUpResults, PageType.DeviceResults }));
            useCasePages.Add(UseCase.INTERNAL_CAL, new List<PageType>(new PageType[] { PageType.MultiUpResults, PageType.DeviceResults }));
            useCasePages.Add(UseCase.QTMR_RF_CALIBRATION, new List<PageType>(new PageType[] { PageType.DeviceResults }));
            useCasePages.Add(UseCase.SWDLCAT, new List<PageType>(new PageType[] { PageType.MultiUpResults, PageType.DeviceResults }));
            useCasePages.Add(UseCase.CALCHECK, new List<PageType>(new PageType[] { PageType.CitAnalyzer, PageType.DeviceResults }));
            useCasePages.Add(UseCase.BATTTEST, new List<PageType>(new PageType[] { PageType.MultiUpResults, PageType.DeviceResults }));
            useCasePages.Add(UseCase.OSCILLATORTEST, new List<PageType>(new PageType[] { PageType.DeviceResults }));
            useCasePages.Add(UseCase.ANT_RET_TUNE, new List<PageType>(new PageType[] { PageType.DeviceResults }));
            useCasePages.Add(UseCase.PRECERT, new List<PageType>(new PageType[] { PageType.DeviceResults }));
            useCasePages.Add(UseCase.CAT, new List<PageType>(new PageType[] { PageType.MultiUpResults, PageType.DeviceResults }));
            useCasePages.Add(UseCase.AUDIOTEST, new List<PageType>(new PageType[] { PageType.MultiUpResults, PageType.DeviceResults }));
            useCasePages.Add(UseCase.AUDIO_TRIM_T, new List<PageType>(new PageType[] { PageType.MultiUpResults, PageType.DeviceResults }));
            useCasePages.Add(UseCase.CATAUDIO, new List<PageType>(new PageType[] { PageType.MultiUpResults, PageType.DeviceResults }));
            useCasePages.Add(UseCase.CATAU, new List<PageType>(new PageType[] { PageType.MultiUpResults, PageType.DeviceResults }));
            useCasePages.Add(UseCase.EXT, new List<PageType>(new PageType[] { PageType.DeviceResults }));
            useCasePages.Add(UseCase.BATTERY_CERT, new List<PageType>(new PageType[] { PageType.MultiUpResults, PageType.DeviceResults }));
            useCasePages.Add(UseCase.ORQA_CALIBRATION, new List<PageType>(new PageType[] { PageType.Validation, PageType.DeviceResults }));
            useCasePages.Add(UseCase.WIFI_BLE_CALIBRATION, new List<PageType>(new PageType[] { PageType.MultiUpResults, PageType.DeviceResults }));
            useCasePages.Add(UseCase.SDSWDL, new List<PageType>(new PageType[] { PageType.MultiUpResults, PageType.DeviceResults }));
            useCasePages.Add(UseCase.CONTACT, new List<PageType>(new PageType[] { PageType.MultiUpResults, PageType.DeviceResults }));
            useCasePages.Add(UseCase.FACTORY_CERT, new List<PageType>(new PageType[] { PageType.MultiUpResults, PageType.DeviceResults }));
            useCasePages.Add(UseCase.PRECERTAU, new List<PageType>(new PageType[] { PageType.MultiUpResults, PageType.DeviceResults }));
            useCasePages.Add(UseCase.DUAL_EXT_CAL, new List<PageType>(new PageType[] { PageType.MultiUpResults, PageType.DeviceResults }));
            useCasePages.Add(UseCase.LF_REWORK, new List<PageType>(new PageType[] { PageType.DeviceResults }));
            useCasePages.Add(UseCase.RTPRECERT, new List<PageType>(new PageType[] { PageType.MultiUpResults, PageType.DeviceResults }));
            useCasePages.Add(UseCase.RTCAT, new List<PageType>(new PageType[] { PageType.MultiUpResults, PageType.DeviceResults }));
            useCasePages.Add(UseCase.USB_OPEN_SHORT, new List<PageType>(new PageType[] { PageType.DeviceResults }));
            useCasePages.Add(UseCase.MS_TEST, new List<PageType>(new PageType[] { PageType.MultiUpResults, PageType.DeviceResults }));
            useCasePages.Add(UseCase.IMU_CAL, new List<PageType>(new PageType[] { PageType.MultiUpResults, PageType.DeviceResults }));
            useCasePages.Add(UseCase.SEC_AU, new List<PageType>(new PageType[] { PageType.MultiUpResults, PageType.DeviceResults }));
            useCasePages.Add(UseCase.GSS_CAL, new List<PageType>(new PageType[] { PageType.MultiUpResults, PageType.DeviceResults }));
            useCasePages.Add(UseCase.SWDLAU, new List<PageType>(new PageType[] { PageType.MultiUpResults, PageType.DeviceResults }));
            useCasePages.Add(UseCase.SDSWDLAU, new List<PageType>(new PageType[] { PageType.CitAnalyzer, PageType.DeviceResults }));
            useCasePages.Add(UseCase.VDC_CAL, new List<PageType>(new PageType[] { PageType.DeviceResults }));
            useCasePages.Add(UseCase.GET_DATA, new List<PageType>(new PageType[] { PageType.DeviceResults }));
            useCasePages.Add(UseCase.MACHINE_USE_ONLY, new List<PageType>(new PageType[] { PageType.DeviceResults }));
            useCasePages.Add(UseCase.TRAY_ACTIVATION, new List<PageType>(new PageType[] { PageType.MultiUpResults, PageType.DeviceResults }));
            useCasePages.Add(UseCase.TRAY_REGISTRATION, new List<PageType>(new PageType[] { PageType.MultiUpResults, PageType.DeviceResults }));
            useCasePages.Add(UseCase.TRAY_REGISTRATION_REWORK, new List<PageType>(new PageType[] { PageType.MultiUpResults, PageType.DeviceResults }));
            useCasePages.Add(UseCase.PCBA_PROGRAM, new List<PageType>(new PageType[] { PageType.DeviceResults }));
            useCasePages.Add(UseCase.PCBA_TEST, new List<PageType>(new PageType[] { PageType.MultiUpResults, PageType.DeviceResults }));
            useCasePages.Add(UseCase.NFC_CAL, new List<PageType>(new PageType[] { PageType.MultiUpResults, PageType.DeviceResults }));
            useCasePages.Add(UseCase.NFC_RFID_EXT_CAL, new List<PageType>(new PageType[] { PageType.MultiUpResults, PageType.DeviceResults }));
            useCasePages.Add(UseCase.SATTELITE_CAL, new List<PageType>(new PageType[] { PageType.MultiUpResults, PageType.DeviceResults }));
            useCasePages.Add(UseCase.UWB_CAL, new List<PageType>(new PageType[] { PageType.MultiUpResults, PageType.DeviceResults }));
            useCasePages.Add(UseCase.DISPLAY_TEST, new List<PageType>(new PageType[] { PageType.MultiUpResults, PageType.DeviceResults }));
            useCasePages.Add(UseCase.PCBA_REWORK, new List<PageType>(new PageType[] { PageType.MultiUpResults, PageType.DeviceResults }));

            uxUseCasePanel.Visible = false;
            uxDevicePanel.Visible = false;
            uxDeviceResultsPanel.Visible = false;
            backColor = BackColor;
            // Derived by calling Darken on the form's back color with 25.0.
            selectedColor = Darken(backColor, 25.0);

            // Each designer page must hold its PageType name in Tag, which is parsed
            // case-insensitively. A null Tag makes the ToString call throw whatever the assert
            // does. Two pages naming the same PageType make Add throw ArgumentException.
            foreach (TabPage page in uxTabPages.TabPages)
            {
                Log.Assert(TAG, page.Tag != null, "Tab Page should have the TabPageType value in its Tag field: " + page.Name);
                tabPages.Add((PageType)Enum.Parse(typeof(PageType), page.Tag.ToString(), true), page);
            }
            // Leaves the tab control empty, so no page shows until it is added back from tabPages.
            uxTabPages.TabPages.Clear();

            recipeManager = new RecipeManager();
            // Must exist before UpdateLogin and ShowLogin below. It receives text setters for the
            // login and update status labels, the station id label, and LoginUpdated as its
            // callback.
            loginManager = new LoginManager(Graphics.TextSetter(uxLoginStatus), Graphics.TextSetter(uxUpdateStatus), this, uxStationIdStatus, LoginUpdated);

            // Use cases are refreshed before the device panels and result panels are built for
            // PortCount ports.
            UpdateUseCases();
            LoadDevicePanels(PortCount);
            LoadDeviceResultsPanels(PortCount);

            // When setup is unfinished or ports are not set, the login dialog is skipped. The
            // options form opens instead, and LoadSettings runs again after it.
            bool showLogin = true;
            if (!finishedSetup || !PortUtil.PortsSet())
            {
                showLogin = false;
                OptionsForm.ShowOptions(true);
                LoadSettings();
            }

            // A Windows Forms timer, so DeviceCheck_Tick runs on the UI thread every 500 ms.
            deviceCheck = new Timer();
            deviceCheck.Interval = 500;
            deviceCheck.Tick += new EventHandler(DeviceCheck_Tick);
            deviceCheck.Start();

            Thread.Run(CheckNistTime);

            // One login update runs now, before the periodic login check is started.
            loginManager.UpdateLogin();

            loginCheck = new Timer();
            loginCheck.Interval = 1000 * 60 * 5; // Every 5 minutes
            loginCheck.Tick += new EventHandler(LoginCheck_Tick);
            loginCheck.Start();

            healthCheck = new Timer();
            // HealthCheck_Tick fires every 2,000 ms, also on the UI thread.
            healthCheck.Interval = 2000;
            healthCheck.Tick += new EventHandler(HealthCheck_Tick);
            healthCheck.Start();

            // Rsd is given this form before the login dialog can open.
            Rsd.SetMainForm(this);
            if (showLogin)
            {
                loginManager.ShowLogin();
            }
        }

        /// <summary>
        /// Shuffles all MotoColor values by sorting them on random keys. It then assigns the colors
        /// to use cases in the order Enum.GetValues returns them, wrapping back to the first color
        /// when there are more use cases than colors. For example, with 3 colors and 5 use cases
        /// the indexes used are 0, 1, 2, 0, 1.
        /// </summary>
        private void SetRandomColors()
        {
            MotoColor[] colors = (MotoColor[])Enum.GetValues(typeof(MotoColor));
            Random randomizer = new Random();
            colors = colors.OrderBy(x => randomizer.Next()).ToArray();
            int index = 0;
            foreach (UseCase useCase in Enum.GetValues(typeof(UseCase)))
            {
                // The indexer adds a use case that has no entry yet and replaces the color of one
                // that does.
                useCaseColors[useCase] = colors[index];
                index++;
                // Resetting the index here keeps the next read inside the array when use cases
                // outnumber colors.
                if (index >= colors.Length)
                {
                    index = 0;
                }
            }
        }
    }
}
