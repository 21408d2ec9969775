/*
 * Uploads one device's barometer calibration result to the EMS server as a form-encoded POST, but
 * only when the logged-in user name appears in the configured upload account setting. TestRun
 * collects the track ID, the station type and code, the readings cached under the
 * BaroMeter_Calibration class name, and the device identifiers, then passes them to
 * UploadTestResult. That method builds the body with BuildRequest, sends it through
 * ProcessPostRequest, and reads the reply with ParseResponse, sending again while the reply lacks
 * the OK status line. Exceptions raised after the login check are logged and make the step Failed.
 */
using ZendaZa;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using NetworkInterfaceType = System.Net.NetworkInformation.NetworkInterfaceType;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using System.Diagnostics;
using System.IO;
using System.Data;
using System.Xml.XPath;
using System.IO.Ports;

namespace BriveDor
{
	public class BaroMeter_UploadTestResultToEMS : RfTest
	{
		protected string TAG => this.GetType().FullName;

		protected override StepResult TestRun(IDevice device, ICache cache)
		{
			string serverAdd = Torlalio.Web.Login.UserName;
			string accountAssigned = GetDefaultString(device, "UserAccountToUploadResultToEMS", "testuser");
			// This is a substring test on the configured value, so a setting listing several names
			// lets each of them upload. A user who is not listed makes the step Skipped rather
			// than Failed.
			if (accountAssigned.Contains(serverAdd))
			{
				Torlalio.Log.Info(TAG, "Login user name is " + serverAdd + ", will upload result to EMS");
			}
			else
			{
				return StepResult.Skipped;
			}
			// The status starts at -1, meaning failed, and only a confirmed upload sets it to 0.
			// An exception that jumps to the catch therefore always yields Failed.
			int UploadPassed = -1;
			try
			{
				string siteUrl = GetDefaultString(device, "EMS_Site_URL", "http://ems.example/consumer/upload");
				Torlalio.Log.Info(TAG,"siteUrl:"+siteUrl);

				string trackid = "";
				if (device.Data.ContainsKey(DeviceDataType.TrackId) && (device.Data[DeviceDataType.TrackId] != string.Empty))
				{
					trackid = device.Data[DeviceDataType.TrackId];
				}
				Torlalio.Log.Info(TAG,"trackid:"+trackid);

				// An empty or absent track ID aborts the upload. The exception is caught below, so
				// the step reports Failed.
				if (string.IsNullOrEmpty(trackid))
				{
					string error = "Device TrackID not read out, can't upload test result to EMS.";
					Torlalio.Log.Error(TAG, error);
					throw new Exception(error);
				}

				string stationtype = GetDefaultString(device, "StationType", "BAROCAL");
				// The use-case fallback runs only when the StationType setting comes back empty.
				// The default BAROCAL normally fills it.
				if (string.IsNullOrEmpty(stationtype))
				{
					UseCase option = cache.Read("FinalUseCase", UseCase.None);
					if (option == UseCase.CIT_Analyzer)
					{
						string temp = cache.Read("UserSelectedRecipeType",string.Empty);
						if (temp.Trim() != string.Empty)
						{
							// The recipe type must match a UseCase name exactly. If it does not,
							// Enum.Parse throws and the step fails. A parsed value is stored back
							// as FinalUseCase, so later reads of that key see the resolved case
							// instead of CIT_Analyzer.
							option = (UseCase)Enum.Parse(typeof(UseCase),temp);
							cache.Store("FinalUseCase", option);
						}
						else
						{
							option = UseCase.None;
							throw new Exception("Use Case is CIT_Analyzer, but User Selected Recipe Type is empty, can't start test!");
						}
					}
					if (option == UseCase.None)
					{
						throw new Exception("Use Case is None, can't start test!");
					}
					stationtype = option.ToString();
				}
				
				Torlalio.Log.Info(TAG, "stationtype:" + stationtype);

				string stationcode = GetDefaultString(device, "StationCode", "");
				if (string.IsNullOrEmpty(stationcode))
				{
					stationcode = Torlalio.Rsd.GetStationDescriptor().StationName;
				}
				Torlalio.Log.Info(TAG, "stationcode:" + stationcode);

				// The name is taken from the type, which gives "BaroMeter_Calibration". The cache
				// keys below are therefore "BaroMeter_Calibration_passfail" and similar.
				string testname = new BaroMeter_Calibration().GetType().Name;

				string passfail = "F";
				string testreading = "";
				string highlimit = "";
				string lowlimit = "";

				// If no result was cached, the default "F" makes the upload report a failing test.
				passfail = cache.Read(testname+"_passfail", "F");
				Torlalio.Log.Info(TAG, "passfail:" + passfail);

				testreading = cache.Read(testname+"_testreading","");
				Torlalio.Log.Info(TAG, "testreading:" + testreading);

				highlimit = cache.Read(testname+"_highlimit","");
				Torlalio.Log.Info(TAG, "highlimit:" + highlimit);

				lowlimit = cache.Read(testname+"_lowlimit","");
				Torlalio.Log.Info(TAG, "lowlimit:" + lowlimit);

				string failteststatus = "";
				string failreason = "";
				string testspecname = "";

				string imei = "";
				if (device.Data.ContainsKey(DeviceDataType.Imei) && (device.Data[DeviceDataType.Imei] != string.Empty))
				{
					imei = device.Data[DeviceDataType.Imei];
				}
				Torlalio.Log.Info(TAG, "imei:" + imei);

				string imei2 = "";
				if (device.Data.ContainsKey(DeviceDataType.Imei2) && (device.Data[DeviceDataType.Imei2] != string.Empty))
				{
					imei2 = device.Data[DeviceDataType.Imei2];
				}
				Torlalio.Log.Info(TAG, "imei2:" + imei2);

				string meid = "";
				if (device.Data.ContainsKey(DeviceDataType.Meid) && (device.Data[DeviceDataType.Meid] != string.Empty))
				{
					meid = device.Data[DeviceDataType.Meid];
				}
				Torlalio.Log.Info(TAG, "meid:" + meid);

				string starttime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
				string stoptime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

				// The retry count is added to the first attempt. A value of 3 allows up to four
				// sends, which is worked through in UploadTestResult's loop.
				int RetryTimes = GetDefault(device, "RetryTimesOnMESUploadFail", 3);
				int PostTimeOutInMilliSeconds = GetDefault(device, "PostTimeOutInMilliSeconds", 10000);

				string sErrorMessage = string.Empty;

				if (UploadTestResult(siteUrl,trackid, stationtype, stationcode, passfail, failteststatus,failreason, testname, testspecname, testreading, highlimit, lowlimit, imei, imei2, meid, starttime,stoptime, RetryTimes, out sErrorMessage, PostTimeOutInMilliSeconds))
				{
					UploadPassed = 0;
				}
				else
				{
					UploadPassed = -1;
				}
							
			}
			catch (Exception ex)
			{
				Torlalio.Log.Debug(TAG, " Exception found " + ex.Message + Environment.NewLine + ex.StackTrace);
				UploadPassed = -1;
			}
			if (UploadPassed == 0)
			{
				return StepResult.Passed;
			}
			else
			{
				return StepResult.Failed;
			}
		}

		/// <summary>
    /// MAC address of the Active Device host running test
    /// </summary>
    private string PCMacAddress
    {
        get
        {
            // PhysicalAddress.ToString yields bare hex digits. The regex cuts them into pairs, so
            // "001122AABBCC" becomes "00:11:22:AA:BB:CC". The host name is used when no usable
            // interface is found.
            PhysicalAddress mac = GetMacAddress();
            if (mac != null)
            {
                return string.Join(":",
                    Regex.Matches(mac.ToString(), ".{2}")
                        .OfType<Match>().Select(m => m.Value)
                        .ToArray()
                    );
            }
            return Dns.GetHostName();
        }
    }

    /// <summary>
    /// Find the first MAC Address of all active NIC's available in the host OS
    /// </summary>
    private PhysicalAddress GetMacAddress()
    {
        try
        {
            // Loopback and down interfaces are excluded. Sorting descending on the Ethernet test
            // puts Ethernet adapters first, because false sorts before true. Any exception is
            // swallowed and leads to null.
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up
                            && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .OrderByDescending(n => n.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                .Select(n => n.GetPhysicalAddress()).FirstOrDefault();
        }
        catch (Exception)
        {
        }

        return null;
    }

    /// <summary>
    /// Builds the POST body as name=value pairs joined by '&amp;', in a fixed field order. The
    /// values are inserted as given, with no URL encoding applied here. The symptom, item, spec and
    /// radio-address fields are always sent empty.
    /// </summary>
    private string BuildRequest(string trackid, string stationtype, string stationcode, string machineid, string passfail, string starttime, string endtime, string failteststatus, string failreason, string testname, string testspecname, string testreading, string highlimit, string lowlimit, string imei, string imei2, string meid)
    {
        StringBuilder request = new StringBuilder();

		request.AppendFormat("cmd={0}", "ADD_TEST");
		request.AppendFormat("&wip_no={0}", trackid);		
		// The station type is sent upper-cased, so "barocal" and "BAROCAL" reach the server the
		// same way.
		request.AppendFormat("&station_type={0}", stationtype.ToUpper());
		request.AppendFormat("&station_code={0}", stationcode);
		request.AppendFormat("&test_machine_id={0}", machineid);
		request.AppendFormat("&start_time={0}", starttime);
		request.AppendFormat("&stop_time={0}", endtime);
		
	
		// The comparison is case-sensitive. Only exactly "P" is reported as a pass (0), and any
		// other value, including "p" or an empty string, is reported as a fail (1).
		if (passfail.Equals("P"))
		{
			request.Append("&test_result=0");
		}
		else
		{
			request.Append("&test_result=1");
		}

		request.AppendFormat("&test_value={0}", testreading);
		request.AppendFormat("&upper_bound={0}", highlimit);
		request.AppendFormat("&low_bound={0}", lowlimit);
		
		request.AppendFormat("&symptom_code={0}","");
		request.AppendFormat("&symptom_msg={0}","");
		request.AppendFormat("&test_item_name={0}","");
		request.AppendFormat("&test_spec_name={0}","");
		request.AppendFormat("&imei={0}", imei);
		request.AppendFormat("&imei2={0}", imei2);
		request.AppendFormat("&meid={0}", meid);
		request.AppendFormat("&esn={0}","");
		request.AppendFormat("&msn={0}","");
		request.AppendFormat("&bt_addr={0}","");
		request.AppendFormat("&wifi_mac_addr1={0}","");
		request.AppendFormat("&wifi_mac_addr2={0}","");
		request.AppendFormat("&wifi_mac_addr3={0}","");
		request.AppendFormat("&wifi_mac_addr4={0}","");
		request.AppendFormat("&sim_lock_nkey={0}","");
		request.AppendFormat("&sim_lock_nskey={0}","");
		 Torlalio.Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name,request.ToString());

		return request.ToString();
    }

    /// <summary>
    /// Returns true only when the server answers with its OK status line and sfc_result equals "0".
    /// In every other case it returns false, and sErrorMessage carries the transport error, the
    /// parse error, or the server's sfc_error_msg. The machine ID is the MAC string from
    /// PCMacAddress, computed once per call.
    /// </summary>
    public bool UploadTestResult(string SiteUrl,string trackid, string stationtype, string stationcode, string passfail, string failtesterrorcode, string failreason, string testname, string testspecname, string testreading, string highlimit, string lowlimit, string imei, string imei2, string meid, string starttime, string endtime, int NumberOfRetries, out string sErrorMessage, int PostTimeOutInMilliSeconds = 30000)
    {
        string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
        Torlalio.Log.Info(methodName,"enter...");    	
        sErrorMessage = string.Empty;
        Stopwatch watch = new Stopwatch();
        string machineid = PCMacAddress;
        string postData = string.Empty;
        string result = string.Empty;
        bool retryallowed = false;
        Dictionary<string, string> fromserver = null;
        int retrycount = 0;
		

        try
        {
            watch.Start();
            //create the input url with data
            retrycount = 0;
            // In a do-while loop, continue jumps to the condition. With NumberOfRetries = 3,
            // attempts run at retrycount 0, 1, 2 and 3, and the loop stops when ++retrycount
            // reaches 4. Each pass rebuilds and resends an identical body.
            do
            {
            postData = BuildRequest(trackid, stationtype, stationcode, machineid, passfail, starttime, endtime, failtesterrorcode, failreason, testname, testspecname, testreading, highlimit, lowlimit, imei, imei2, meid);

                //talk to server
                Torlalio.Log.Info(methodName,"Start Post Request...");
                result = ProcessPostRequest(SiteUrl,postData, out sErrorMessage, PostTimeOutInMilliSeconds);

                // A transport failure, such as a timeout or a refused connection, returns at once
                // without retrying. Only replies that lack the OK line are retried.
                if (!string.IsNullOrEmpty(sErrorMessage))
                {
                    return false;
                }

                //parse the response from server
                Torlalio.Log.Info(methodName,"Start Parse Response...");
                fromserver = ParseResponse(result, out retryallowed, out sErrorMessage);

                if (retryallowed)
                {
                    continue;
                }

                if (!retryallowed)
                {
                    break;
        }
            } while (++retrycount <= NumberOfRetries);

            // When the last attempt still lacked the OK line, ParseResponse left its error text
            // here. The method returns before the null fromserver could be indexed.
            if (!string.IsNullOrEmpty(sErrorMessage))
            {
                Torlalio.Log.Info(methodName, String.Format("parametric header upload failed, reason {0}", sErrorMessage));
                return false;
            }

            // If the reply has no sfc_result or sfc_error_msg key, the indexer throws
            // KeyNotFoundException. The catch below then turns that into a false result.
            if (!fromserver["sfc_result"].Equals("0"))
            {
                sErrorMessage = fromserver["sfc_error_msg"];
                Torlalio.Log.Info(methodName, String.Format("parametric header upload status {0}, reason {1}", fromserver["sfc_result"], sErrorMessage));
                return false;
            }

			return true;
        }
        catch (Exception e)
        {
            sErrorMessage = e.Message;
            Torlalio.Log.Error(methodName, sErrorMessage);
            Torlalio.Log.Error(methodName,e.StackTrace);
        }
        finally
        {
            watch.Stop();
            Torlalio.Log.Info(methodName,String.Format("Distribute Response time for unit # {0} is {1} seconds", trackid, watch.Elapsed.TotalSeconds));
            Torlalio.Log.Info(methodName, " exit");
        }

        return false;
    }
    /// <summary>
    /// This is my main method for the post process, it
    /// will talk to the server
    /// </summary>
    /// <param name="urltopost">The URL </param>
    private string ProcessPostRequest(string urltopost, string postData, out string error, int PostTimeOutInMilliSeconds = 30000)
    {
        error = string.Empty;
        string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
        string fromserver = null;
        WebRequest req = null;
        StreamReader reader = null;
        Stream dataStream = null;
        WebResponse rsp = null;
        Stopwatch watch = new Stopwatch();

        try
        {
            Torlalio.Log.Info(methodName,"enter");
            Torlalio.Log.Info(methodName, String.Format("URL:{0}", urltopost));
            Torlalio.Log.Info(methodName, String.Format("Data post to server:{0}", postData));

            req = WebRequest.Create(urltopost);
            req.Method = "POST";
            // Create POST data and convert it to a byte array.
            byte[] byteArray = Encoding.UTF8.GetBytes(postData);

            // Set the ContentType property of the WebRequest.
            req.ContentType = "application/x-www-form-urlencoded";
            //setting default timeout
            if (PostTimeOutInMilliSeconds <= 0)
            {
                req.Timeout = 30000;
            }
            else
            {
                req.Timeout = PostTimeOutInMilliSeconds;
            }

            // Set the ContentLength property of the WebRequest.
            req.ContentLength = byteArray.Length;

            // Get the request stream.
            dataStream = req.GetRequestStream();

            // Write the data to the request stream.
            dataStream.Write(byteArray, 0, byteArray.Length);

            // Close the Stream object.
            dataStream.Close();

            // The stopwatch starts only after the body has been written. The logged time therefore
            // covers the server's response and the read, not the connection and upload.
            watch.Start();

            // Get the response.
            rsp = req.GetResponse();

            //log the status - for debugging
            Torlalio.Log.Info(methodName, String.Format("Status from server {0}", ((HttpWebResponse)rsp).StatusDescription));

            // Get the stream containing content returned by the server.
            dataStream = rsp.GetResponseStream();

            // Open the stream using a StreamReader for easy access.
            reader = new StreamReader(dataStream);

            // Read the content.
            fromserver = reader.ReadToEnd();

            //Log the result - for debugging
            Torlalio.Log.Info(methodName, String.Format("Response from server {0}", fromserver));

            // The return value is the whole response body. On any exception the method returns
            // null instead, and error holds the message, which is what UploadTestResult tests.
            return fromserver;
        }
        catch (Exception e)
        {
            error = e.Message;
            Torlalio.Log.Error(methodName, error);
            Torlalio.Log.Error(methodName, e.StackTrace);
        }
        finally
        {
            // Each close has its own try block, so a failure closing the reader still lets the
            // stream and the response be closed.
            try
            {
                if (reader != null)
                {
                    reader.Close();
                }
                reader = null;
            }
            catch (Exception) { }

            try
            {
                if (dataStream != null)
                {
                    dataStream.Close();
                }
                dataStream = null;
            }
            catch (Exception) { }

            try
            {
                if (rsp != null)
                {
                    rsp.Close();
                }
                rsp = null;
            }
            catch (Exception) { }
            watch.Stop();
            Torlalio.Log.Info(methodName, String.Format("time to complete request {0} seconds", watch.Elapsed.TotalSeconds));
            Torlalio.Log.Info(methodName, " exit");
        }
        return null;
    }

    /// <summary>
    /// This method will parse the resposne and look for the staus line
    /// Success or Fail
    /// </summary>
    /// <param name="input">The responce from the server</param>
    private Dictionary<string, string> ParseResponse(string input, out bool retrypossible, out string error)
    {
        // Both outs are reset first, so a successful parse reports no error and no retry.
        error = string.Empty;
        retrypossible = false;
        try
        {
            //Replqce windows \r\n to Unix \n so that we can irespective of the environmant strigsplitoptions neutral
            input = input.Replace("\r\n", "\n");

            List<string> lines = input.Split(new[] { "\n" }, StringSplitOptions.None).ToList();

            //find the index of "0 PSC_OK"
            int indexOfOK = lines.FindIndex(s => s.StartsWith("0 PSC_OK"));

            //if there is not 0 PSC_OK then fail
            if (indexOfOK == -1)
            {
                // Both an explicit error line and a reply with no recognised status line set
                // retrypossible. The caller sends again in either case.
                int errorIndex = lines.FindIndex(s => s.StartsWith("1 PSC_ERROR") || s.StartsWith("2 PSC_FATAL_ERROR"));

                if (errorIndex != -1)
                {
                    error = lines[errorIndex];
                    error = String.Format("EMS system failed with error {0}", error);
                }
                else
                {
                    error = String.Format("EMS system did not return any standard responses, 0 PSC_OK or 1 PSC_ERROR or 2 PSC_FATAL_ERROR");
                }

                retrypossible = true;
                return null;
            }

            //remove all the unneed   data upto ok 
            int oKIndex = lines.FindIndex(s => s.Equals("0 PSC_OK"));
            // This lookup needs an exact match, while the check above only needed a prefix. If the
            // OK line has trailing text, the index is -1 and RemoveRange(0, 0) keeps every line
            // for the scan below.
            lines.RemoveRange(0, oKIndex + 1);

            // now save the data
            Dictionary<string, string> ret = new Dictionary<string, string>();
            foreach (string line in lines)
            {
                // Lines are split at the first '='. "sfc_error_msg=a=b" gives the key
                // "sfc_error_msg" and the value "a=b". Lines without '=' are ignored.
                int delimiter = line.IndexOf("=");
                if (delimiter != -1)
                {
                    string key = line.Substring(0, delimiter);
                    string value = line.Substring(delimiter + 1);

                    // For a duplicate key, the last occurrence wins. For example, "sfc_result=1"
                    // followed by "sfc_result=0" leaves "0".
                    if (ret.ContainsKey(key))
                    {
                        ret.Remove(key);
                    }
                    ret.Add(key, value);
                }
            }
            return ret;
        }
        catch (Exception e)
        {
            // An exception, for example from a null input, sets error but leaves retrypossible
            // false. The caller then stops retrying and fails on the error text.
            error = e.Message;
        }

        return null;
    }
	}
}
