using Moto;
namespace BriveDor
{
    using CSharpMtkMeta;
    using Pritatro.NexTestEquipment.QualcommQIA;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics;
    using System.IO;
    using System.IO.Packaging;
    using System.Linq;
    using System.Management;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml.Linq;
    using System.Xml.Serialization;
    using testapplication;
    using testcommandsharp;
    using File = System.IO.File;

    public partial class Testapplication_NSFT
    {
        /// <summary>
        /// Static and shared by every instance on the station, keyed by name.
        /// </summary>
        public static Dictionary<string, LogZipPackageFileInfo> filesToAddToLog = new Dictionary<string, LogZipPackageFileInfo>();

        public static GarteRel.QuavilorRFLibrary SamsungRfObject = null;

        private List<string> calInfoCache = new List<string>();

        #region Samsung
        /// <summary>
        /// Runs the vendor RF post-setup for the pattern in parameters: PCUT is calibration and
        /// NONSIG is non-signalling. Any other pattern does nothing and keeps status 0. A vendor
        /// call that returns 0 counts as failure.
        /// </summary>
        public static int SamsungRfPostSet_TEST(SamsungRfPostSetParameters parameters)
        {
            int status = 0;
            string errmsg = string.Empty;
           
            // parameters is used here before the null check further down, so a null argument
            // throws before the try block.
            Testapplication.Logger.LogHeader(TestParameters.pCDM, Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName);
            try
            {
                // SamsungRfObject is a shared static, so it must be assigned elsewhere before this
                // test runs.
                if (SamsungRfObject != null)
                {
                    if (parameters.rfPattern == SMTM_SHARP_DEMO.Pattern.RFCAL)
                    {
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Rf Calibration Post Set", TraceEventType.Information);
                        if (SamsungRfObject.NS_After_Cal_Test(parameters.Signal) == 0)
                        {
                            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Rf Calibration Post Set Fail", TraceEventType.Information);
                            status = -9039354;
                        }
                    }
                    else if (parameters.rfPattern == SMTM_SHARP_DEMO.Pattern.NONSIG)
                    {
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Rf Nonsignaling Post Set", TraceEventType.Information);
                        if (SamsungRfObject.NS_After_Final_Test(parameters.Signal) == 0)
                        {
                            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Rf Nonsignaling Post Set Fail", TraceEventType.Information);
                            status = -9039352;
                        }
                    }
                }
                else
                {
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Rf Test Object is null", TraceEventType.Information);
                    // The same code is used in the pre-set method when no RF object has been
                    // assigned.
                    status = -9039357;
                }
            }
            catch (Exception ex)
            {
                status = ExceptionHandler(ex, out errmsg);
            }

            //Write out the test results and update the FTE displays
            if (parameters != null)
            {
                // EvalAndLogResults can replace status, and the final value is what gets logged
                // and returned.
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec, status, out status, null, errmsg, null);
            }
            // parameters is used here even when the null check above was false.
            Testapplication.Logger.LogFooter(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, status.ToString());
            return status;
        }

        /// <summary>
        /// Pre-setup counterpart of SamsungRfPostSet_TEST, using the same pattern rules and the
        /// same rule that a vendor return of 0 means failure; unlike post-set it writes no log
        /// header or footer.
        /// </summary>
        public static int SamsungRfPreSet_TEST(SamsungRfPreSetParameters parameters)
        {
            int status = 0;
            string errmsg = string.Empty;
            try
            {
                if (SamsungRfObject != null)
                {
                    if (parameters.rfPattern == SMTM_SHARP_DEMO.Pattern.RFCAL)
                    {
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Rf Calibration Preset", TraceEventType.Information);
                        if (SamsungRfObject.NS_Pre_Cal_Test(parameters.Signal) == 0)
                        {
                            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Rf Calibration Preset Fail", TraceEventType.Information);
                            status = -9039355;
                        }
                    }
                    else if (parameters.rfPattern == SMTM_SHARP_DEMO.Pattern.NONSIG)
                    {
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Rf Nonsignaling Preset", TraceEventType.Information);
                        if (SamsungRfObject.NS_Pre_Final_Test(parameters.Signal) == 0)
                        {
                            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Rf Nonsignaling Preset Fail", TraceEventType.Information);
                            status = -9039353;
                        }
                    }
                }
                else
                {
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Rf Test Object is null", TraceEventType.Information);
                    status = -9039357;
                }
            }
            catch (Exception ex)
            {
                status = ExceptionHandler(ex, out errmsg);
            }

            //Write out the test results and update the FTE displays
            if (parameters != null)
            {
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec, status, out status, null, errmsg, null);
            }

            return status;
        }

        #region   load default file 
        /// <summary>
        /// Unpacks the default parameter package into CommonStorageDir\ParamName and checks each
        /// extracted item's byte count against the manifest. It returns false when the file is
        /// missing, a size does not match, or any exception is thrown; it returns true otherwise.
        /// </summary>
        private static bool loadSamsungDefZipFile(string fileName, SamsungRfParamManagerParameters parameters)
        {
            string unzippedFilePath = string.Empty;
            string unzippedPackageContentsFile = string.Empty;
            SamsungDefPackageContents.SamsungPackageContents contents;
            bool isDefaultFileChanged = true, ret = true;
            string existedDefaultFile = null;

            try
            {
                Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, MethodBase.GetCurrentMethod().Name,
                "Try to load default file:" +
                fileName, TraceEventType.Information);
                if (Testapplication.GlobalDataBankPreserved.TryGetValue(
                "DEFAULT_FILE", out existedDefaultFile))
                {
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING,
                    "Global Data Bank Preserved DEFAULT_FILE", existedDefaultFile, TraceEventType.Information);
                    // The comparison is ordinal and case-sensitive, so the same path with
                    // different casing counts as a changed default file and forces full
                    // extraction.
                    if (existedDefaultFile.Equals(fileName))
                    {
                        isDefaultFileChanged = false;
                    }
                }
                else
                {
                    // With no preserved entry, isDefaultFileChanged stays true, so the first load
                    // always extracts everything.
                    existedDefaultFile = fileName;
                }
                if (!File.Exists(fileName))
                {
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "DEFAULT",
                    "default '" + fileName + "' isn't exist", TraceEventType.Information);
                    return false;
                }
                // The package is opened read-only and walked twice: the first pass extracts and
                // parses the contents manifest, the second extracts every other part against it.
                // The manifest must come first because each later part is checked against its
                // entry.
                using (Package zp = Package.Open(fileName, FileMode.Open, FileAccess.Read))
                {
                    #region Find package files info
                    foreach (PackagePart part in zp.GetParts())
                    {
                        // Only the last segment of the part URI is kept, so package folders are
                        // dropped here; the manifest's UnpackedLocation must therefore match that
                        // bare name after unescaping.
                        unzippedFilePath = part.Uri.OriginalString.Substring(part.Uri.OriginalString.LastIndexOf('/') + 1);  // get the file name from the package                       
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "unzippedFilePath", unzippedFilePath, TraceEventType.Information);
                        // Package part URIs are percent-escaped, for example a space is stored as
                        // %20, so the name is unescaped before being matched against the manifest.
                        unzippedFilePath = (Uri.UnescapeDataString(unzippedFilePath));
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "unzippedFilePath", unzippedFilePath, TraceEventType.Information);
                        if (Path.GetFileName(unzippedFilePath).ToLower() == "zpackagecontents.xml")
                        {
                            Directory.CreateDirectory(Moto.File.CommonStorageDir + "\\");
                            // ParamFilepath is set as a side effect to the per-parameter storage
                            // folder under CommonStorageDir.
                            Testapplication_NSFT.ParamFilepath = Directory.CreateDirectory(Moto.File.CommonStorageDir + "\\" + parameters.ParamName).FullName;
                            unzippedPackageContentsFile = GetPathInsideFolder(Moto.File.CommonStorageDir + "\\" + parameters.ParamName, unzippedFilePath);
                            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "unzippedPackageContentsFile", unzippedPackageContentsFile, TraceEventType.Information);
                            // When the preserved default file name equals this one and the
                            // manifest is already on disk, the existing copy is reused and nothing
                            // is rewritten.
                            if (!isDefaultFileChanged && File.Exists(unzippedPackageContentsFile))
                            {
                                break;
                            }
                            // File.OpenWrite does not truncate, so an older, longer file would
                            // keep its tail bytes past the new content; deleting first prevents
                            // that.
                            if (File.Exists(unzippedPackageContentsFile))
                            {
                                File.Delete(unzippedPackageContentsFile);
                            }
                            using (Stream zipFileStream = part.GetStream(FileMode.Open, FileAccess.Read))
                            {
                                using (Stream unzippedContentsFileStream = File.OpenWrite(unzippedPackageContentsFile))
                                {
                                    byte[] buffer = new byte[4096];
                                    int read;
                                    while ((read = zipFileStream.Read(buffer, 0, buffer.Length)) > 0)
                                    {
                                        unzippedContentsFileStream.Write(buffer, 0, read);
                                    }
                                }
                            } // end part stream
                            break;
                        }
                    }
                    // If no manifest part was found in the package, unzippedPackageContentsFile is
                    // still empty here and opening it throws, which the catch turns into a false
                    // result.
                    XmlSerializer _xSerializer = new XmlSerializer(typeof(SamsungDefPackageContents.SamsungPackageContents));
                    using (FileStream fs = new FileStream(unzippedPackageContentsFile, FileMode.Open))
                    {
                        contents = (SamsungDefPackageContents.SamsungPackageContents)_xSerializer.Deserialize(fs);
                    }
                    #endregion
                    foreach (PackagePart part in zp.GetParts()) // find and unzip all the other files
                    {
                        unzippedFilePath = part.Uri.OriginalString.Substring(part.Uri.OriginalString.LastIndexOf('/') + 1); // get the file name from the package
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "unzippedFilePath", unzippedFilePath, TraceEventType.Information);
                        unzippedFilePath = (Uri.UnescapeDataString(unzippedFilePath));
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "unzippedFilePath", unzippedFilePath, TraceEventType.Information);
                        if (Path.GetFileName(unzippedFilePath).ToLower() == "zpackagecontents.xml")
                        {
                            continue;
                            // found the package contents
                        }
                        else
                        {
                            // Single throws when no manifest entry, or more than one, has this
                            // unpacked location; that exception lands in the catch below, so the
                            // whole load returns false.
                            SamsungDefPackageContents.PackageItem packageItem =
                                contents.Contents.Values.Single(x => x.UnpackedLocation.Equals(unzippedFilePath));
                            string unpackedItemPath = GetPathInsideFolder(Moto.File.CommonStorageDir + "\\" + parameters.ParamName, packageItem.UnpackedLocation);

                            bool fileExists = false;
                            // An item is extracted again whenever the default file name has
                            // changed or the item is missing on disk; an unchanged package with
                            // the file present is skipped without a size check.
                            if (!isDefaultFileChanged && File.Exists(unpackedItemPath))
                            {
                                fileExists = true;
                            }
                            if (!fileExists)
                            {
                                using (Stream zipFileStream = part.GetStream(FileMode.Open, FileAccess.Read))
                                {
                                    string unZippedFilePathSub = unpackedItemPath;
                                    // The parent folder is cut from the full path so nested
                                    // unpacked locations get their directories created before the
                                    // write.
                                    unZippedFilePathSub = unZippedFilePathSub.Substring(0, unZippedFilePathSub.LastIndexOf(Path.DirectorySeparatorChar));
                                    Directory.CreateDirectory(unZippedFilePathSub);

                                    // Deleted first for the same reason as the manifest: OpenWrite
                                    // keeps any longer old content.
                                    if (File.Exists(unpackedItemPath))
                                    {
                                        File.Delete(unpackedItemPath);
                                    }
                                    // sizeCount is an int, so an item of 2 GB or more would
                                    // overflow before the comparison with ByteSize.
                                    int sizeCount = 0;
                                    using (Stream unzippedContentsFileStream = File.OpenWrite(unpackedItemPath))
                                    {
                                        byte[] buffer = new byte[4096];
                                        int read;
                                        while ((read = zipFileStream.Read(buffer, 0, buffer.Length)) > 0)
                                        {
                                            unzippedContentsFileStream.Write(buffer, 0, read);
                                            sizeCount += read;
                                        }
                                    }
                                    // A size mismatch stops the second pass at once and leaves the
                                    // remaining items unextracted; DEFAULT_FILE is then cleared
                                    // below, so a later call with the same name extracts again.
                                    if (sizeCount != packageItem.ByteSize)
                                    {
                                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "DEFAULT",
                                        "unZip default Failed'" + packageItem.UnpackedLocation + "' file size is not " + packageItem.ByteSize.ToString(), TraceEventType.Information);
                                        ret = false;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    zp.Close();
                    // Recording the file name after a full pass is what lets the next call with
                    // the same name take the skip paths above.
                    Testapplication.GlobalDataBankPreserved.Deposit("DEFAULT_FILE", ret ? fileName : string.Empty);
                }
            }
            catch (Exception e)
            {
                Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "DEFAULT", "unZip default Exception " + e.Message, TraceEventType.Information);
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Resolves relativePath under baseFolder and rejects any result that falls outside it, for
        /// example a package entry named "..\x" resolving above the base folder.
        /// </summary>
        private static string GetPathInsideFolder(string baseFolder, string relativePath)
        {
            string basePath = Path.GetFullPath(baseFolder);
            // The trailing separator keeps a sibling such as "C:\baseX" from passing the
            // StartsWith test for "C:\base".
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(Path.Combine(basePath, relativePath));
            // The check ignores case because Windows paths are case-insensitive.
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidDataException("Package entry '" + relativePath + "' is outside of '" + basePath + "'");
            }
            return fullPath;
        }
        #endregion

        #region FTE stuff
        public static int WaitForDeviceArrival_TEST(WaitForDeviceArrivalParameters parameters)
        {
            int status = 0;
            string errmsg = string.Empty;
            int retry = 0;
            testcommandsharp.WaitForDeviceArrival waitForDeviceArrival = new testcommandsharp.WaitForDeviceArrival();
            // parameters is dereferenced here before the null check below, so a null argument
            // throws outside the try block.
            Testapplication.Logger.LogHeader(TestParameters.pCDM, Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName);

            try
            {
                do
                {
                    // Timeout is given in seconds and passed to Execute in milliseconds, so 5
                    // becomes 5000; a large value can overflow int.
                    status = waitForDeviceArrival.Execute(parameters.DeviceAssignedUsbPortNumber, parameters.InterfaceType, parameters.Timeout * 1000);
                    retry++;
                } while (retry <= parameters.Retries && status != 0);
               
            }

            catch (Exception ex)
            {
                status = ExceptionHandler(ex, out errmsg);
            }
            //Write out the test results and update the FTE displays
            if (parameters != null)
            {
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec, status, out status, null, errmsg, null);
            }
            Testapplication.Logger.LogFooter(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, status.ToString());
            return status;
        }

    }
    #endregion
        #endregion

    [Serializable]
    public class QualcommUnloadSubSysRFCal_NETParameters : TestParameters
    {

        /// <summary>
        /// Read by the runner; the value is a count of runs.
        /// </summary>
        [TestParameter(Name = "Number Of Runs Before Unload DLL",
        Units = "", DefaultValue = "", SiteParameter = false,
        Configurable = true,
        RequiredInDataContainer = true,
        Description = "Number of runs before we unload the unload dll")]
        public int NumberOfRunsBeforeUnloadDll { get; set; }

        [TestParameter(Name = "STATUS",
            Units = "P/F", DefaultValue = "", SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = true,
            Description = "Test overall status spec.",
            SpecGroup = SpecGroup.Status)]
        public TestSpec StatusSpec { get; set; }

        public QualcommUnloadSubSysRFCal_NETParameters()
            : base()
        {
            // Do not remove or modify the next line.
            // This is required to do any custom initialization such as assigning
            // default values to parameters or creating test specs.
            CustomInitialize();
        }

        /// <summary>
        /// Custom routine for validating all parameter values. This method will
        /// get called by the parent during normal verification of parameters.
        /// </summary>
        /// <param name="errorMessage">
        /// If there was an error validating the parameters, this string should be set
        /// to describe the error. This string will be displayed to the user. 
        /// </param>
        /// <returns>True if all parameters are good, False otherwise. If this
        /// function returns False, the test will fail because it has bad parameters.</returns>
        /// <remarks>
        /// There are a couple ways this routine can be used. Arrays used in the test (e.g., FreqArray) could
        /// be validated here to make sure they are all in order. Also, this routine can check for
        /// invalid parameter combinations. For example, a test might contain a variable that applies
        /// only in certain modes. If this routine determines that variable is not being used, it
        /// can change the variable to TestParameters.DisableConstant to eliminate spurious parameter entries.
        /// </remarks>
        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            return base.AreAllParameterValuesValid(out errorMessage);
        }

        public QualcommUnloadSubSysRFCal_NETParameters(SerializationInfo info,
                                    StreamingContext context)
            : base(info, context)
        {
            // Do not remove or modify the next line.
            CustomInitialize();
        }

        
        protected override void CustomInitialize()
        {
        }

        /// <summary>
        /// Resizes all of the arrays used by a test, and then immediately calls the base
        /// class's UpdateArraySizes function to resize the STDF related arrays.
        /// </summary>
        public override void UpdateArraySizes()
        {
            // We have to call the parent for it to update all the arrays
            // related to STDF data.
            base.UpdateArraySizes();
        }

        /// <summary>
        /// Custom routine for validating that all parameter arrays are the same size.
        /// </summary>
        /// <param name="errorMessage">
        /// If there was an error validating the array sizes, this string should be set
        /// to describe the error. This string will be displayed to the user. 
        /// </param>
        /// <returns>True if all of a test's arrays are the same size, False otherwise. If this
        /// function returns False, the test will fail because it has bad parameters.</returns>
        public override bool ValidateArraySizes(out string errorMessage)
        {
            // Fill in an if() statement that compares every array to arrays that
            // should be the same size. If any array parameter size is different
            // in size fill in the errorMessage string and return false.
            // If all array parameters appear correct, return true.

            errorMessage = string.Empty; // There was no error, so this must be an empty string.
            return true; // Everything is ok
        }

        /// <summary>
        /// The family that can be shared between different test systems
        /// </summary>
        protected override void AutoBuildTestSpecMeasCodes()
        {
            base.AutoBuildTestSpecMeasCodes();
        }

        /// <summary>
        /// Override this method and place your custom Auto Build code for X-Bar/S-Bar Limits here
        /// Default Auto Build code can be found in TestParameters class:
        /// protected virtual void AutoBuildTestSpecLimits()
        /// To enable Auto Build infrastructure for this test,
        /// 1. Specify LimitBuilder attribute in TestParameter attribute of each of the test limit parameter e.g.
        /// [TestParameter(Name = "TXIQGainImbalanceUpperLimit", Units = "dB", DefaultValue = "inf", LimitBuilder = "3.5", SiteParameter = false,
        /// Configurable = true, ValidationStyle = ValidationStyle.DefinedList, NumberFormatInfo = NumberFormat.FloatingPoint,
        /// RequiredInDataContainer = false,
        /// Description = "High limit for TX channel 220 EVM (this is a low band channel)", SpecGroup = SpecGroup.Upper,
        /// WCDMAExpectedValue=300, QTMLowPercentVariation=1,QTMHighPercentVariation=1,QTMHighOffset=0.1)]
        /// [TestParameter(Name = "TXIQGainImbalanceLowerLimit", Units = "dB", DefaultValue = "-inf", LimitBuilder = "-3.5", SiteParameter = false,
        ///  Configurable = true, ValidationStyle = ValidationStyle.DefinedList, NumberFormatInfo = NumberFormat.FloatingPoint,
        /// RequiredInDataContainer = false,
        /// Description = "High limit for TX channel 220 EVM (this is a low band channel)", SpecGroup = SpecGroup.Lower,
        /// WCDMAExpectedValue=300, QTMLowPercentVariation=1,QTMHighPercentVariation=1,QTMHighOffset=0.1)]
        ///  [TestParameter(Name = "TXIQGainImbalanceUpperStatDelta", Units = "dB", DefaultValue = "0.1", LimitBuilder = "0.004", SiteParameter = false,
        ///  Configurable = true, ValidationStyle = ValidationStyle.DefinedList, NumberFormatInfo = NumberFormat.FloatingPoint,
        /// RequiredInDataContainer = false,
        /// Description = "High limit for TX channel 220 EVM (this is a low band channel)", SpecGroup = SpecGroup.StatUpper,
        ///  WCDMAExpectedValue = 300, QTMLowPercentVariation = 1, QTMHighPercentVariation = 1, QTMHighOffset = 0.01)]
        ///  [TestParameter(Name = "TXIQGainImbalanceLowerStatDelta", Units = "dB", DefaultValue = "-0.1", LimitBuilder = "-0.004", SiteParameter = false,
        ///  Configurable = true, ValidationStyle = ValidationStyle.DefinedList, NumberFormatInfo = NumberFormat.FloatingPoint,
        /// RequiredInDataContainer = false,
        /// Description = "High limit for TX channel 220 EVM (this is a low band channel)", SpecGroup = SpecGroup.StatLower,
        /// WCDMAExpectedValue=300, QTMLowPercentVariation=1,QTMHighPercentVariation=1,QTMHighOffset=0.1)]
        /// 2. There are 4 types of AutoBuild calculation available for getting new X-bar and S-bar limits.
        /// To specify the calculation type,
        /// Measurement parameters group should have PrimaryMeasurement e.g. SpecGroup = SpecGroup.PrimaryMeasurement.
        /// If only one Measurement parameter, then default four Auto-build calcuations will be:
        /// public virtual double NegativeRange(double expected, double mean, double stddev)
        /// {
        ///      return expected - (expected * percentVariation) + mean;
        /// }
        ///
        /// public virtual double PositiveRange (double expected, double mean, double stddev)
        /// {
        ///     return expected + (expected * percentVariation) + mean;
        /// }
        ///
        /// public virtual double OffsetRangeNegative (double expected, double mean, double stddev)
        /// {
        ///     return (expected + mean) - offset;
        /// }
        ///
        /// public virtual double OffsetRangePositive(double expected, double mean, double stddev)
        /// {
        ///     return (expected + mean) + offset;
        /// }
        ///
        /// OffsetRangeNegative and OffsetRangePositive calls the GetPercentVariationWithinLimit(double expectedVal) to calcuate "percentVariation"
        /// number to use.  Default of this is just return the parameter value defined in the constructor.
        ///
        /// public virtual double GetPercentVariationWithinLimit(double expectedVal)
        /// {
        ///     return this.QTMHighPercentVariation;
        /// }
        ///
        /// 3. Pad non-measurement limits from the Pimary Measurements: If more than one Measurement
        /// parameters and one of them is the Master Measurement and the rest of
        /// measurements that matter can be padded from the measurement as well as their statistic limits:
        /// [TestParameter(Name = "TXIQGainImbalanceUpperLimit", Units = "dB", DefaultValue = "inf", LimitBuilder = "3.5", SiteParameter = false,
        /// Configurable = true, ValidationStyle = ValidationStyle.DefinedList, NumberFormatInfo = NumberFormat.FloatingPoint,
        /// RequiredInDataContainer = false,
        /// Description = "High limit for TX channel 220 EVM (this is a low band channel)", SpecGroup = SpecGroup.Upper,
        /// WCDMAExpectedValue=300, QTMLowPercentVariation=1,QTMHighPercentVariation=1,QTMHighOffset=0.1)]
        /// [TestParameter(Name = "TXIQGainImbalanceLowerLimit", Units = "dB", DefaultValue = "-inf", LimitBuilder = "-3.5", SiteParameter = false,
        ///  Configurable = true, ValidationStyle = ValidationStyle.DefinedList, NumberFormatInfo = NumberFormat.FloatingPoint,
        /// RequiredInDataContainer = false,
        /// Description = "High limit for TX channel 220 EVM (this is a low band channel)", SpecGroup = SpecGroup.Lower,
        /// WCDMAExpectedValue=300, QTMLowPercentVariation=1,QTMHighPercentVariation=1,QTMHighOffset=0.1)]
        ///  [TestParameter(Name = "TXIQGainImbalanceUpperStatDelta", Units = "dB", DefaultValue = "0.1", LimitBuilder = "0.004", SiteParameter = false,
        ///  Configurable = true, ValidationStyle = ValidationStyle.DefinedList, NumberFormatInfo = NumberFormat.FloatingPoint,
        /// RequiredInDataContainer = false,
        /// Description = "High limit for TX channel 220 EVM (this is a low band channel)", SpecGroup = SpecGroup.StatUpper,
        ///  WCDMAExpectedValue = 300, QTMLowPercentVariation = 1, QTMHighPercentVariation = 1, QTMHighOffset = 0.01)]
        ///  [TestParameter(Name = "TXIQGainImbalanceLowerStatDelta", Units = "dB", DefaultValue = "-0.1", LimitBuilder = "-0.004", SiteParameter = false,
        ///  Configurable = true, ValidationStyle = ValidationStyle.DefinedList, NumberFormatInfo = NumberFormat.FloatingPoint,
        /// RequiredInDataContainer = false,
        /// Description = "High limit for TX channel 220 EVM (this is a low band channel)", SpecGroup = SpecGroup.StatLower,
        /// WCDMAExpectedValue=300, QTMLowPercentVariation=1,QTMHighPercentVariation=1,QTMHighOffset=0.1)]
        /// dBm
        /// [TestParameter(Name = "TXCarrierPower", Units = "dBm", DefaultValue = "inf", LimitBuilder = "0.2", SiteParameter = false,
        /// Configurable = true, ValidationStyle = ValidationStyle.DefinedList, NumberFormatInfo = NumberFormat.FloatingPoint,
        /// RequiredInDataContainer = true, Description = "Carrier Power in dB, per 3GPP specs (tolerance is +/- 0.2dB)",
        /// TriggerGroup = "AutoBuildTrigger", SpecGroup = SpecGroup.PrimaryMeasurement,
        /// WCDMAExpectedValue=21.0, QTMLowPercentVariation=0,QTMHighPercentVariation=0.01428571428,QTMLowOffset=-0.2,QTMHighOffset=0.2)]
        ///
        /// [TestParameter(Name = "TXCarrierPowerLowerStatDelta", Units = "dBm", DefaultValue = "inf", LimitBuilder = "0.2", SiteParameter = false,
        /// Configurable = true, ValidationStyle = ValidationStyle.DefinedList, NumberFormatInfo = NumberFormat.FloatingPoint,
        /// RequiredInDataContainer = true, Description = "Carrier Power in dB, per 3GPP specs (tolerance is +/- 0.2dB)",
        /// TriggerGroup = "AutoBuildTrigger", SpecGroup = SpecGroup.PaddedMeasurements, PaddingTriggerGroup = "PaddingTrigger",
        /// WCDMAExpectedValue=21.0, QTMLowPercentVariation=0.002,QTMHighPercentVariation=0.002,QTMLowOffset=-0.2,QTMHighOffset=0.2)]
        /// [TestParameter(Name = "TXCarrierPowerUpperStatDelta", Units = "dBm", DefaultValue = "inf", LimitBuilder = "0.2", SiteParameter = false,
        /// Configurable = true, ValidationStyle = ValidationStyle.DefinedList, NumberFormatInfo = NumberFormat.FloatingPoint,
        /// RequiredInDataContainer = true, Description = "Carrier Power in dB, per 3GPP specs (tolerance is +/- 0.2dB)",
        /// TriggerGroup = "AutoBuildTrigger", SpecGroup = SpecGroup.PaddedMeasurements, PaddingTriggerGroup = "PaddingTrigger",
        /// WCDMAExpectedValue=26, QTMLowPercentVariation=0.002,QTMHighPercentVariation=0.002,QTMLowOffset=-0.2,QTMHighOffset=0.2)]
        /// 4. To specify if a test limits should be updated or not with the newly calcualted X-bar limits,
        /// AutoBuildOptions attribute of TestParameter attribute can be used
        ///  [TestParameter(Name = "UnmodulatedPowerUpperLimit", Units = "dBm", DefaultValue = "inf", SiteParameter = false,
        /// Configurable = true, ValidationStyle = ValidationStyle.DefinedList, NumberFormatInfo = NumberFormat.FloatingPoint,
        /// RequiredInDataContainer = true, Description = "Upper Limit for Unmodulated Power",
        /// TriggerGroup = "AutoBuildTrigger", AutoBuildOptions=AutoBuildOptionsEnum.DoNotUpdateSpec, SpecGroup = SpecGroup.Upper,
        /// WCDMAExpectedValue=-20.0, QTMLowPercentVariation=0.00,QTMHighPercentVariation=0.00,QTMLowOffset=-2.0,QTMHighOffset=2.0)]
        /// </summary>
        protected override void AutoBuildTestSpecLimits()
        {
            base.AutoBuildTestSpecLimits();
        }

        /// <summary>
        /// Override to disable parameters that are not meaningful in the current testing mode.
        /// </summary>
        protected override void DisableParametersNotBeingUsed()
        {
            base.DisableParametersNotBeingUsed();
        }
    }
}
