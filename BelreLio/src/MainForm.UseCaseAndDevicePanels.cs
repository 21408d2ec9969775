/*
 * Builds and refreshes the main form's use-case list and its per-port device and result panels,
 * and loads the station settings those panels depend on. SetDefaultColors fills useCaseColors,
 * which UpdateUseCases later reads for every allowed use case, so it needs to have run first.
 * After a login change, LoginUpdated starts device listening, loads recipe details and calls
 * UpdateUseCases. UpdateUseCases works out the allowed use cases either from the encrypted cached
 * list (offline) or from Moto.Rsd (online), puts None first and pairs each case with an image. It
 * then hands the list to LoadUseCases through ControlInvoke. LoadUseCases, LoadDevicePanels and
 * LoadDeviceResultsPanels each dispose the panels from the previous call, then clone hidden
 * designer template controls into fresh panels keyed by use case or by 1-based port number.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using ZendaZa;

namespace BelreLio
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Gives every UseCase value an entry in useCaseColors, taking the override from the switch
        /// or else the default color. Colors repeat across cases, for example Yellow for
        /// CitTxAntTestHardware, NBGapTest, Wifi, LTE_Calibration and TouchScreen_Cal, so a color
        /// does not identify a single case.
        /// </summary>
        private void SetDefaultColors()
        {
            // Read once before the loop, so None and any enum value missing from the switch all
            // get the graphics color that was current when this method ran.
            MotoColor defaultColor = Moto.Graphics.MotoColor;

            foreach (UseCase useCase in Enum.GetValues(typeof(UseCase)))
            {
                // Reset on each pass so an override from the previous value cannot carry over to a
                // case that has no entry in the switch.
                MotoColor color = defaultColor;

                switch (useCase)
                {
                    // None intentionally keeps the default color.
                    case UseCase.None:
                        break;

                    case UseCase.CitCrcHardware:
                        color = MotoColor.Blue;
                        break;
                    case UseCase.CitMicHardwareIn:
                        color = MotoColor.White;
                        break;
                    case UseCase.CitDataHardware:
                        color = MotoColor.Brown;
                        break;
                    case UseCase.CitMicHardwareOut:
                        color = MotoColor.Orange;
                        break;
                    case UseCase.CitRfDataHardwareIn:
                        color = MotoColor.Green;
                        break;
                    case UseCase.CitRfDataHardwareOut:
                        color = MotoColor.DarkGreen;
                        break;
                    case UseCase.CitRxAntTestHardware:
                        color = MotoColor.DarkBlue;
                        break;
                    case UseCase.CitRxGainTestHardware:
                        color = MotoColor.Red;
                        break;
                    case UseCase.CitTxAntTestHardware:
                        color = MotoColor.Yellow;
                        break;
                    case UseCase.CitMicTestHardware:
                        color = MotoColor.BrightOrange;
                        break;
                    case UseCase.CitPowerTestHardware:
                        color = MotoColor.Grey;
                        break;
                    case UseCase.NBGapTest:
                        color = MotoColor.Yellow;
                        break;
                    case UseCase.Nfc:
                        color = MotoColor.Brown;
                        break;
                    case UseCase.CustomizationRequest:
                        color = MotoColor.Magenta;
                        break;
                    case UseCase.CalTxNarrow:
                        color = MotoColor.Black;
                        break;
                    case UseCase.GPS_Wifi:
                        color = MotoColor.Purple;
                        break;
                    case UseCase.CalTxWide:
                        color = MotoColor.BrightOrange;
                        break;
                    case UseCase.NBCallbackCal:
                        color = MotoColor.White;
                        break;
                    case UseCase.Cal_Radiated:
                        color = MotoColor.Grey;
                        break;
                    case UseCase.Validation:
                        color = MotoColor.Red;
                        break;
                    case UseCase.MultiSlotCal:
                        color = MotoColor.Brown;
                        break;
                    case UseCase.Battery_Link:
                        color = MotoColor.Orange;
                        break;
                    case UseCase.PMICVoltageCal:
                        color = MotoColor.DarkGreen;
                        break;
                    case UseCase.Wifi:
                        color = MotoColor.Yellow;
                        break;
                    case UseCase.CdmaMultiBand:
                        color = MotoColor.BrightOrange;
                        break;
                    case UseCase.FingerPrintCal:
                        color = MotoColor.Black;
                        break;
                    case UseCase.PlqmSys:
                        color = MotoColor.Blue;
                        break;
                    case UseCase.VoltageTrackingCal:
                        color = MotoColor.Grey;
                        break;
                    case UseCase.CameraBKLED_Cal:
                        color = MotoColor.Magenta;
                        break;
                    case UseCase.CameraFocal:
                        color = MotoColor.White;
                        break;
                    case UseCase.LTE_Test:
                        color = MotoColor.Purple;
                        break;
                    case UseCase.LTE_Calibration:
                        color = MotoColor.Yellow;
                        break;
                    case UseCase.LteTxCal:
                        color = MotoColor.Orange;
                        break;
                    case UseCase.CameraFTLED_Cal:
                        color = MotoColor.Brown;
                        break;
                    case UseCase.MmrRetune:
                        color = MotoColor.Red;
                        break;
                    case UseCase.M2m:
                        color = MotoColor.Black;
                        break;
                    case UseCase.Mod_Test:
                        color = MotoColor.DarkGreen;
                        break;
                    case UseCase.TouchScreen_Cal:
                        color = MotoColor.Yellow;
                        break;
                    case UseCase.Mod_Connector_Test:
                        color = MotoColor.BrightOrange;
                        break;
                    case UseCase.GpsTtff:
                        color = MotoColor.DarkGreen;
                        break;
                    case UseCase.GpsPower:
                        color = MotoColor.BrightOrange;
                        break;
                    case UseCase.WifiPower:
                        color = MotoColor.White;
                        break;
                    case UseCase.ImeiAssignment:
                        color = MotoColor.White;
                        break;
                    case UseCase.Off_Current_Test:
                        color = MotoColor.DarkBlue;
                        break;
                    case UseCase.USB_Impedance_Test:
                        color = MotoColor.BrightOrange;
                        break;
                    case UseCase.MmWave_Selfcalib:
                        color = MotoColor.Black;
                        break;
                    case UseCase.Phone_Current_Test:
                        color = MotoColor.Blue;
                        break;
                    case UseCase.mmWave_Radiation_Test:
                        color = MotoColor.Grey;
                        break;
                    case UseCase.Barometer_Sensor_Calib:
                        color = MotoColor.Brown;
                        break;
                    case UseCase.MmWave_Rad_Calib:
                        color = MotoColor.DarkBlue;
                        break;
                }

                // Written for every enum value, including None, because UpdateUseCases looks up
                // useCaseColors[useCase] for each allowed case without checking first.
                useCaseColors[useCase] = color;
            }
        }

        /// <summary>
        /// Loads station options from the application cache, sets the web access type and the
        /// translation table, then refreshes the port setup labels. Translations are assigned
        /// before ShowPortSetupStatus so its Xlate call uses the newly loaded table.
        /// </summary>
        private void LoadSettings()
        {
            ICache cache = Moto.AppOptions.Cache;

            // If ports were never assigned, the finished-setup flag is overwritten with false
            // before it is read back. As a result, finishedSetup can only be true while
            // StationAssignedPorts is also true.
            if (cache.Read("StationAssignedPorts", false) == false)
            {
                cache.Store("StationFinishedSetup", false);
            }

            finishedSetup = cache.Read("StationFinishedSetup", false);

            // The stored value is trimmed and lowercased before it is compared, so " INTERNAL " or
            // "internal" both select Internal. Any other value, including the default "External",
            // leaves Moto.Web.AccessType as it already was instead of setting it to External.
            if (cache.Read("WebServiceAccess", "External").ToLowerInvariant().Trim() ==
                "Internal".ToLowerInvariant())
            {
                Moto.Web.AccessType = ServiceAccessType.Internal;
            }

            // An empty or whitespace-only path skips loading, and the empty SortedList created on
            // the next line becomes the active translation table.
            string translationFile = cache.Read("StationTranslationFile", string.Empty);
            SortedList<string, string> xlations = new SortedList<string, string>();

            if (translationFile.Trim() != string.Empty)
            {
                // If Load throws, xlations keeps the empty list created above. Translation then
                // runs with no entries instead of a partial table, after the error is logged and
                // shown to the user.
                try
                {
                    xlations = Moto.Serialize.Load<SortedList<string, string>>(translationFile);
                }
                catch (Exception ex)
                {
                    string message = string.Format(
                        "Could not load translation file {0}:\n {1}",
                        translationFile,
                        ex.Message);

                    Moto.Log.Error(TAG, message);
                    Moto.Log.Verbose(TAG, ex.ToString());
                    Moto.User.Ok(message, "Translation Error");
                }
            }

            // Assigned on every path (loaded, failed or skipped), so Xlations is always replaced
            // and never left holding an older table.
            Moto.Locale.Xlations = xlations;
            ShowPortSetupStatus();
        }

        /// <summary>
        /// Resets the port mode label to the translated "Assigned Ports" text and blanks the setup
        /// status label.
        /// </summary>
        private void ShowPortSetupStatus()
        {
            Moto.Graphics.TextInvoke(uxPortMode, Moto.Locale.Xlate("Assigned Ports"));
            Moto.Graphics.TextInvoke(uxPortSetupStatus, string.Empty);
        }

        /// <summary>
        /// Runs after the login state changes. The "Start" web hit is only sent when a user name is
        /// present. UpdateUseCases runs last so the allowed use cases reflect the login state that
        /// the loginManager now holds.
        /// </summary>
        private void LoginUpdated()
        {
            if (Moto.Web.Login.UserName != string.Empty)
            {
                Moto.Net.WebHit("Start");
            }

            // The form keeps its own reference to Moto.DeviceManager and starts it listening
            // before the use-case panels are rebuilt.
            deviceManager = Moto.DeviceManager;
            deviceManager.Listen();

            recipeManager.LoadRecipeDetails();

            UpdateUseCases();
        }

        /// <summary>
        /// Rebuilds allowedUseCases from scratch and turns it into (use case, image) pairs for
        /// LoadUseCases. The offline path reads the cached list, while the online path takes the
        /// list from Moto.Rsd and writes it back to the cache. The OfflineMode option can then
        /// replace either result with every use case. In all cases None ends up exactly at the
        /// front.
        /// </summary>
        private void UpdateUseCases()
        {
            ICache cache = Moto.AppOptions.Cache;
            List<KeyValuePair<UseCase, Image>> useCases = new List<KeyValuePair<UseCase, Image>>();

            allowedUseCases = new List<UseCase>();

            // Offline, None is always allowed. With an invalid login, None is the only entry. With
            // a valid login, the cached list from the last online session is decrypted and parsed
            // as well.
            if (loginManager.Offline)
            {
                allowedUseCases.Add(UseCase.None);

                if (loginManager.ValidLogin)
                {
                    string defaultUseCases = cache.Read("StationDefaultUseCases", string.Empty);
                    defaultUseCases = Moto.Security.DecryptString(defaultUseCases);

                    // Empty pieces are skipped, so the decrypted text "LTE_Test,,Wifi," yields
                    // LTE_Test and Wifi. Enum.Parse here is case-sensitive, so "wifi" would not
                    // match Wifi.
                    foreach (string thisUseCaseString in defaultUseCases.Split(','))
                    {
                        if (thisUseCaseString != string.Empty)
                        {
                            try
                            {
                                UseCase useCase = (UseCase)Enum.Parse(typeof(UseCase), thisUseCaseString);
                                allowedUseCases.Add(useCase);
                            }
                            catch (Exception ex)
                            {
                                // A name that cannot be parsed is logged and skipped, so the
                                // remaining names still load.
                                Moto.Log.Warning(TAG, "Could not parse useCase: " + thisUseCaseString);
                                Moto.Log.Verbose(TAG, ex.ToString());
                            }                            
                        }
                    }
                }
            }
            else
            {
                // Online, the allowed list comes from Moto.Rsd. Its names are collected so they
                // can be cached for later offline use.
                allowedUseCases = Moto.Rsd.AllowedUseCases();
                List<string> allowedUseCaseStringList = new List<string>();

                foreach (UseCase aU in allowedUseCases)
                {
                    allowedUseCaseStringList.Add(aU.ToString());
                }

                // Each of the following cases is mirrored into the cache as a bool keyed by name,
                // so other code can read it without this list. Most keys match the enum name
                // exactly.
                bool citMic = allowedUseCases.Contains(UseCase.CitMicTestHardware);
                Moto.AppOptions.Cache.Store("CitMicTestHardware", citMic);

                bool citPower = allowedUseCases.Contains(UseCase.CitPowerTestHardware);
                Moto.AppOptions.Cache.Store("CitPowerTestHardware", citPower);

                bool nbGap = allowedUseCases.Contains(UseCase.NBGapTest);
                Moto.AppOptions.Cache.Store("NBGapTest", nbGap);

                bool customRequest = allowedUseCases.Contains(UseCase.CustomizationRequest);
                Moto.AppOptions.Cache.Store("CustomizationRequest", customRequest);

                bool gpsWifi = allowedUseCases.Contains(UseCase.GPS_Wifi);
                // The cache key is spelled "GPS_WiFi", which differs in case from the enum name
                // GPS_Wifi. Anything reading this flag must use this exact key.
                Moto.AppOptions.Cache.Store("GPS_WiFi", gpsWifi);

                bool radiatedCal = allowedUseCases.Contains(UseCase.Cal_Radiated);
                Moto.AppOptions.Cache.Store("Cal_Radiated", radiatedCal);

                bool offCurrent = allowedUseCases.Contains(UseCase.Off_Current_Test);
                Moto.AppOptions.Cache.Store("Off_Current_Test", offCurrent);

                bool usbImpedance = allowedUseCases.Contains(UseCase.USB_Impedance_Test);
                Moto.AppOptions.Cache.Store("USB_Impedance_Test", usbImpedance);

                bool validation = allowedUseCases.Contains(UseCase.Validation);
                Moto.AppOptions.Cache.Store("Validation", validation);


                bool batteryLink = allowedUseCases.Contains(UseCase.Battery_Link);
                Moto.AppOptions.Cache.Store("Battery_Link", batteryLink);

                bool camera = allowedUseCases.Contains(UseCase.CameraBKLED_Cal);
                Moto.AppOptions.Cache.Store("CameraBKLED_Cal", camera);

                bool lteTestCase = allowedUseCases.Contains(UseCase.LTE_Test);
                Moto.AppOptions.Cache.Store("LTE_Test", lteTestCase);

                bool lteCalCase = allowedUseCases.Contains(UseCase.LTE_Calibration);
                Moto.AppOptions.Cache.Store("LTE_Calibration", lteCalCase);

                bool cameraFT = allowedUseCases.Contains(UseCase.CameraFTLED_Cal);
                Moto.AppOptions.Cache.Store("CameraFTLED_Cal", cameraFT);

                bool modTest = allowedUseCases.Contains(UseCase.Mod_Test);
                Moto.AppOptions.Cache.Store("Mod_Test", modTest);

                bool touchScreen = allowedUseCases.Contains(UseCase.TouchScreen_Cal);
                Moto.AppOptions.Cache.Store("TouchScreen_Cal", touchScreen);


                bool modConnectorTest = allowedUseCases.Contains(UseCase.Mod_Connector_Test);
                Moto.AppOptions.Cache.Store("Mod_Connector_Test", modConnectorTest);

                bool mmWaveTest = allowedUseCases.Contains(UseCase.MmWave_Selfcalib);
                Moto.AppOptions.Cache.Store("MmWave_Selfcalib", mmWaveTest);

                bool phoneCurrTest = allowedUseCases.Contains(UseCase.Phone_Current_Test);
                Moto.AppOptions.Cache.Store("Phone_Current_Test", phoneCurrTest);

                bool mmWaveRadTest = allowedUseCases.Contains(UseCase.mmWave_Radiation_Test);
                Moto.AppOptions.Cache.Store("mmWave_Radiation_Test", mmWaveRadTest);

                bool baroCal = allowedUseCases.Contains(UseCase.Barometer_Sensor_Calib);
                Moto.AppOptions.Cache.Store("Barometer_Sensor_Calib", baroCal);

                bool mmWaveRadCal = allowedUseCases.Contains(UseCase.MmWave_Rad_Calib);
                Moto.AppOptions.Cache.Store("MmWave_Rad_Calib", mmWaveRadCal);

                // Stores the allowed names, comma-separated and encrypted, under the same
                // StationDefaultUseCases key that the offline branch decrypts and splits. A later
                // offline session with a valid login therefore reuses the last online list. Only
                // this branch calls Moto.AppOptions.Save.
                cache.Store("StationDefaultUseCases", Moto.Security.EncryptString(Moto.Convert.ToCommaSeparated(allowedUseCaseStringList)));
                Moto.AppOptions.Save();
            }

            // The OfflineMode option overrides both branches above. It replaces the list with
            // every enum value except the enum's zero value, and logs that all use cases are
            // enabled.
            if (cache.Read("OfflineMode", false))
            {
                Moto.Log.Info(TAG, "Enabling all use cases");
                allowedUseCases = new List<UseCase>();

                foreach (UseCase u in Enum.GetValues(typeof(UseCase)))
                {
                    if (!u.Equals(default(UseCase)))
                    {
                        allowedUseCases.Add(u);
                    }
                }
            }

            // Removes the first None if one is present, then inserts None at index 0. This puts
            // None at the front, keeps the list from ever being empty, and lets LoadUseCases
            // select useCases[0].
            if (allowedUseCases.Contains(UseCase.None))
            {
                allowedUseCases.Remove(UseCase.None);
            }

            allowedUseCases.Insert(0, UseCase.None);
            // The shared Moto.Graphics.MotoColor is switched to each case's color while that
            // case's image is looked up. It is restored after the loop, so code running afterwards
            // sees the color it had before.
            MotoColor previousColor = Moto.Graphics.MotoColor;

            foreach (UseCase useCase in allowedUseCases)
            {
                Moto.Graphics.MotoColor = useCaseColors[useCase];
                Image savedImage = Moto.Graphics.FindResourceImage(ResourceImageType.UseCase, useCase.ToString());

                // If no resource image exists for the case name, the logo is used, so every pair
                // carries an image.
                if (savedImage == null)
                {
                    savedImage = Moto.Graphics.MotoLogo;
                }

                useCases.Add(new KeyValuePair<UseCase, Image>(useCase, savedImage));
            }

            Moto.Graphics.MotoColor = previousColor;

            // The panel rebuild runs through ControlInvoke on this form, with the finished list
            // captured by the lambda.
            Moto.Graphics.ControlInvoke(this, () => LoadUseCases(useCases));
        }

        /// <summary>
        /// Replaces all use-case panels. For each pair it clones the template panel, name label,
        /// description label and picture box, and stacks the panels vertically with a 10-pixel gap.
        /// Every clone's Click calls UseCaseClick with that panel's case. Finally it selects the
        /// first case, which UpdateUseCases arranges to be None.
        /// </summary>
        private void LoadUseCases(List<KeyValuePair<UseCase, Image>> useCases)
        {
            // The previous panels are disposed before the map is cleared, so rebuilding does not
            // leave the old controls in the container.
            foreach (Panel panel in useCasePanels.Values)
            {
                panel.Dispose();
            }

            useCasePanels.Clear();

            // The designer controls are only used as templates. They are copied through
            // CloneControl and never added to uxUseCasesPanel themselves.
            Panel modelPanel = uxUseCasePanel;
            Label modelLabel = uxUseCaseLabel;
            Label typeLabel = uxDescriptionLabel;
            PictureBox modelImage = uxUseCaseImage;
            int i = 0;

            foreach (var p in useCases)
            {
                // useCase is declared inside the loop, so each Click handler below captures its
                // own case and not the last one in the list.
                UseCase useCase = p.Key;
                Image useCaseImage = p.Value;

                Panel newPanel = new Panel();
                Moto.Graphics.CloneControl(modelPanel, newPanel);
                // Control names come from the enum name, for example "uxWifiPanel", "uxWifiLabel"
                // and "uxWifiDescriptionLabel".
                newPanel.Name = string.Format("ux{0}Panel", useCase);
                newPanel.Tag = useCase.ToString();
                newPanel.Click += delegate(Object sender, EventArgs e) { UseCaseClick(sender, e, useCase); };

                Label newModelLabel = new Label();
                Moto.Graphics.CloneControl(modelLabel, newModelLabel);
                newModelLabel.Name = string.Format("ux{0}Label", useCase);
                newPanel.Controls.Add(newModelLabel);
                // The title is looked up by the enum name and the description by the name plus
                // "Description", for example "WifiDescription".
                Moto.Graphics.TextInvoke(newModelLabel, Moto.Locale.FriendlyName(useCase.ToString()));
                newModelLabel.Click += delegate(Object sender, EventArgs e) { UseCaseClick(sender, e, useCase); };

                Label newTypeLabel = new Label();
                Moto.Graphics.CloneControl(typeLabel, newTypeLabel);
                newTypeLabel.Name = string.Format("ux{0}DescriptionLabel", useCase);
                newPanel.Controls.Add(newTypeLabel);
                Moto.Graphics.TextInvoke(newTypeLabel, Moto.Locale.FriendlyName(useCase.ToString() + "Description"));
                newTypeLabel.Click += delegate(Object sender, EventArgs e) { UseCaseClick(sender, e, useCase); };

                PictureBox newModelImage = new PictureBox();
                Moto.Graphics.CloneControl(modelImage, newModelImage);
                newModelImage.Name = string.Format("ux{0}Image", useCase);
                newPanel.Controls.Add(newModelImage);
                newModelImage.Tag = useCase.ToString();
                newModelImage.Click += delegate(Object sender, EventArgs e) { UseCaseClick(sender, e, useCase); };

                // The image is resized to the template picture box's size, so logo fallbacks and
                // case images display at the same dimensions.
                Size newSize = modelImage.Size;
                useCaseImage = Moto.Graphics.ResizeImage(useCaseImage, newSize);

                newModelImage.Image = useCaseImage;
                uxUseCasesPanel.Controls.Add(newPanel);
                // Each panel sits below the previous one. With a 60-pixel-high template, the
                // panels land at y = 0, 70 and 140.
                newPanel.Location = new Point(0, i);
                i += newPanel.Size.Height + 10;
                // Keyed by use case, so a repeated case would replace the earlier entry in
                // useCasePanels.
                useCasePanels[useCase] = newPanel;
            }

            // The list is never empty when it comes from UpdateUseCases, because None is always
            // inserted first.
            SetUseCase(useCases[0].Key);
        }

        /// <summary>
        /// Replaces the device panels with one panel per port, numbered 1 to portCount and laid out
        /// left to right with a 10-pixel gap. Each panel starts as "Not Connected", "Idle", with
        /// the disconnected image and a hidden process button. Clicks on any part call DeviceClick
        /// for that port. A portCount of 0 just removes the old panels.
        /// </summary>
        private void LoadDevicePanels(int portCount)
        {
            foreach (Panel panel in devicePanels.Values)
            {
                panel.Dispose();
            }

            devicePanels.Clear();

            Panel panelCopy = uxDevicePanel;
            Label portNumberCopy = uxDevicePortLabel;
            Label modelNameCopy = uxDeviceModelNameLabel;
            Label stateCopy = uxDeviceStateLabel;
            Label statusCopy = uxDeviceStatusLabel;
            Label serialNumberCopy = uxDeviceSerialNumberLabel;
            PictureBox currentDeviceCopy = uxDeviceImage;
            Button processButtonCopy = uxDeviceProcessButton;
            int i = 0;

            foreach (int x in Enumerable.Range(1, portCount))
            {
                // A per-iteration copy of the port number, which every handler in this iteration
                // captures.
                int eventPort = x;

                Panel devicePanel = new Panel();
                Moto.Graphics.CloneControl(panelCopy, devicePanel);
                // Cloned names are suffixed with the port number, for example the template's name
                // followed by "3" for port 3.
                devicePanel.Name = devicePanel.Name + x;
                devicePanel.Tag = x.ToString();
                devicePanel.Click += delegate(Object sender, EventArgs e) { DeviceClick(sender, e, eventPort); };

                Button newProcessButton = new Button();
                Moto.Graphics.CloneControl(processButtonCopy, newProcessButton);
                newProcessButton.Name = newProcessButton.Name + x;
                devicePanel.Controls.Add(newProcessButton);
                devicePanel.Tag = x.ToString();
                // The process button is created hidden. Its Click calls ProcessClick and not
                // DeviceClick.
                newProcessButton.Visible = false;
                newProcessButton.Click += delegate(Object sender, EventArgs e) { ProcessClick(sender, e, eventPort); };

                Label portLabel = new Label();
                Moto.Graphics.CloneControl(portNumberCopy, portLabel);
                portLabel.Name = portLabel.Name + x;
                devicePanel.Controls.Add(portLabel);
                // The port label reads the translated "Device " text followed by the number, for
                // example "Device 2" when no translation exists.
                Moto.Graphics.TextInvoke(portLabel, Moto.Locale.Xlate("Device ") + x.ToString());
                portLabel.Click += delegate(Object sender, EventArgs e) { DeviceClick(sender, e, eventPort); };

                Label newModelNameLabel = new Label();
                Moto.Graphics.CloneControl(modelNameCopy, newModelNameLabel);
                newModelNameLabel.Name = newModelNameLabel.Name + x;
                devicePanel.Controls.Add(newModelNameLabel);
                Moto.Graphics.TextInvoke(newModelNameLabel, string.Empty);
                newModelNameLabel.Click += delegate(Object sender, EventArgs e) { DeviceClick(sender, e, eventPort); };

                Label newStateLabel = new Label();
                Moto.Graphics.CloneControl(stateCopy, newStateLabel);
                newStateLabel.Name = newStateLabel.Name + x;
                devicePanel.Controls.Add(newStateLabel);
                Moto.Graphics.TextInvoke(newStateLabel, Moto.Locale.Xlate("Not Connected"));
                newStateLabel.Click += delegate(Object sender, EventArgs e) { DeviceClick(sender, e, eventPort); };

                Label newStatusLabel = new Label();
                Moto.Graphics.CloneControl(statusCopy, newStatusLabel);
                newStatusLabel.Name = newStatusLabel.Name + x;
                devicePanel.Controls.Add(newStatusLabel);
                Moto.Graphics.TextInvoke(newStatusLabel, Moto.Locale.Xlate("Idle"));
                newStatusLabel.Click += delegate(Object sender, EventArgs e) { DeviceClick(sender, e, eventPort); };

                Label newSerialNumberLabel = new Label();
                Moto.Graphics.CloneControl(serialNumberCopy, newSerialNumberLabel);
                newSerialNumberLabel.Name = newSerialNumberLabel.Name + x;
                devicePanel.Controls.Add(newSerialNumberLabel);
                Moto.Graphics.TextInvoke(newSerialNumberLabel, string.Empty);
                newSerialNumberLabel.Click += delegate(Object sender, EventArgs e) { DeviceClick(sender, e, eventPort); };

                PictureBox newCurrentDevice = new PictureBox();
                Moto.Graphics.CloneControl(currentDeviceCopy, newCurrentDevice);
                newCurrentDevice.Name = newCurrentDevice.Name + x;
                devicePanel.Controls.Add(newCurrentDevice);
                newCurrentDevice.Tag = x.ToString();
                // Every port starts with the disconnected device image, resized to the cloned
                // picture box.
                newCurrentDevice.Image = Moto.Graphics.ResizeImage(DeviceImage.LoadDeviceImage("disconnecteddevice"), newCurrentDevice.Size);
                newCurrentDevice.Click += delegate(Object sender, EventArgs e) { DeviceClick(sender, e, eventPort); };
                // Only the picture box also responds to DoubleClick, through DeviceDoubleClick for
                // this port.
                newCurrentDevice.DoubleClick += delegate(Object sender, EventArgs e) { DeviceDoubleClick(sender, e, eventPort); };
                uxDevicesPanel.Controls.Add(devicePanel);

                // Horizontal placement: with a 200-pixel-wide template, the panels land at x = 0,
                // 210 and 420.
                devicePanel.Location = new Point(i, 0);
                i += devicePanel.Size.Width + 10;

                // Keyed by the 1-based port number, matching the numbers passed to the click
                // handlers.
                devicePanels[x] = devicePanel;
            }
        }

        /// <summary>
        /// Replaces the per-port result panels on uxDeviceResultsPage. Each holds cloned result and
        /// data lists, a large device image, a legal notice label and an empty error label. Unlike
        /// the device panels, no Location is assigned here, and every panel starts hidden.
        /// </summary>
        private void LoadDeviceResultsPanels(int portCount)
        {
            foreach (Panel panel in deviceResultsPanels.Values)
            {
                panel.Dispose();
            }

            deviceResultsPanels.Clear();

            Panel resultsPanel = uxDeviceResultsPanel;
            ListView resultsList = uxDeviceResultsList;
            ListView deviceData = uxDeviceDataList;
            PictureBox deviceImage = uxLargeDeviceImage;
            Label legalLabel = uxLegalNoticeLabel;
            Label errorLabel = uxErrorDescriptionLabel;

            foreach (int x in Enumerable.Range(1, portCount))
            {
                Panel newResultsPanel = new Panel();
                Moto.Graphics.CloneControl(resultsPanel, newResultsPanel);
                newResultsPanel.Name = newResultsPanel.Name + x;
                newResultsPanel.Tag = x.ToString();

                ListView newResultsList = new ListView();
                Moto.Graphics.CloneControl(resultsList, newResultsList);
                newResultsList.Name = newResultsList.Name + x;
                // The list views get the port as an int Tag, while the other cloned controls get
                // its string form. Code that reads Tag has to expect the right type.
                newResultsList.Tag = x;
                newResultsPanel.Controls.Add(newResultsList);

                ListView newListView = new ListView();
                Moto.Graphics.CloneControl(deviceData, newListView);
                newListView.Name = newListView.Name + x;
                newListView.Tag = x;
                // Every port's data list shares uxDeviceDataList_KeyDown. The int Tag set above is
                // what tells the lists apart.
                newListView.KeyDown += uxDeviceDataList_KeyDown;
                newResultsPanel.Controls.Add(newListView);

                PictureBox newDeviceImage = new PictureBox();
                Moto.Graphics.CloneControl(deviceImage, newDeviceImage);
                newDeviceImage.Name = newDeviceImage.Name + x;
                newResultsPanel.Controls.Add(newDeviceImage);
                newDeviceImage.Tag = x.ToString();
                newDeviceImage.Image = Moto.Graphics.ResizeImage(DeviceImage.LoadDeviceImage("disconnecteddevice"), newDeviceImage.Size);

                Label newLegalLabel = new Label();
                Moto.Graphics.CloneControl(legalLabel, newLegalLabel);
                newLegalLabel.Name = newLegalLabel.Name + x;
                newResultsPanel.Controls.Add(newLegalLabel);
                newLegalLabel.Tag = x.ToString();

                Label newErrorLabel = new Label();
                Moto.Graphics.CloneControl(errorLabel, newErrorLabel);
                newErrorLabel.Name = newErrorLabel.Name + x;
                newResultsPanel.Controls.Add(newErrorLabel);
                newErrorLabel.Tag = x.ToString();
                // The error text is cleared so a new panel shows no error from the template.
                newErrorLabel.Text = string.Empty;

                newResultsPanel.Visible = false;

                uxDeviceResultsPage.Controls.Add(newResultsPanel);

                // Keyed by the same 1-based port numbers as devicePanels.
                deviceResultsPanels[x] = newResultsPanel;
            }
        }

        /// <summary>
        /// Removes the multi-up result row whose text equals the port number's decimal string. For
        /// example, port 3 matches an item reading "3" but not "03". If several rows match, the
        /// loop keeps the last one, and only that row is removed.
        /// </summary>
        private void RemoveMultiUpStatus(int portNumber)
        {
            ListViewItem itemToRemove = null;
            foreach (ListViewItem item in uxMultiUpResultsList.Items)
            {
                if (item.Text == portNumber.ToString())
                {
                    itemToRemove = item;
                }
            }
            uxMultiUpResultsList.Items.Remove(itemToRemove);
        }
    }
}
