using System;
using System.Collections.Generic;
using System.IO;
using ZendaZa;

namespace Moto
{
    // `using Moto;` names this namespace, and RendaVio's files then call the facade's services by their bare
    // names (Thread.Wait, Adb.SendCommand, File.TempFolder, Convert.HexToBytes ...). Each class forwards
    // the members RendaVio calls that way to ZendaZa.Moto, as ZendaZa's Moto.Log and Moto.Locale do. Web and Rsd
    // here hide ZendaZa's classes of that name inside rendavio only, for the members PowerAdb names.

    internal static class Thread
    {
        public static void Wait(TimeSpan waitTime) { ZendaZa.Moto.Thread.Wait(waitTime); }
        public static bool Wait(TimeSpan waitTime, Checker<bool> returnIfTrue) { return ZendaZa.Moto.Thread.Wait(waitTime, returnIfTrue); }
    }

    internal static class Adb
    {
        public static string SendCommand(string command) { return ZendaZa.Moto.Adb.SendCommand(command); }
        public static string SendCommand(string command, TimeSpan timeout) { return ZendaZa.Moto.Adb.SendCommand(command, timeout); }
        public static string SendCommand(string command, TimeSpan timeout, bool ignoreErrors) { return ZendaZa.Moto.Adb.SendCommand(command, timeout, ignoreErrors); }
    }

    internal static class User
    {
        public static string Input(string prompt, string title) { return ZendaZa.Moto.User.Input(prompt, title); }
    }

    internal static class Security
    {
        public static void Decrypt(byte[] key, CryptoType type, Stream inputData, Stream outputData) { ZendaZa.Moto.Security.Decrypt(key, type, inputData, outputData); }
    }

    internal static class Rsd
    {
        public static string ShopId { get { return ZendaZa.Moto.Rsd.ShopId; } }
    }

    internal static class Web
    {
        public static Dictionary<string, string> WarrantyRequest(string id, string idType) { return ZendaZa.Moto.Web.WarrantyRequest(id, idType); }
    }

    internal static class File
    {
        public static string CommonStorageDir { get { return ZendaZa.Moto.File.CommonStorageDir; } }
        public static string PathJoin(params string[] parts) { return ZendaZa.Moto.File.PathJoin(parts); }
        public static bool Exists(string path) { return ZendaZa.Moto.File.Exists(path); }
        public static string ResourceNameToFilePath(string resourceName, string extension) { return ZendaZa.Moto.File.ResourceNameToFilePath(resourceName, extension); }
        public static string TempFolder() { return ZendaZa.Moto.File.TempFolder(); }
        public static List<string> FindFiles(string pattern, string folder, bool recursive) { return ZendaZa.Moto.File.FindFiles(pattern, folder, recursive); }
        public static void FileCopy(string source, string destination, bool overwrite) { ZendaZa.Moto.File.FileCopy(source, destination, overwrite); }
        public static void Remove(string path) { ZendaZa.Moto.File.Remove(path); }
    }

    internal static class Convert
    {
        public static byte[] HexToBytes(string hex) { return ZendaZa.Moto.Convert.HexToBytes(hex); }
        public static string BytesToHex(byte[] bytes) { return ZendaZa.Moto.Convert.BytesToHex(bytes); }
        public static string BytesToAscii(byte[] bytes) { return ZendaZa.Moto.Convert.BytesToAscii(bytes); }
        public static int BytesToInt(byte[] bytes) { return ZendaZa.Moto.Convert.BytesToInt(bytes); }
        public static ushort BytesToUShort(byte[] bytes) { return ZendaZa.Moto.Convert.BytesToUShort(bytes); }
        public static long BytesToLong(byte[] bytes) { return ZendaZa.Moto.Convert.BytesToLong(bytes); }
        public static byte[] LongToBytes(long value) { return ZendaZa.Moto.Convert.LongToBytes(value); }
        public static byte[] ByteSwap(byte[] bytes) { return ZendaZa.Moto.Convert.ByteSwap(bytes); }
        public static int TwosComplement(int value) { return ZendaZa.Moto.Convert.TwosComplement(value); }
    }
}
