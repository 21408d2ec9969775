/*
 * Holds a development and debugging hook plus a log-rewriting helper. Testing calls the empty Test
 * method and returns null. LogGen parses every file under a fixed folder as an MqsLog, blanks the
 * carrier header fields and replaces the process, station and fixture values with random ones. It
 * then writes each log into a subfolder named after that log's original station.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Microsoft.Win32;

using ZendaZa;

namespace BelreLio
{
  /// <summary>
  /// This class was setup to aide in both development and debug.
  /// </summary>
  public class TempTest : ITempTest
  {
    string TAG => GetType().FullName;

    public static void Test()
    {
    }

    /// <summary>
    /// One static generator shared by LogGen and RandomChoice.
    /// </summary>
    static Random rand = new Random();
    static void LogGen()
    {
      var dir = new DirectoryInfo("C:\\MQS Temp");
      FileInfo[] files = dir.GetFiles("*.*", SearchOption.AllDirectories);

      var logs = new SortedList<string, MqsLog>();
      foreach (FileInfo file in files)
      {
        string text = Moto.File.ReadText(file.FullName);
        var log = new MqsLog(text);

        // Confirms that MqsLog writes back exactly the text it parsed; a mismatch is only
        // reported.
        Moto.Log.Assert("MQSTest", text == log.ToString(), "Contents should match");
        logs[file.Name] = log;
      }

      var tempDir = new DirectoryInfo("C:\\MQS Temp Mod");
      string[] processes = new string[] { "TestRegion", "OtherRegion" };

      var stations = new SortedList<string, string>();
      foreach (string name in logs.Keys)
      {
        var log = logs[name];

        var headerList = new List<KeyValuePair<string, string>>();

        string process = string.Empty;
        string fixture = string.Empty;

        // Header order is kept, with each pair copied or replaced in place. PROCESS must appear
        // before STATION for the station value to include the chosen process, and STATION before
        // FIXTURE for the fixture prefix.
        foreach (var pair in log.Header)
        {
          if (pair.Key == "CARRIERID")
          {
            headerList.Add(new KeyValuePair<string, string>("CARRIERID", string.Empty));
          }
          else if (pair.Key == "CARRIERSITE")
          {
            headerList.Add(new KeyValuePair<string, string>("CARRIERSITE", string.Empty));
          }
          else if (pair.Key == "PROCESS")
          {
            process = RandomChoice(processes);
            headerList.Add(new KeyValuePair<string, string>("PROCESS", process));
          }
          else if (pair.Key == "STATION")
          {
            stations[name] = pair.Value;
            // The new station is MASC, then the process, then a digit from 0 to 3; TestRegion with
            // 2 gives MASCTestRegion2. The original station is kept for the output folder.
            fixture = "MASC" + process + rand.Next(0, 4).ToString();
            headerList.Add(new KeyValuePair<string, string>("STATION", fixture));
          }
          else if (pair.Key == "FIXTURE")
          {
            string value = fixture + "-" + rand.Next(0, 4).ToString();
            headerList.Add(new KeyValuePair<string, string>("FIXTURE", value));
          }
          else
          {
            headerList.Add(pair);
          }
        }
        log.Header = headerList;
      }

      // Every log must have had a STATION header, because stations[name] throws for a missing key.
      foreach (string name in logs.Keys)
      {
        string station = stations[name];
        string dest = Moto.File.PathJoin(tempDir.FullName, station);
        Moto.File.WriteText(Moto.File.PathJoin(dest, name), logs[name].ToString());
      }

      Moto.User.Ok("Done", "Testing");
    }

    static string RandomChoice(string[] choices)
    {
      // The upper bound of Next is exclusive, so any index from 0 to Length - 1 can be chosen.
      return choices[rand.Next(0, choices.Length)];
    }

    public object Testing(object args)
    {
      Test();
      return null;
    }
  }
}
