namespace RendaVio
{
	using ZendaZa;
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.IO;

	/// <summary>
	/// Implementation of interface IRecipeCreator for CIT tests.
	/// </summary>
	public class CitRecipeCreator : IRecipeCreator
	{
		/// <summary>
		/// Complaint Type for Front End Tests.
		/// </summary>
		private const string NO_COMPLAINT = "noComplaint";

		private const string UNKNOWN = "UNKNOWN";

		/// <summary>
		/// Maintain a list of supported use cases and corresponding recipes.
		/// </summary>
		private UseCase[] supportedUseCases =
		{
			UseCase.CITTest,
			UseCase.Dcit,
			UseCase.CustomizationRequest,
			UseCase.Moto360,
			UseCase.MotoActivateManual,
			UseCase.MoverMotoCare,
			UseCase.ValidationCqaApk,
			UseCase.AudioTestCqaApk,
			UseCase.BaselineCit,
			UseCase.OneHourBurnIn,
			UseCase.ValidationCitPart1,
			UseCase.ValidationCitPart2,
			UseCase.MicSealTest,
			UseCase.MicSealAdbPart1,
			UseCase.MicSealAdbPart2,
			UseCase.PowerAdb,
			UseCase.CompassManual,
			UseCase.CompassManualWithImage,
			UseCase.FillPaperKitManual,
			UseCase.LteIndiaAssertionManual,
			UseCase.M8Promotion,
			UseCase.MotoActivateIntegration,
			UseCase.CompressionCqaApk,
			UseCase.ValidationPstLabelIndia,
			UseCase.RealtimeRssHal
		};

		private string TAG
		{
			get { return GetType().FullName; }
		}

		/// <summary>
		/// Create a list of test names to be run from a given recipe ID and device index on a device manager.
		/// </summary>
		/// <param name="deviceManager">The device manager to search for the device.</param>
		/// <param name="useCase">The use case used to select tests to be run.</param>
		/// <param name="portNumber">The port to select the device on in the manager.</param>
		/// <param name="callback">A callback to update the caller with each time a recipe step has finished executing.
		/// The callback allows terminating test execution early, if the user is not satisified with the current status.</param>
		/// <param name="dataCallback">A callback to update the caller in realtime as certain objects are discovered. This gives
		/// the client an opportunity to set backend database values as the values are discovered, rather than waiting
		/// for the end of the test sequence.</param>
		/// <param name="options">Options for step execution that provide configurable behavior.</param>
		/// <returns>A list of step names suitable for adding to RecipeStepFactory implementations.</returns>
		public List<string> CreateRecipe(IDeviceManager deviceManager, UseCase useCase, int portNumber, StepResultCallback callback, DataCallback dataCallback, ICache options)
		{
			// Rejects use cases outside the supported list before any device or user interaction
			// happens. Note that ValidationPstLabel is handled further down but is not in the
			// supported list, so it never gets past this check.
			if (!SupportedUseCases.Contains(useCase))
			{
				throw new NotSupportedException("Use case not supported: " + useCase);
			}

			// Defaults to backend. A missing or unrecognized CitStationType only asserts and
			// leaves this default in place.
			bool isBackend = true;
			bool isFrontend = false;
			if (options.Contains("CitStationType"))
			{
				string citStationType = options.Read<string>("CitStationType");
				// The comparison ignores case, so "FrontEnd" and "BACKEND" are both accepted.
				switch (citStationType.ToLowerInvariant())
				{
				case "frontend":
					isFrontend = true;
					isBackend = false;
					break;
				case "backend":
					isBackend = true;
					isFrontend = false;
					break;
				default:
					Moto.Log.Assert(TAG, false, "Unrecognized CitStationType: " + citStationType);
					break;
				}
			}
			else
			{
				Moto.Log.Assert(TAG, false, "Options should contain CitStationType");
			}

			// These use cases always run the back end tests.
			if (useCase == UseCase.MicSealTest ||
			    useCase == UseCase.PowerAdb ||
			    useCase == UseCase.MotoActivateManual ||
			    useCase == UseCase.CustomizationRequest ||
			    useCase == UseCase.MoverMotoCare ||
			    useCase == UseCase.Moto360 ||
			    useCase == UseCase.OneHourBurnIn ||
			    useCase == UseCase.ValidationCqaApk ||
			    useCase == UseCase.AudioTestCqaApk ||
			    useCase == UseCase.MicSealAdbPart1 ||
			    useCase == UseCase.ValidationCitPart1 ||
			    useCase == UseCase.ValidationCitPart2 ||
			    useCase == UseCase.MicSealAdbPart2 ||
			    useCase == UseCase.CompassManual ||
			    useCase == UseCase.CompassManualWithImage ||
			    useCase == UseCase.FillPaperKitManual ||
			    useCase == UseCase.LteIndiaAssertionManual ||
			    useCase == UseCase.M8Promotion ||
			    useCase == UseCase.MotoActivateIntegration ||
			    useCase == UseCase.CompressionCqaApk ||
			    useCase == UseCase.ValidationPstLabelIndia ||
			    useCase == UseCase.ValidationPstLabel ||
			    useCase == UseCase.RealtimeRssHal)
			{
				// This overrides the station type that came from options, so a frontend station
				// still runs backend selection for these use cases.
				isFrontend = false;
				isBackend = true;
			}

			IDevice device = null;
			// The device must be registered on the given port. The check order here is lookup,
			// then locked, then disconnected.
			if (!deviceManager.Devices.TryGetValue(portNumber, out device))
			{
				throw new IOException("Could not find device on port " + portNumber);
			}

			if (device.Locked)
			{
				throw new InvalidDataException("Cannot run tests on locked device: " + device.SerialNumber);
			}
			
			if (device.Disconnected)
			{
				// Marks the device state before throwing so the caller's view reflects the
				// disconnect.
				device.UpdateState("Disconnected", false);
				throw new DriveNotFoundException("Cannot run tests on disconnected device: " + device.SerialNumber);
			}

			List<string> testNames = new List<string>();
			List<DeviceProfile.CitRecipe.Test> tests = new List<DeviceProfile.CitRecipe.Test>();
			List<DeviceProfile.CitRecipe.Test> extraTests = new List<DeviceProfile.CitRecipe.Test>();
			DeviceProfile.CitRecipe recipe = DeviceProfile.CitRecipe.BlankRecipe;


			if (useCase == UseCase.CustomizationRequest ||
				useCase == UseCase.M8Promotion ||
				useCase == UseCase.LteIndiaAssertionManual ||
				useCase == UseCase.CompressionCqaApk)
			{
				// Ask the user for the serial number if it could not be read from the device
				if (device.SerialNumber.Trim() == string.Empty || device.ConnectionInfo == UNKNOWN)
				{
					string promptText = Moto.Locale.Xlate("Please scan or type the device serial number");
					string defaultCaption = " #" + device.DeviceIndex;
					string scanValue = Moto.User.Input(promptText + defaultCaption, "Serial Number Scan" + defaultCaption).Trim();
					Moto.Log.Info(TAG, "Scanned serial number: " + scanValue);
					// Reports the raw scanned text before the check digit step changes it.
					dataCallback.Invoke("InputSerialNumber", scanValue);
					// The value with the check digit applied is what gets classified and stored.
					scanValue = Moto.Convert.CalculateCheckDigit(scanValue);
					SerialNumberType type = Moto.Convert.ToSerialNumberType(scanValue);
					
					if (type == SerialNumberType.Hsn)
					{
						device.AddData(DeviceDataType.HardwareSerialNumber, scanValue);
					}
					else if(type == SerialNumberType.Msn)
					{
						device.AddData(DeviceDataType.ModSerialNumber, scanValue);
					}
					// The generic serial number is always stored. The HSN or MSN slot is filled
					// only when the type matches one of them.
					device.AddData(DeviceDataType.SerialNumber, scanValue);
				}
			}

			// DriversNotInstalled acts as the "no fixed use case" marker. It stays this way only
			// for Cit or BaselineCit without a user-selected recipe type, and the work order and
			// quit logic below depend on it.
			UseCase fixedUseCase = UseCase.DriversNotInstalled;
			if (useCase != UseCase.CITTest && useCase != UseCase.BaselineCit)
			{
				recipe = LoadCitTests(deviceManager, useCase, options, isBackend, isFrontend, device, testNames, tests, extraTests, dataCallback);
				fixedUseCase = useCase;
			}
			else
			{
				if (!options.Contains("UserSelectedCarrier") || !options.Contains("UserSelectedModel"))
				{
					throw new MissingFieldException("User Carrier/Model not selected!");
				}
				string carrier = options.Read<string>("UserSelectedCarrier");
				string model = options.Read<string>("UserSelectedModel");
				dataCallback.Invoke("InputCarrier", carrier);
				dataCallback.Invoke("InputModel", model);

				// Let the user select from predefined recipe types, e.g. FillPaperKit.
				string recipeType = options.Read<string>("UserSelectedRecipeType", string.Empty);
				if (recipeType.Trim() != string.Empty)
				{
					// Enum.Parse is case-sensitive and throws on a name that is not a UseCase
					// member.
					fixedUseCase = (UseCase)Enum.Parse(typeof(UseCase), recipeType);
				}
				recipe = Moto.Rsd.GetTriageRecipe(fixedUseCase, carrier, model);
			}

			// Filter out any tests that have been successfully completed this session
			SortedList<string, List<IRecipeStep>> resumeSteps = options.Read<SortedList<string, List<IRecipeStep>>>("resumeSteps", new SortedList<string,List<IRecipeStep>>());
			// Both the resume map and its lock are shared through options across runs. The
			// fallbacks are fresh empty instances, so without stored values nothing is resumed.
			object resumeLock = options.Read<object>("resumeLock", new object());
			bool hasResume = false;
			lock (resumeLock)
			{
				// Resume is offered only if this serial has at least one recorded passed step.
				hasResume = resumeSteps.ContainsKey(device.SerialNumber) && resumeSteps[device.SerialNumber].Count > 0;
			}
			if (hasResume)
			{
				string caption = Moto.Locale.Xlate("Resume Testing");
				string message = Moto.Locale.Xlate("Resume testing from the last run of this device? Previously passed tests will be skipped.");
				if (Moto.User.YesNo(message, caption) != DialogResult.Yes)
				{
					// If the user declines, the full recipe runs.
					hasResume = false;
				}
			}

			if (hasResume)
			{
				lock (resumeLock)
				{
					List<IRecipeStep> previousSteps = resumeSteps[device.SerialNumber];
					Moto.Log.Debug(TAG, "Removing previously passed tests: " + Moto.Convert.ToCommaSeparated(previousSteps));
					List<DeviceProfile.CitRecipe.Test> resumeTests = new List<DeviceProfile.CitRecipe.Test>();
					foreach (DeviceProfile.CitRecipe.Test test in recipe.Tests)
					{
						// Make an exception if the user has selected noComplaint
						if (test.ComplaintTypes.Contains(NO_COMPLAINT) && test.Frontend)
						{
							resumeTests.Add(test);
						}
						else
						{
							// Only add the test if it is not already present in the previously passed test list
							bool found = false;
							foreach (IRecipeStep step in previousSteps)
							{
								if (step.Name == test.Name)
								{
									found = true;
									break;
								}
							}

							if (!found)
							{
								resumeTests.Add(test);
							}
							else if (testNames.Contains(test.Name))
							{
								// Remove the test from the names list so its not added after this in the calling function
								testNames.Remove(test.Name);
							}
						}
					}

					// Rebuilds the recipe with only the tests that remain, keeping its Id and use
					// case data.
					recipe = new DeviceProfile.CitRecipe(recipe.Id, resumeTests, recipe.UseCaseData);
				}
			}

			UseCaseData useCaseData = UseCaseData.Empty;
			// Use cases other than CIT take the data of the loaded recipe
			if (useCase != UseCase.CITTest &&
			    useCase != UseCase.BaselineCit)
			{
				useCaseData = recipe.UseCaseData;
			}
			else
			{
				// Scan things manually
				string usercarrier = options.Read<string>("UserSelectedCarrier");
				string userphone   = options.Read<string>("UserSelectedModel");
				dataCallback.Invoke("InputCarrier", usercarrier);
				dataCallback.Invoke("InputModel", userphone);

				//it is used ONLY when use want to run recipe manually
				string usertests = options.Read<string>("UserSelectedCitTests", string.Empty);

				// Cit and BaselineCit copy the recipe data and then overlay the carrier and model
				// the user chose.
				useCaseData = recipe.UseCaseData;
				useCaseData.UserCarrier = usercarrier;
				useCaseData.UserPhoneName = userphone;

				// Find case insensitive matches for user selected test names
				if (usertests != string.Empty)
				{
					List<string> testSelected = new List<string>(usertests.Split(new char[]{','}));
					List<DeviceProfile.CitRecipe.Test> testItems = new List<DeviceProfile.CitRecipe.Test>();
					foreach (string testName in testSelected)
					{
						foreach (DeviceProfile.CitRecipe.Test test in recipe.Tests)
						{
							// Names are matched ignoring case, and the first match wins. The name
							// the user typed is the one recorded, not the recipe's spelling, and
							// names that match nothing are dropped without notice.
							if (test.Name.ToLowerInvariant() == testName.ToLowerInvariant())
							{
								tests.Add(test);
								testNames.Add(testName);
								testItems.Add(test);
								break;
							}
						}
					}
					// This constructor takes no UseCaseData, but useCaseData was already captured
					// above.
					recipe = new DeviceProfile.CitRecipe(recipe.Id, testItems);
				}

				string marketName = Moto.Rsd.GetMarketName(usercarrier, userphone);
				device.UpdateModel(marketName, usercarrier, Moto.Serialize.Load<SortedList<string, string>>("ModelInfo." + marketName));
			}

			if (options.Contains("CitStationType"))
			{
				// Carries the raw option string through unchanged, not the parsed station flags.
				useCaseData.CitStationType = options.Read<string>("CitStationType");
			}

			// Require the details for the model of the device,
			// except for use cases that may not be able to detect the model correctly
			if (useCase != UseCase.CITTest &&
				useCase != UseCase.PowerAdb &&
				useCase != UseCase.CustomizationRequest && // May not be able to detect model correctly
				useCase != UseCase.Moto360 && // May not be able to detect model correctly
				useCase != UseCase.ValidationCqaApk && // CQA APK can detect model, but user might prefer to manually enter model after CM switch, also already in validation
				useCase != UseCase.MicSealTest &&
				useCase != UseCase.BaselineCit &&
				useCase != UseCase.CompassManualWithImage)
			{
				// For other use cases a known model with details is required, since images and
				// steps depend on ModelDetails.
				if (device.Model == string.Empty)
				{
					throw new NotSupportedException(string.Format("{0} testing not supported for unknown model", useCase.ToString()));
				}

				if (device.ModelDetails.Count < 1)
				{
					throw new NotSupportedException("Model details not found for " + device.Model);
				}
			}

			// Load images from disk that will help the user run tests
			LoadImages(options, device, recipe);

			// Update options for use by other steps
			options.Store<UseCaseData>("useCaseData", useCaseData);
			// Resets the flag for later steps on every new recipe.
			options.Store<bool>("reReadDevice", false);

            //Add the ability scan new work order for MoverMotoCare triage in the migration station
            if (fixedUseCase == UseCase.DriversNotInstalled && isBackend && options.Read<bool>("StationScanWorkOrder", false))
            {
                // Inserting at index 0 makes the work order scan run before every other test.
                testNames.Insert(0, "ScanWorkOrderManual");
            }

            // We do not want to turn on custom quit here because
			// the OHBI and CIT uses cannot get these service center's ID from their own tests
			if (fixedUseCase != UseCase.MoverMotoCare &&
				fixedUseCase != UseCase.OneHourBurnIn &&
				fixedUseCase != UseCase.ValidationCitPart2 &&
				fixedUseCase != UseCase.ValidationCitPart1 &&
				fixedUseCase != UseCase.M8Promotion &&
				fixedUseCase != UseCase.LteIndiaAssertionManual &&
				fixedUseCase != UseCase.MotoActivateIntegration &&
				fixedUseCase != UseCase.CompressionCqaApk &&
				fixedUseCase != UseCase.ValidationPstLabelIndia &&
				fixedUseCase != UseCase.ValidationPstLabel &&
				fixedUseCase != UseCase.RealtimeRssHal)
			{
				// A fresh CIT user is created per run. Use cases excluded above store no citUser
				// at all.
				ICitUser user = Moto.NewCitUser();
				if (options.Read<bool>("CitQuitDisabled", false))
				{
					user.DisableQuit();
				}
				options.Store<ICitUser>("citUser", user);
			}

			// Run the tests for the loaded recipe
			return testNames;
		}

		/// <summary>
		/// Fills testNames, tests and extraTests in place and returns the recipe. Fixed use cases
		/// build their test list in code, triage use cases need the user's carrier and model, and
		/// anything else comes from the device profile or a manual model pick.
		/// </summary>
		private DeviceProfile.CitRecipe LoadCitTests(IDeviceManager deviceManager, UseCase useCase, ICache options, bool backend, bool frontend, IDevice device, List<string> testNames, List<DeviceProfile.CitRecipe.Test> tests, List<DeviceProfile.CitRecipe.Test> extraTests, DataCallback dataCallback)
		{
			DeviceProfile profile = Moto.Rsd.LookupDeviceProfile(device);
			DeviceProfile.CitRecipe recipe = DeviceProfile.CitRecipe.BlankRecipe;
			if (useCase == UseCase.MicSealTest)
			{
				Moto.Log.Debug(TAG, "Adding MicSeal tests");
				recipe.Tests.Add(new DeviceProfile.CitRecipe.Test("TcmdConnect", true, true, new List<string>()));
				recipe.Tests.Add(new DeviceProfile.CitRecipe.Test("MicSealAdb", true, true, new List<string>()));
				recipe.Tests.Add(new DeviceProfile.CitRecipe.Test("SuspendTcmd", true, true, new List<string>()));
				recipe.Tests.Add(new DeviceProfile.CitRecipe.Test("PowerOffTcmd", true, true, new List<string>()));
			}
			else if (useCase == UseCase.PowerAdb)
			{
				Moto.Log.Debug(TAG, "Adding Power tests");
				recipe.Tests.Add(new DeviceProfile.CitRecipe.Test("TcmdConnect", true, true, new List<string>()));
				recipe.Tests.Add(new DeviceProfile.CitRecipe.Test("PowerAdb"   , true, true, new List<string>()));
			}
			else if (useCase == UseCase.CustomizationRequest)
			{
				Moto.Log.Debug(TAG, "Adding CustomizationRequest tests");
				recipe.Tests.Add(new DeviceProfile.CitRecipe.Test("NoDeviceManual", true, true, new List<string>()));
				recipe.Tests.Add(new DeviceProfile.CitRecipe.Test("DualSerialLookupManual", true, true, new List<string>()));
				recipe.Tests.Add(new DeviceProfile.CitRecipe.Test("SerialNumberFetchManual", true, true, new List<string>()));
				recipe.Tests.Add(new DeviceProfile.CitRecipe.Test("CustomizationRequestManual", true, true, new List<string>()));
			}
			else if (useCase == UseCase.Moto360)
			{
				Moto.Log.Debug(TAG, "Adding Moto360 serial number swap tests");
				recipe.Tests.Add(new DeviceProfile.CitRecipe.Test("TcmdConnect", true, true, new List<string>()));
				recipe.Tests.Add(new DeviceProfile.CitRecipe.Test("MsnHsnUpdateManual", true, true, new List<string>()));
				recipe.Tests.Add(new DeviceProfile.CitRecipe.Test("PowerOffTcmd", true, true, new List<string>()));
			}
			else if (useCase == UseCase.ValidationCqaApk)
			{
				Moto.Log.Debug(TAG, "Adding Validation tests");
				recipe.Tests.Add(new DeviceProfile.CitRecipe.Test("TcmdConnect", true, true, new List<string>()));
				recipe.Tests.Add(new DeviceProfile.CitRecipe.Test("PowerUpCheckTcmd", true, true, new List<string>()));
				recipe.Tests.Add(new DeviceProfile.CitRecipe.Test("CqaApkConnect", true, true, new List<string>()));
				recipe.Tests.Add(new DeviceProfile.CitRecipe.Test("MemorySizeCqaApk", true, true, new List<string>()));
				recipe.Tests.Add(new DeviceProfile.CitRecipe.Test("CqaApkDisconnect", true, true, new List<string>()));
				recipe.Tests.Add(new DeviceProfile.CitRecipe.Test("PowerOffTcmd", true, true, new List<string>()));
			}
			else if (useCase == UseCase.M8Promotion ||
			         useCase == UseCase.LteIndiaAssertionManual ||
			         useCase == UseCase.OneHourBurnIn ||
			         useCase == UseCase.MoverMotoCare ||
			         useCase == UseCase.ValidationCitPart2 ||
			         useCase == UseCase.ValidationCitPart1 ||
			         useCase == UseCase.MotoActivateIntegration ||
			         useCase == UseCase.CompressionCqaApk ||
			         useCase == UseCase.ValidationPstLabelIndia ||
			         useCase == UseCase.ValidationPstLabel ||
			         useCase == UseCase.RealtimeRssHal)
			{
				if (!options.Contains("UserSelectedCarrier") || !options.Contains("UserSelectedModel"))
				{
					throw new MissingFieldException("User Carrier/Model not selected!");
				}
				string carrier = options.Read<string>("UserSelectedCarrier");
				string model = options.Read<string>("UserSelectedModel");
				dataCallback.Invoke("InputCarrier", carrier);
				dataCallback.Invoke("InputModel", model);
				recipe = Moto.Rsd.GetTriageRecipe(useCase, carrier, model);
				string marketName = Moto.Rsd.GetMarketName(carrier, model);
				device.UpdateModel(marketName, carrier, Moto.Serialize.Load<SortedList<string, string>>("ModelInfo." + marketName));
				Moto.Log.Info(TAG, string.Format("User manually selected model {0} carrier {1} ({2})", model, carrier, marketName));
				dataCallback.Invoke(useCase.ToString(), "UserSelected");
				Moto.Log.Info(TAG, string.Format("Running tests for {0} recipe {1}:{2}", useCase.ToString(), recipe.Id, recipe.UseCaseData.RecipeFileName));
				// An empty recipe is treated as an error and not as a run with nothing to do.
				if (recipe.Tests.Count == 0) 
				{
					throw new NotImplementedException("No tests implemented in recipe " + recipe.Id);
				}
				UseCaseData newData = recipe.UseCaseData;
				newData.UserCarrier = carrier;
				newData.UserPhoneName = model;
				string test_fuse = string.Empty;
				// Missing fuse or version values come back as null from TryGetValue, not as
				// string.Empty.
				device.Data.TryGetValue(DeviceDataType.Test_Fuse, out test_fuse);
				string sb_fuse = string.Empty;
				device.Data.TryGetValue(DeviceDataType.SB_Fuse, out sb_fuse);
				string bw_fuse = string.Empty;
				device.Data.TryGetValue(DeviceDataType.BW_Fuse, out bw_fuse);
				string hw_version = string.Empty;
				device.Data.TryGetValue(DeviceDataType.HwRev, out hw_version);
				newData.DetectedModel = Moto.Rsd.GetMarketName(test_fuse, sb_fuse, bw_fuse, hw_version);
				newData.MSMarketName = marketName;
				recipe.UseCaseData = newData;
				Moto.Log.Info(TAG, "Detected Model:" + newData.DetectedModel);
			}
			else // Retrieve the recipe based on the use case given
			{
				if (!profile.CitUseCases.TryGetValue(useCase, out recipe))
				{
					// Only DriversNotInstalled and Dcit may fall back to manual carrier and model
					// selection when the profile has no recipe.
					if (useCase != UseCase.DriversNotInstalled && useCase != UseCase.Dcit)
					{
						throw new NotImplementedException("No CIT recipe for use case " + useCase);
					}
					List<string> carriers = Moto.Rsd.GetCarriers();
					SortedList<string, List<string>> map = new SortedList<string,List<string>>();
					foreach(string carrier in carriers)
					{
						List<string> models = Moto.Rsd.GetPhoneModelsFromCarrier(carrier);
						map[carrier] = models;
					}
					ModelSelectForm.ModelSelection selection = ModelSelectForm.ShowSelection(carriers, map);
					// A blank selection means the dialog was cancelled.
					if (selection.Equals(ModelSelectForm.ModelSelection.BlankSelection))
					{
						throw new NotSupportedException("Custom model selection for CIT canceled");
					}
					string selectedCarrier = selection.Carrier;
					string model = selection.Model;
					recipe = Moto.Rsd.GetTriageRecipe(useCase, selectedCarrier, model);
					string marketName = Moto.Rsd.GetMarketName(selectedCarrier, model);
					device.UpdateModel(marketName, selectedCarrier, Moto.Serialize.Load<SortedList<string, string>>("ModelInfo." + marketName));
					Moto.Log.Info(TAG, string.Format("User manually selected model {0} carrier {1} ({2})", model, selectedCarrier, marketName));
					dataCallback.Invoke("ManualCit", "UserSelected");
					UseCaseData newData = recipe.UseCaseData;
					newData.UserCarrier = selectedCarrier;
					newData.UserPhoneName = model;
					newData.MSMarketName = marketName;
					recipe.UseCaseData = newData;
				}
				Moto.Log.Info(TAG, "Running tests for CIT recipe " + recipe.Id);
				if (recipe.Tests.Count == 0)
				{
					throw new NotImplementedException("No tests implemented in recipe " + recipe.Id);
				}
			}
			// Mic tests are dropped only on backend stations when the mic test hardware option is
			// set. Removal happens in a second pass so the list is not changed while it is being
			// enumerated.
			if (options.Read<bool>("CitMicTestHardware", false) && backend )
			{
				Moto.Log.Debug(TAG, "Removing audio tests");
				List<string> micTestNames = new List<string>(new string[] { 
					"Audio1stMicRecordPlaybackEarpieceCqaApk", "Audio1stMicRecordPlaybackLoudSpeakerCqaApk",
					"Audio2ndMicRecordPlaybackEarpieceCqaApk", "Audio2ndMicRecordPlaybackLoudSpeakerCqaApk",
					"Audio3rdMicRecordPlaybackEarpieceCqaApk", "Audio3rdMicRecordPlaybackLoudSpeakerCqaApk" });
				List<DeviceProfile.CitRecipe.Test> remove = new List<DeviceProfile.CitRecipe.Test>();
				foreach (DeviceProfile.CitRecipe.Test test in recipe.Tests)
				{
					if (micTestNames.Contains(test.Name))
					{
						remove.Add(test);
					}
				}
				foreach (DeviceProfile.CitRecipe.Test test in remove)
				{
					recipe.Tests.Remove(test);
				}
			}

			List<string> selectedComplaintTypes = new List<string>();
			List<string> complaintTypes = new List<string>();
			if (frontend)
			{
				Moto.Log.Info(TAG, "Selecting Frontend tests");
				foreach (DeviceProfile.CitRecipe.Test test in recipe.Tests)
				{
					foreach (string complaintType in test.ComplaintTypes)
					{
						if (!complaintTypes.Contains(complaintType))
						{
							complaintTypes.Add(complaintType);
						}
					}
				}
				// Choices are sorted alphabetically, and then noComplaint is moved to the front.
				complaintTypes.Sort();
				// Offer noComplaint as the first choice
				if (complaintTypes.Contains(NO_COMPLAINT))
				{
					complaintTypes.Remove(NO_COMPLAINT);
					complaintTypes.Insert(0, NO_COMPLAINT);
				}

				Moto.Log.Info(TAG, "Complaint Types: " + Moto.Convert.ToCommaSeparated(complaintTypes));
				if (complaintTypes.Count < 1)
				{
					throw new NotImplementedException("Cannot run Frontend testing: No complaint types defined for recipe " + recipe.Id);
				}
				else
				{
					// Build a test name => display image mapping
					SortedList<string, Image> testImages = new SortedList<string,Image>();
					foreach (string testName in complaintTypes)
					{
						Image testImage = Moto.Graphics.FindResourceImage(ResourceImageType.CustomerComplaint, testName);
						if (testImage != null)
						{
							testImages[testName] = testImage;
						}
					}

					string caption = Moto.Locale.Xlate("User Complaints");
					string prompt = Moto.Locale.Xlate("Please select user complaints for ");
					string device_Info = Moto.Locale.Xlate("Device ");
					device_Info = string.Format("{0}{1} ({2})", device_Info, device.DeviceIndex, device.SerialNumber);
					prompt = prompt + "\n" + device_Info;
					string okButtonText = Moto.Locale.Xlate("OK");
					// ValidateUserComplaintChoices keeps noComplaint exclusive of the other
					// choices.
					selectedComplaintTypes = Moto.User.ShowChoices(complaintTypes, caption, prompt, okButtonText, null, testImages, ValidateUserComplaintChoices);
					Moto.Log.Info(TAG, "User Complaints: " + Moto.Convert.ToCommaSeparated(selectedComplaintTypes));
				}
			}
			else
			{
				Moto.Log.Assert(TAG, backend, "Should be in Backend mode");
				Moto.Log.Info(TAG, "Selecting Backend tests");
			}

			foreach (DeviceProfile.CitRecipe.Test test in recipe.Tests)
			{
				bool found = false;
				bool extra = false;
				if (frontend)
				{
					// Frontend-flagged tests always run and also count as backup extras.
					if (test.Frontend)
					{
						found = true;
						extra = true;
						Moto.Log.Debug(TAG, string.Format("{0} is enabled for FrontEnd", test.Name));
					}
					else
					{
						Moto.Log.Debug(TAG, string.Format("Test Complaints for {0}: {1}", test.Name, Moto.Convert.ToCommaSeparated(test.ComplaintTypes)));
						bool hasNoComplaint = false;
						foreach (string complaintType in test.ComplaintTypes)
						{
							if (complaintType == NO_COMPLAINT)
							{
								hasNoComplaint = true;
							}
							foreach (string selectedComplaintType in selectedComplaintTypes)
							{
								if (selectedComplaintType == complaintType)
								{
									found = true;
									break;
								}
							}
						}
						// A noComplaint test that no selected complaint matched becomes a backup
						// extra without being run.
						if (hasNoComplaint && !found)
						{
							extra = true;
						}
					}
				}
				else if (test.Backend)
				{
					found = true;
				}
				if (found)
				{
					testNames.Add(test.Name);
					tests.Add(test);
				}
				// Tests having noComplaint always present by default. Such tests can be considered as extraTests,
				// which will remain unchecked in WUI if its also part of User Complaint Types
				if (extra && !selectedComplaintTypes.Contains(NO_COMPLAINT))
				{
					extraTests.Add(test);
					Moto.Log.Debug(TAG, string.Format("{0} is enabled as backup test", test.Name));
				}
			}
			return recipe;
		}

		/// <summary>
		/// Load images from the ZendaZa.dll resources using names that match the test format for this recipe.
		/// These images can then be displayed to the user on the CIT.exe interface as pictorial instructions
		/// on how to carry out tests created by the various recipe steps.
		/// </summary>
		/// <param name="options">The options in which the found images are stored.</param>
		/// <param name="device">The device whose model details may map tests to images.</param>
		/// <param name="recipe">The recipe whose tests are looked up.</param>
		private void LoadImages(ICache options, IDevice device, DeviceProfile.CitRecipe recipe)
		{
			SortedList<string, string> imageNames = new SortedList<string, string>();

			// Load information about which images to use, from test names.
			// Allow for limited variations in test name => resource image mappings
			foreach (DeviceProfile.CitRecipe.Test test in recipe.Tests)
			{
				// By default each test maps to a resource with the same name.
				imageNames[test.Name] = test.Name;
			}

			// Load information about which files to use, from the device profile for model #(carrier).
			// This allows test => image mappings to be unique per model + carrier
			if (device.ModelDetails.ContainsKey("InstructionImages"))
			{
				// Format is "test=resource,test=resource". Malformed pairs are logged and skipped,
				// and later pairs override earlier ones and the defaults.
				string[] imageParts = device.ModelDetails["InstructionImages"].Split(new char[] { ',' });
				foreach(string imagePart in imageParts)
				{
					string[] nameParts = imagePart.Split(new char[] { '=' });
					if (nameParts.Length != 2)
					{
						Moto.Log.Warning(TAG, "Could not parse InstructionImage value: " + imagePart);
					}
					else
					{
						string testName = nameParts[0];
						string resourceName = nameParts[1];
						imageNames[testName] = resourceName;
					}
				}
			}

			SortedList<string, Image> testImages = new SortedList<string, Image>();
			// Attempt to find variations on every name, for each image of the form {Prefix}{n}.png
			foreach (string testName in imageNames.Keys)
			{
				string resourceName = imageNames[testName];
				int testImageIndex = 1;
				bool testImageExists = false;
				do
				{
					string testImageResourceName = resourceName;
					string testImageTestName = testName;
					// Example: for resource "Cam" and test "T", images Cam, Cam2 and Cam3 are
					// stored as T, T2 and T3. The loop stops at the first missing index, so a gap
					// ends the sequence.
					if (testImageIndex > 1)
					{
						// Images after the first carry their index as suffix
						testImageResourceName += testImageIndex;
						testImageTestName += testImageIndex;
					}
					Image testImage = Moto.Graphics.FindResourceImage(ResourceImageType.TestInstruction, testImageResourceName);
					testImageExists = testImage != null;
					// Keep adding test image names until they end
					if (testImageExists)
					{
						testImages[testImageTestName] = testImage;
					}
					testImageIndex++;
				} while (testImageExists);
			}
			options.Store<SortedList<string, Image>>("testInstructionImages", testImages);

			// Load level images of the form LevelN
			SortedList<int, Image> auditImages = new SortedList<int, Image>();
			bool imageExists = false;
			int level = 1;
			// Level1, Level2 and so on are loaded until the first one that is missing. If Level1
			// is missing, the list is empty.
			do
			{
				string resourceName = "Level" + level;
				Image auditImage = Moto.Graphics.FindResourceImage(ResourceImageType.Audit, resourceName);
				imageExists = auditImage != null;
				if (imageExists)
				{
					auditImages[level] = auditImage;
				}
				level++;
			}
			while(imageExists);
			options.Store<SortedList<int, Image>>("auditImages", auditImages);
		}

		private void ValidateUserComplaintChoices(SortedList<string, bool> choices)
		{
			// noComplaint is made exclusive. Picking any real complaint clears it, and clearing
			// everything sets it again.
			if (choices.ContainsKey(NO_COMPLAINT))
			{
				if (choices[NO_COMPLAINT])
				{
					List<string> keys = new List<string>(choices.Keys);
					foreach (string key in keys)
					{
						if (key != NO_COMPLAINT && choices[key])
						{
							choices[NO_COMPLAINT] = false;
							break;
						}
					}
				}
				else
				{
					bool allSelected = true;
					foreach (string key in choices.Keys)
					{
						if (choices[key])
						{
							allSelected = false;
							break;
						}
					}
					if (allSelected)
					{
						choices[NO_COMPLAINT] = true;
					}
				}
			}
			else
			{
				Moto.Log.Warning(TAG, "User complaint types should contain noComplaint");
			}
		}

		/// <summary>
		/// Get the name of this recipe creator, which may be compared against names in the jump menu configuration file.
		/// </summary>
		public string Name
		{
			get { return this.GetType().Name; }
		}

		/// <summary>
		/// Gets a list of support use case enumerations, which identifies the use cases that are supported by this library.
		/// </summary>
		public List<UseCase> SupportedUseCases
		{
			get 
			{
				// Returns a copy so callers cannot change the internal array.
				return new List<UseCase>(supportedUseCases);
			}
		}

		/// <summary>
		/// Create a recipe step instance given the test name.
		/// </summary>
		/// <param name="testName">The test name to match during instantiation.</param>
		/// <param name="options">Options that may affect the behavior of the step.</param>
		/// <returns>A suitable implementation of IRecipeStep.</returns>
		public IRecipeStep CreateStep(string testName, ICache options)
		{
			return CitTest.CreateTest(testName);
		}

		/// <summary>
		/// The list of all supported step names implemented by this library.
		/// </summary>
		public List<string> SupportedSteps
		{
			get
			{
				return CitTest.FindAllTestNames();
			}
		}
	}
}
