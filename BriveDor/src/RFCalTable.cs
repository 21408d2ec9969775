/*
 * Keeps an in-memory CSV loss table of RF calibration factors, with one row per product, band,
 * direction and channel, plus a DUT path column in the 5G format, and lets callers add, update,
 * read, save and load rows. LossFormat picks the column set in InitNewCalFile and the row shape
 * that StoreCalFactor and the lookups expect, so it should be set before the table is built or
 * reloaded. LoadRfCorrections is the main read path: it looks up a factor through
 * GetAllCalFactorForSpecifiedTechAndBandAndChannel, and when nothing matches it stores a default
 * row through BuildInitCalFactorForCurrentChannelAndSaveToCalFile and looks it up again. The other
 * getters scan the same rows by column name and return joined strings, doubles or single rows.
 */
using System;
using System.Collections.Generic;
using Pritatro.DraleBex.Conversions;
using Pritatro.NexTestEquipment.TestSet;
using System.IO;
using System.Linq;
using System.Reflection;
using ZendaZa;
using QualcommCommands;


namespace BriveDor
{
    public class RFCalTable
    {
        // maximum allowed differential of calibration factors:
        public double MAX_ALLOWED_CAL_FACTOR = 60 / 1;

        // min differential will cover max gain writes
        public double MIN_ALLOWED_CAL_FACTOR = -65 / 1;

        /// <summary>
        /// Replaced on each construction and each ReadCalFile; lookups enumerate it as SortedList
        /// rows keyed by header name, while updates write through Rows by index.
        /// </summary>
        private ICsvFile csvFile;

        /// <summary>
        /// Legacy means five columns and LossTable_5G means six, with a Diversity column holding
        /// the DUT path. StoreCalFactor treats only LossTable_5G as six-column, while the build and
        /// lookup methods treat every format other than Legacy as six-column.
        /// </summary>
        public LossTableFormat LossFormat;

        /// <summary>
        /// Log tag is the runtime type's full name, so a subclass logs under its own name.
        /// </summary>
        private string TAG { get { return this.GetType().FullName; } }

        //Default dut tx/rx path is given by us
        public string DefaultDutTxPath = "MainTx";

        /// <summary>
        /// Evaluates to the enum member name "Main" and is the path filled in for rows that are not
        /// uplink when no path is given.
        /// </summary>
        public string DefaultDutRxPath = RecommendedRadioAllocation.RfChainType.Main.ToString();
        
        public string CalFilePath = string.Empty;

        // constructor
        public RFCalTable()
        {
            // create an empty template
            InitNewCalFile();
        }

        // parameterized constructor
        public RFCalTable(LossTableFormat format)
        {
            // Set before InitNewCalFile runs, because that method reads it to choose the header
            // set.
            LossFormat = format;
            // create an empty template
            InitNewCalFile();
        }

        // create a new CSV file from the specified generic template
        public void InitNewCalFile()
        {
            // Discards any rows held so far, so the table starts with headers only.
            csvFile = Moto.NewCsvFile();

            // Only LossTable_5G gets the sixth Diversity header; every other format gets the five
            // legacy headers.
            if (LossFormat == LossTableFormat.LossTable_5G)
            {
                csvFile.Headers = new List<string>(new string[] { "product", "band", "type", "channel", "calValue", "Diversity" });
            }
            else
                csvFile.Headers = new List<string>(new string[] { "product", "band", "type", "channel", "calValue" });
        }

        // add a given loss value to the loss table
        // calFactor is in the format = product,
        // calFactor = product, band, Downlink/Uplink, channel, calvalue
        public void StoreCalFactor(string calFactor)
        {
            //Example of calFactor : S68_P65D_V1,WCDMA_2_V,Uplink,9400,23.7,SiG_Path

            Moto.Log.Debug(MethodInfo.GetCurrentMethod().Name, String.Format("Loss table format:{0},Stored CalFactor: {1}", LossFormat, calFactor));

            if (LossFormat == LossTableFormat.LossTable_5G)
            {
                // Only an input that is exactly NaN, ignoring case, is rejected here.
                if (calFactor.Equals("NaN", System.StringComparison.OrdinalIgnoreCase))
                {
                    string msg1 = string.Format("Current calFactor {0} is is invalid.",calFactor);
                    Moto.Log.Error(TAG, msg1);
                    throw new Exception(msg1);
                }

                bool calFactorFound = false;

                int lineFound = 0;
                List<string> newFactors = new List<string>();

                // Fields 0 to 3 are read right away and field 5 after padding, so an input with
                // fewer than five fields fails with an index exception.
                newFactors = calFactor.Split(',').ToList();

                var inputProduct = newFactors[0];
                var inputBand = newFactors[1];
                var inputType = newFactors[2];
                var inputChannel = newFactors[3];

                // A legacy five-field value such as S68_P65D_V1,WCDMA_2_V,Uplink,9400,23.7 gets
                // MainTx appended because its type equals the Uplink name; any other type,
                // Downlink included, gets DefaultDutRxPath.
                if (newFactors.Count == 5)
                { 
                    var msg = string.Format("Pass-in cal factor is legacy, but loss table format is 5G loss table, append default DUT Tx/Rx Path.");
                    Moto.Log.Debug(TAG, msg);

                    if (inputType == ZendaZa.RfDirection.Uplink.ToString())
                    {
                        newFactors.Add(DefaultDutTxPath);
                    }
                    else
                    {
                        newFactors.Add(DefaultDutRxPath);
                    }
                }

                // The sixth field is the Diversity match key; fields past the sixth are kept on a
                // new row but are not matched.
                var diversity = newFactors[5];

                // lineFound counts the rows visited, so when the loop breaks it holds the index in
                // Rows of the matched row.
                foreach (SortedList<string, string> line in csvFile)
                {
                    if (line["product"].Equals(inputProduct) &&
                        line["band"].Equals(inputBand) &&
                        line["type"].Equals(inputType) &&
                        line["channel"].Equals(inputChannel) &&
                        line["Diversity"].Equals(diversity))
                    {
                        calFactorFound = true;                                          

                        // Limits are checked on updates only and are inclusive: 61 throws, while
                        // 60 and -65 pass. Only column 4, calValue, is overwritten, and the first
                        // match ends the loop.
                        if (Convert.ToDouble(newFactors[4]) > MAX_ALLOWED_CAL_FACTOR ||
                           Convert.ToDouble(newFactors[4]) < MIN_ALLOWED_CAL_FACTOR)
                        {
                            string msg = String.Format("Current calFactor {0} is out of allowed limit MIN_ALLOWED_CAL_FACTOR ~ MAX_ALLOWED_CAL_FACTOR): {1}~{2}",
                                                newFactors[4], MIN_ALLOWED_CAL_FACTOR, MAX_ALLOWED_CAL_FACTOR);
                            Moto.Log.Error(TAG, msg);

                            throw new Exception(msg);
                        }
                        else
                        {
                            csvFile.Rows[lineFound][4] = newFactors[4];
                            break;
                        }
                    }

                    lineFound += 1;
                }

                // With no match, the fields, including any appended default path, become a new row
                // as given, and the limit check does not run.
                if (!calFactorFound)
                {
                    List<string> calFactorToStore = new List<string>(newFactors);
                    csvFile.Rows.Add(calFactorToStore);
                }
            }
            else
            {
                // The legacy branch follows the same flow with four key columns and no Diversity
                // column. Extra fields are not trimmed, so a six-field input adds a six-field row.
                if (calFactor.Equals("NaN", System.StringComparison.OrdinalIgnoreCase))
                {
                    string msg1 = string.Format("Current calFactor {0} is is invalid.", calFactor);
                    Moto.Log.Error(TAG, msg1);
                    throw new Exception(msg1);
                }

                bool calFactorFound = false;

                int lineFound = 0;
                string[] newFactors = null;

                newFactors = calFactor.Split(',');

                var inputProduct = newFactors[0];
                var inputBand = newFactors[1];
                var inputType = newFactors[2];
                var inputChannel = newFactors[3];

                foreach (SortedList<string, string> line in csvFile)
                {
                    if (line["product"].Equals(inputProduct) &&
                        line["band"].Equals(inputBand) &&
                        line["type"].Equals(inputType) &&
                        line["channel"].Equals(inputChannel))
                    {
                        calFactorFound = true;

                        if (Convert.ToDouble(newFactors[4]) > MAX_ALLOWED_CAL_FACTOR ||
                           Convert.ToDouble(newFactors[4]) < MIN_ALLOWED_CAL_FACTOR)
                        {
                            string msg = String.Format("Current calFactor {0} is out of allowed limit MIN_ALLOWED_CAL_FACTOR ~ MAX_ALLOWED_CAL_FACTOR): {1}~{2}",
                                                newFactors[4], MIN_ALLOWED_CAL_FACTOR, MAX_ALLOWED_CAL_FACTOR);
                            Moto.Log.Error(TAG, msg);

                            throw new Exception(msg);
                        }
                        else
                        {
                            csvFile.Rows[lineFound][4] = newFactors[4];
                            break;
                        }
                    }

                    lineFound += 1;
                }

                if (!calFactorFound)
                {
                    List<string> calFactorToStore = new List<string>(calFactor.Split(','));
                    csvFile.Rows.Add(calFactorToStore);
                }
            }
        }

        // write the file
        public void WriteCalFile(string calFile)
        {
            // Saves only what is held in memory; StoreCalFactor and the default-building method
            // change only memory, so this call is what persists them.
            csvFile.SaveFile(calFile, true);
        }

        // read the file
        public void ReadCalFile(string calFile)
        {
            //reinitial the template
            InitNewCalFile();
            // Headers are reset first so they match the current LossFormat before the rows are
            // loaded.
            csvFile.LoadFile(calFile);
        }

        // try to retrieve the only interested cal factor
        public double LoadRfCorrections(string model, string technology, string band, string rfPath, ZendaZa.RfDirection rfDirection, int channel, string dutTxOrRxPath = null)
        {
            // In the 5G format a missing path defaults by direction: Downlink uses the Rx path and
            // any other direction uses the Tx path.
            if ((LossFormat == LossTableFormat.LossTable_5G) && (string.IsNullOrEmpty(dutTxOrRxPath)))
            {
                if (rfDirection == ZendaZa.RfDirection.Downlink)
                {
                    dutTxOrRxPath = DefaultDutRxPath;
                }
                else
                {
                    dutTxOrRxPath = DefaultDutTxPath;
                }
            }

            List<string> calToken = new List<string>();

            // Any exception from the first lookup leads to a default row being stored, including
            // an exception from a table whose width does not fit the format.
            try
            {
                // The direction is converted to its name and parsed back to the same enum value,
                // and the channel is passed as decimal text so it compares against the channel
                // column.
                calToken = GetAllCalFactorForSpecifiedTechAndBandAndChannel(model, technology.ToString(), band, (ZendaZa.RfDirection)Enum.Parse(typeof(ZendaZa.RfDirection), rfDirection.ToString()), string.Format("{0}", channel), dutTxOrRxPath);
            }
            catch (Exception e)
            {
                //[Design]: If no cal factor available in the loss table, build init cal factor to set up connection.
                double defaultTxCalFactor = -30;
                // Both defaults are -30; only the one that fits rfDirection is stored, and only
                // for Downlink or Uplink.
                double defaultRxCalFactor = -30;

                Moto.Log.Error(TAG, e.Message);
                Moto.Log.Info(TAG, "No cal factor available in cal file, build default cal factor to set up connection. " + "defaultTxCalFactor:" + defaultTxCalFactor + ",defaultRxCalFactor:" + defaultRxCalFactor);

                // Adds or updates the row in the in-memory table only; WriteCalFile must be called
                // to save it.
                BuildInitCalFactorForCurrentChannelAndSaveToCalFile(model, technology, band, channel, rfDirection, defaultTxCalFactor, defaultRxCalFactor, dutTxOrRxPath);
            }

            //reget the cal factor and print cal information to log file
            calToken.Clear();
            // The second lookup runs outside the try, so if the stored row still does not match,
            // the exception reaches the caller.
            calToken = GetAllCalFactorForSpecifiedTechAndBandAndChannel(model, technology.ToString(), band, (ZendaZa.RfDirection)Enum.Parse(typeof(ZendaZa.RfDirection), rfDirection.ToString()), string.Format("{0}", channel), dutTxOrRxPath);

            // Tokens have the form frequency,calValue. The second field of the first token is
            // returned, so a token F,23.7 yields 23.7.
            foreach (string perFreqCal in calToken)
            {
                Moto.Log.Info(TAG, "Loaded cal factors from cal table for " + band + " " + channel + " is " + perFreqCal);
            }

            //get the first cal factor
            double calfactorexpect = Convert.ToDouble(calToken[0].Split(',')[1]);
            Moto.Log.Info(TAG, "First loaded cal factor is " + calfactorexpect);

            return calfactorexpect;
            }


        //[Design]:[Build initial cal factor for current channel and save.]
        //[Param]:[strModel        -current DUT], 
        //		[technology      -current tech], 
        //		[band            -current band], 
        //		[channel         -current channel], 
        //		[rfDirection     -downlink or uplink direction]
        //		[defaultTxCalFactor -build default Tx cal factor for current DUT],
        //		[defaultRxCalFactor -build default Rx cal factor for current DUT],
        //[Output]:[Build initial cal factor for current channel in cal file and save]

        public void BuildInitCalFactorForCurrentChannelAndSaveToCalFile(string strModel, string technology, string band, int channel, ZendaZa.RfDirection rfDirection, double defaultTxCalFactor, double defaultRxCalFactor, string dutTxOrRxPath = null)
        {
            // Builds one row string per direction and hands it to StoreCalFactor, which updates a
            // matching row or appends a new one.
            Moto.Log.Info(MethodInfo.GetCurrentMethod().Name, "Cal factor not found in loss table, Start build initial cal factor...");

            // Only the Legacy (8960) format writes a five-field row. Every other format gets a six-field row
            // with a DUT path.
            if (LossFormat == LossTableFormat.Legacy)
            {
                // Legacy rows are product,band,direction,channel,value with the value formatted to
                // two decimals, so -30 becomes -30.00. The technology argument is not part of the
                // row, and directions other than Downlink and Uplink store nothing.
                if (rfDirection == ZendaZa.RfDirection.Downlink)
                {
                    Moto.Log.Info(TAG, strModel + "," + band + "," + rfDirection.ToString() + "," + channel + ","
                        + String.Format("{0:0.00}", defaultRxCalFactor));
                    this.StoreCalFactor(strModel + "," + band + "," + rfDirection.ToString() + "," + channel + ","
                        + String.Format("{0:0.00}", defaultRxCalFactor)
                        );
                }
                else if (rfDirection == ZendaZa.RfDirection.Uplink)
                {
                    Moto.Log.Info(TAG, strModel + "," + band + ",Uplink," + channel + ","
                        + String.Format("{0:0.00}", defaultTxCalFactor));
                    this.StoreCalFactor(strModel + "," + band + ",Uplink," + channel + ","
                        + String.Format("{0:0.00}", defaultTxCalFactor)
                        );
                }
            }
            else 
            {
                // Path defaulting mirrors LoadRfCorrections but applies to every non-Legacy
                // format, not only LossTable_5G.
                if (string.IsNullOrEmpty(dutTxOrRxPath))
                {
                    if (rfDirection == ZendaZa.RfDirection.Downlink)
                    {
                        dutTxOrRxPath = DefaultDutRxPath;
                    }
                    else
                    {
                        dutTxOrRxPath = DefaultDutTxPath;
                    }
                }

                if (rfDirection == ZendaZa.RfDirection.Downlink)
                {
                    // For Downlink with the default path this yields
                    // model,band,Downlink,channel,-30.00,Main, which StoreCalFactor matches on all
                    // five key columns.
                    string rowValue = strModel + "," + band + "," + rfDirection.ToString() + "," + channel + ","
                        + String.Format("{0:0.00}", defaultRxCalFactor) + "," + dutTxOrRxPath;

                    Moto.Log.Info(TAG, rowValue);
                    this.StoreCalFactor(rowValue);
                }
                else if (rfDirection == ZendaZa.RfDirection.Uplink)
                {
                    string rowValue = strModel + "," + band + "," + rfDirection.ToString() + "," + channel + ","
                        + String.Format("{0:0.00}", defaultTxCalFactor) + "," + dutTxOrRxPath;

                    Moto.Log.Info(TAG, rowValue);
                    this.StoreCalFactor(rowValue);
                }
            }

            Moto.Log.Info(TAG, "End method "+ MethodInfo.GetCurrentMethod().Name);
        }


        public List<string> GetAllCalFactorForSpecifiedTechAndBandAndChannel(string product, string technology, string band, ZendaZa.RfDirection rfDirection, string channel, string dutTxOrRxPath = null)
        {
            string METHOD_NAME = MethodInfo.GetCurrentMethod().Name;

            Moto.Log.Info(METHOD_NAME, "Loss table format is " + this.LossFormat.ToString());

            // The same direction-based path default as in LoadRfCorrections, so both methods
            // resolve the Diversity key the same way.
            if ((LossFormat == LossTableFormat.LossTable_5G) && (string.IsNullOrEmpty(dutTxOrRxPath)))
            {
                if (rfDirection == ZendaZa.RfDirection.Downlink)
                {
                    dutTxOrRxPath = DefaultDutRxPath;
                }
                else
                {
                    dutTxOrRxPath = DefaultDutTxPath;
                }
            }

            List<string> calToken = new List<string>();
            string channelFreq = string.Empty;
            String specLoss = string.Empty;
            string error = string.Empty;

            Moto.Log.Info(METHOD_NAME, String.Format("Get CalFactor For Specified Tech And Band And Channel: product {0}, technology {1} ,band {2} and rfDirection {3} with Dut Tx/Rx Path {4} for channel {5} ", product, technology, band, rfDirection, dutTxOrRxPath, channel));

            // Legacy matching uses four key columns, and the 5G branch adds Diversity. Channel is
            // compared as text, so 9400 and 09400 do not match.
            if (LossFormat == LossTableFormat.Legacy)
            {
                foreach (SortedList<string, string> line in csvFile)
                {
                    // In Legacy format every row must have exactly five columns; the first row of
                    // another width throws instead of being skipped.
                    if (line.Count == 5)
                    {
                        if (line["product"] == product && line["band"] == band && line["type"] == rfDirection.ToString()
                     && channel == line["channel"])
                        {

                            specLoss = line["calValue"];
                            // The frequency comes from the conversion helper; its error text is
                            // only logged, and the token is still added.
                            channelFreq = Conversion.ChannelToFrequency(technology, band, Convert.ToInt32(line["channel"]), rfDirection, out error).ToString();

                            if (error != string.Empty)
                            {
                                Moto.Log.Error("GetDefaultCalFactorForSpecifiedChannel", error);
                            }

                            // Each matching row adds one frequency,calValue token, so duplicate
                            // rows for the same key each add one.
                            calToken.Add(channelFreq + "," + specLoss);
                        }
                    }
                    else
                    {
                        error = "Loss table should be legacy loss table but actually is not legacy loss table.";
                        throw new Exception(error);
                    }
                }
            }
            else
            {
                foreach (SortedList<string, string> line in csvFile)
                {
                    // In non-Legacy formats every row must have exactly six columns; any other
                    // width throws.
                    if (line.Count == 6)
                    {
                        if (line["product"] == product && line["band"] == band && line["type"] == rfDirection.ToString()
                        && line["Diversity"] == dutTxOrRxPath.ToString() && channel == line["channel"])
                        {
                            specLoss = line["calValue"];
                            channelFreq = Conversion.ChannelToFrequency(technology, band, Convert.ToInt32(line["channel"]), rfDirection, out error).ToString();

                            if (error != string.Empty)
                            {
                                Moto.Log.Error("GetDefaultCalFactorForSpecifiedChannel", error);
                            }

                            calToken.Add(channelFreq + "," + specLoss);
                        }
                    }
                    else
                    {
                        error = "Loss table should be 5G loss table but actually is not 5G loss table.";
                        throw new Exception(error);
                    }
                }
            }          

            // An empty result throws, and LoadRfCorrections relies on this to trigger building a
            // default row.
            if (calToken.Count == 0)
            {
                error = "Device cal factor not found in loss file, will build default cal factor for this device:" + product;
                throw new Exception(error);
            }

            return calToken;
        }

        //get the CalFactor for both WCDMA rfDirection & write the value
        public void GetWCDMACalFactor(string product, string technology, string band, ref string SFR, ref string SGA)
        {           
            // Matches on product and band only, across every channel and both directions, and
            // appends rows in table order.
            double freq;
            double calFactor;
            String error;

            //get the rfDirection and value according the product & band
            foreach (SortedList<string, string> line in csvFile)
            {
                if (line["product"] == product && line["band"] == band)
                {
                    // The channel column is parsed as a number and truncated to int before
                    // conversion. The frequency is then multiplied by 1,000,000 and written with
                    // no decimals.
                    freq = Double.Parse(line["channel"]);
                    calFactor = Double.Parse(line["calValue"]);

                    if (line["type"] == "Downlink")
                    {
                        freq = Conversion.ChannelToFrequency(technology, band, (int)freq, ZendaZa.RfDirection.Downlink, out error) * 1000000;
                    }
                    else
                    {
                        freq = Conversion.ChannelToFrequency(technology, band, (int)freq, ZendaZa.RfDirection.Uplink, out error) * 1000000;
                    }

                    //the first loss value addition
                    if (SFR == "")
                    {
                        // SFR and SGA are parallel lists. An empty SFR on entry starts a new list;
                        // otherwise values are appended to whatever the caller passed in.
                        SFR = String.Format("{0:0}", freq);
                        SGA = calFactor.ToString();
                    }
                    else
                    {
                        SFR = SFR + "," + String.Format("{0:0}", freq);
                        SGA = SGA + "," + calFactor.ToString();
                    }
                }
            }

            // Throws InvalidDataException only when no row matched and the caller passed an empty
            // SFR.
            if (SFR == "")
            {
                throw new InvalidDataException(String.Format("Cal File exists, but it does not contain any factor for {0}: {1}", product, band));
            }
        }

        // get the channels (in a comma delim string) and corresponding loss values (in a comma delim string)
        // for CMW you need a positive loss, for 8960 you need a negative loss
        public void GetCalFactor(string product, string technology, string band, string rfDirection, ref string channels, ref string lossValues, bool returnPositiveLossValue = true, bool throwExcpetionIfNotExist = false)
        {
            string channel;
            string value;

            // Channels and loss values are built as parallel comma lists, in table order, for
            // every row matching product, band and direction text.
            foreach (SortedList<string, string> line in csvFile)
            {
                if (line["product"] == product
                    && line["band"] == band
                    && line["type"] == rfDirection)
                {
                    //get the channel
                    channel = line["channel"];

                    // Positive mode negates the stored value, so -23.7 becomes 23.7 and 5 becomes
                    // -5.
                    if (returnPositiveLossValue)
                    {
                        value = line["calValue"];
                        value = (0 - Convert.ToDouble(value)).ToString();
                    }
                    else
                    {
                        value = line["calValue"];
                    }

                    //add the channel string
                    if (channels == "")
                    {
                        // An empty channels string on entry starts new lists; otherwise entries
                        // are appended to the caller's text.
                        channels = channel;
                        lossValues = value;
                    }
                    else
                    {
                        channels = channels + "," + channel;
                        lossValues = lossValues + "," + value;
                    }
                }
            }

            // When nothing matched, this throws only if asked to; otherwise it logs and leaves
            // both strings as they were passed.
            if (channels == "")
            {
                string msg = String.Format("Cal File exists, but it does not contain any factor for {0} {1} {2}", product, band, rfDirection);

                if (throwExcpetionIfNotExist)
                {
                    throw new InvalidDataException(msg);
                }
                else
                    Moto.Log.Error(TAG, msg);
            }
        }

        public void GetWCDMACalFactor(string product, string technology, string band, int Channel, ref double UplinkCal, ref double DownlinkCal)
        {
            // Both outputs start at -20. Each row matching product, band, channel and direction
            // overwrites the matching output, so the last match in table order wins and a missing
            // direction keeps -20.
            UplinkCal = -20; DownlinkCal = -20;

            foreach (SortedList<string, string> line in csvFile)
            {
                double CalculatedCal;

                // int.Parse runs only after product and band match, so a matching row whose
                // channel is not an integer throws.
                if ((line["product"] == product) && (line["band"] == band) && (int.Parse(line["channel"]) == Channel) && (line["type"] == "Downlink"))
                {
                    CalculatedCal = double.Parse(line["calValue"]);
                    DownlinkCal = CalculatedCal;
                }

                if ((line["product"] == product) && (line["band"] == band) && (int.Parse(line["channel"]) == Channel) && (line["type"] == "Uplink"))
                {
                    CalculatedCal = double.Parse(line["calValue"]);
                    UplinkCal = CalculatedCal;
                }
            }
        }

        public void GetCalFactor(string product, string technology, string band, int Channel, string direction, ref double Cal)
        {
            //default Cal = -20
            Cal = -20;

            foreach (SortedList<string, string> line in csvFile)
            {
                double CalculatedCal;

                if ((line["product"] == product) && (line["band"] == band) && (int.Parse(line["channel"]) == Channel) && (line["type"] == direction))
                {
                    CalculatedCal = double.Parse(line["calValue"]);
                    Cal = CalculatedCal;
                }
            }
        }

        /// <summary>
        /// Builds frequency,value tokens that all carry the given defaultCalFactor. It takes the
        /// rows of the table's first product; the product argument is only logged and compared with
        /// nothing.
        /// </summary>
        private List<string> GetDefaultCalFactor(string product, string technology, string band, ZendaZa.RfDirection rfDirection, string defaultCalFactor)
        {
            Moto.Log.Info(TAG, String.Format("GetDefaultCalFactor: product {0}, technology {1} ,band {2} and rfDirection {3} with defaultCalFactor {4} ", product, technology, band, rfDirection, defaultCalFactor));

            // Needs at least one row; column 0 is product under both header sets.
            string aProduct = (csvFile.Rows[0])[0]; //Note: reference of a single product.
            List<string> calToken = new List<string>();
            string tempFreq = string.Empty;
            String tempCalFactor = string.Empty;
            string error = string.Empty;

            string tempBand = string.Empty;

            //For GPS/WLAN, Band is not set in Test Configuration.
            //GPS Band:WLAN24,WLAN5
            //For GPS.
            if (technology.Contains("WLAN_80211_5G") || band.Contains("WLAN_80211_5G"))
            {
                tempBand = "WLAN5";
            }
            else if (technology.Contains("WLAN_80211_2_4G") || band.Contains("WLAN_80211_2_4G"))
            {
                tempBand = "WLAN24";
            }
            else if (technology.Contains("GPS"))
            {
                tempBand = "GPS";
            }
            else
            {
                tempBand = band;
            }

            Moto.Log.Info(TAG, String.Format("GetAllCalFactorForSpecifiedTechAndBand: product {0}, technology {1} ,band {2} and rfDirection {3}", product, technology, band, rfDirection));

            foreach (SortedList<string, string> line in csvFile)
            {
                if (line["product"] == aProduct)
                {
                    // For GPS and WLAN the stored channel text is used as the frequency and
                    // direction is ignored; other bands must match band and direction and have
                    // their channel converted.
                    if (tempBand.Contains("GPS") && (line["band"] == tempBand)) //GPS
                    {
                        tempFreq = line["channel"];
                        tempCalFactor = defaultCalFactor;
                        calToken.Add(tempFreq + "," + tempCalFactor);

                    }
                    else if (tempBand.Contains("WLAN") && (line["band"] == tempBand)) //WLAN
                    {
                        tempFreq = line["channel"];
                        tempCalFactor = defaultCalFactor;
                        calToken.Add(tempFreq + "," + tempCalFactor);
                    }
                    else if (line["band"] == band && line["type"] == rfDirection.ToString())
                    {
                        tempCalFactor = defaultCalFactor;
                        tempFreq = Conversion.ChannelToFrequency(technology, band, Convert.ToInt32(line["channel"]), rfDirection, out error).ToString();
                        calToken.Add(tempFreq + "," + tempCalFactor);
                    }
                }
            }

            // When no row is found, GPS, WLAN24 and WLAN5 each get one fixed frequency; any other
            // band leaves the list empty and only logs.
            if (calToken.Count == 0)
            {
                Moto.Log.Info(TAG, String.Format("Not found Cal Factor for product {0}, technology {1} ,band {2} and rfDirection {3} base on existing 1st product {4} in Cal file.Given a default value manually...", 
                    product, technology, band, rfDirection, aProduct));

                //Search CalFactor with the same product,type and band. If not found,then maunally given a default value for this.
                if (tempBand.Contains("GPS"))
                {
                    tempFreq = 1575420000.ToString();
                    tempCalFactor = defaultCalFactor;
                    calToken.Add(tempFreq + "," + tempCalFactor);
                }
                else if (tempBand == "WLAN24")
                {
                    tempFreq = 2412.ToString();
                    tempCalFactor = defaultCalFactor;
                    calToken.Add(tempFreq + "," + tempCalFactor);
                }
                else if (tempBand == "WLAN5")
                {
                    tempFreq = 5825.ToString();
                    tempCalFactor = defaultCalFactor;
                    calToken.Add(tempFreq + "," + tempCalFactor);

                }
                else
                {
                    Moto.Log.Error(TAG, String.Format("product {0}, technology {1} ,band {2} and rfDirection {3} can't be identifed, can't be given a default value.", product, technology, band, rfDirection));
                }

                Moto.Log.Info(TAG, String.Format("Manually given vaule: freq-{0},calFactor-{1}", tempFreq, tempCalFactor));

            }
            return calToken;
        }

        public string Convert8960CalFactorToCMWCalFactor(string calFactor)
        {
            // For 8960 the calibration factors are expected to be a negative value in dB. Any positive values need to be turned negative.
            // For CMW500 the calibration factors are expected to be a positive value in dB. Any negative values need to be turned positive.
            double loss = System.Convert.ToDouble(calFactor);

            // Flips the sign as text: -23.5 gives 23.5 and 23.5 gives -23.5. The positive branch
            // prefixes the caller's original text, so 0 becomes -0.
            if (loss < 0)
            {
                // Convert negative to positive
                return Math.Abs(loss).ToString();
            }
            else
            {
                // Convert positive to negative
                return "-" + calFactor;
            }
        }

        /// <summary>
        /// Numeric twin of the string overload: negative values become their absolute value and the
        /// rest are negated through a string round trip, so 23.5 gives -23.5.
        /// </summary>
        public double Convert8960CalFactorToCMWCalFactor(double calFactor)
        {
            // For 8960 the calibration factors are expected to be a negative value in dB. Any positive values need to be turned negative.
            // For CMW500 the calibration factors are expected to be a positive value in dB. Any negative values need to be turned positive.

            if (calFactor < 0)
            {
                // Convert negative to positive
                return Math.Abs(calFactor);
            }
            else
            {
                // Convert positive to negative
                return double.Parse("-" + calFactor.ToString());
            }
        }

        public void GetGPSCalFactor(string product, ref double freq, ref double calFactor)
        {
            // Uses the first row of the product whose band is the literal GPS; that row's channel
            // column supplies the frequency.
            SortedList<string, string> calFactorLine = GetFactorLine(product, "GPS");
            freq = double.Parse(calFactorLine["channel"]);
            calFactor = double.Parse(calFactorLine["calValue"]);
        }

        public void GetWLANCalFactor(string product, string band, double freq, ref double calFactor)
        {
            // Needs a row whose channel parses to exactly freq; if none exists, GetFactorLine
            // throws InvalidDataException.
            SortedList<string, string> calFactorLine = GetFactorLine(product, band, freq);
            calFactor = double.Parse(calFactorLine["calValue"]);
        }
        private SortedList<string, string> GetFactorLine(string product, string band)
        {
            // NaN stands for no frequency filter, so the first row matching product and band is
            // returned.
            return GetFactorLine(product, band, double.NaN);
        }

        private SortedList<string, string> GetFactorLine(string product, string band, double freq)
        {
            foreach (SortedList<string, string> line in csvFile)
            {
                if (line["product"] == product && line["band"] == band)
                {
                    // Channel text is parsed only for rows matching product and band when a
                    // frequency is given, and is compared for exact equality.
                    if (double.IsNaN(freq) || double.Parse(line["channel"]) == freq) // frequency compare if supplied
                    {
                        return (line);
                    }
                }
            }

            string error = String.Format("Cal File exists, but it does not contain factor for {0}: {1}", product, band);
            // The frequency is added to the message only when one was supplied.
            if (!double.IsNaN(freq))
            {
                error = error + " " + freq.ToString();
            }
            throw new InvalidDataException(error);
        }
    }
}
