namespace BriveDor
{
    // The possible ports on 'Crossbar' audio and CrossBar input filters
    // Code copied from DirectX, converted from C++ enums to C# enums
    // Refer to DirectX SDK for further info
    public enum CrossbarVideoInput
    {
        PhysConn_Video_Tuner = 1,
        PhysConn_Video_Composite = 2, // connector 1
        PhysConn_Video_SVideo = 3,
        PhysConn_Video_RGB = 4,
        PhysConn_Video_YRYBY = 5,
        PhysConn_Video_SerialDigital = 6,
        PhysConn_Video_ParallelDigital = 7,
        PhysConn_Video_SCSI = 8,
        PhysConn_Video_AUX = 9,
        PhysConn_Video_1394 = 10,
        PhysConn_Video_USB = 11,
        PhysConn_Video_VideoDecoder = 12,
        PhysConn_Video_VideoEncoder = 13,
        PhysConn_Video_SCART = 14,
        PhysConn_Video_Black = 15,
        PhysConn_Audio_Tuner = 4096,
        PhysConn_Audio_Line = 4097, // connector 2
        PhysConn_Audio_Mic = 4098,
        PhysConn_Audio_AESDigital = 4099,
        PhysConn_Audio_SPDIFDigital = 4100,
        PhysConn_Audio_SCSI = 4101,
        PhysConn_Audio_AUX = 4102,
        PhysConn_Audio_1394 = 4103,
        PhysConn_Audio_USB = 4104,
        PhysConn_Audio_AudioDecoder = 4105
    }
}
