/*
 * Declares a callback that passes a data name and value as strings, an enum naming device data
 * items with fixed numbers, and a flag set for device state.
 */
using System;
using System.Windows.Forms;

namespace ZendaZa {
    /// <summary>
    /// Both the name and the value arrive as plain strings; converting them is up to the receiver.
    /// </summary>
    public delegate void DataCallback(string dataName, string dataValue);

    /// <summary>
    /// Every member has an explicit number. New members need unused numbers, the next being 62.
    /// </summary>
    public enum DeviceDataType {
        /// <summary>
        /// Because every value is written out, reordering or inserting members leaves existing
        /// values unchanged.
        /// </summary>
        SerialNumber = 0,
        ScannedSerialNumber = 1,
        NewSerialNumber = 2,
        SwBuildDisplayId = 3,
        FlexId = 4,
        Fingerprint = 5,
        RoCarrier = 6,
        FsgVersion = 7,
        Model = 8,
        Carrier = 9,
        Imei = 10,
        Imei2 = 11,
        Meid = 12,
        Meid2 = 13,
        Msn = 14,
        PEsn = 15,
        ProgrammedBatteryId = 16,
        BoardAssy = 17,
        TrackId = 18,
        XcvrModel = 19,
        ActivationDateTime = 20,
        LifeCalls = 21,
        LifeData = 22,
        RefurbishDateTime = 23,
        RefurbishState = 24,
        LifetimeTimer = 25,
        Pri = 26,
        LogSerial = 27,
        MemorySize = 28,
        DeviceFlags = 29,
        Cid = 30,
        BootLoader = 31,
        HwRev = 32,
        Secure = 33,
        BatteryLevel = 34,
        SKU = 35,
        ModUid = 36,
        ModType = 37,
        WarrantySerialNumber = 38,
        WarrantyCode = 39,
        WarrantyStatus = 40,
        DateCode = 41,
        FirmwareLatest = 42,
        ReportCode = 43,
        FlashId = 44,
        ProductModel = 45,
        // Data the callers name that had no member.
        OriginalSerialNumber = 46,
        FullSerialNumber = 47,
        FileSerialNumber = 48,
        Sn2 = 49,
        MtpSn = 50,
        ChargerSn = 51,
        EarbudSn = 52,
        AssetTag = 53,
        DeviceId = 54,
        DLStatus = 55,
        MMIStatus = 56,
        HardwareSerialNumber = 57,
        ModSerialNumber = 58,
        Test_Fuse = 59,
        SB_Fuse = 60,
        BW_Fuse = 61,
        SoftwareVersion = 62,
        ModelSerialNumber = 63,
        IdentificationNumber1 = 64,
        IdentificationNumber2 = 65,
        PRIMARY_IMEI_NUMBER = 66,
        PHYSICAL_IMEI = 67,
        DEVICE_IMEI_NUMBER = 68,
        COLLECTION_IMEI = 69,
        ASSIGNEDID = 70,
        ORIGINAL_IMEI = 71,
        TESTIMEI = 72
    }

    /// <summary>
    /// [Flags] lets values combine with bitwise OR and print as comma-joined names. None is 0 and
    /// ProgrammedBoard uses the lowest bit, so further members need higher powers of two.
    /// </summary>
    [Flags]
    public enum DeviceFlags {
        None = 0,
        ProgrammedBoard = 1,
    }
}
