using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;
using CSharpMtkMeta;

namespace Tests.MtkMeta
{
    // Drives MtkMetaDriver the way the station's MediaTek steps do, against the stand-in phone
    // in stubs/MtkMeta. Each test uses its own DUT slot, so tests do not share a phone.
    public class MetaDriverTests
    {
        static MtkMetaDriver Connect(int dut)
        {
            var d = new MtkMetaDriver(dut);
            var conn = new MtkMetaDriver.METAAPP_CONN_STTING_T();
            conn.stopFlag = Marshal.AllocHGlobal(Marshal.SizeOf(d.m_nStopFlag));
            Marshal.StructureToPtr(d.m_nStopFlag, conn.stopFlag, true);
            conn.connectType = MtkMetaDriver.METAAPP_CONN_TYPE_E.BY_USB;
            conn.connectMode = MtkMetaDriver.METAAPP_CONN_MODE_E.BOOT_META_MODE;
            conn.uTimeOutMs = 50 * 1000;
            conn.connectSetting.kernelComPort = 7;
            conn.connectSetting.pApDbFilePath = "";
            conn.logSetting.logSavePath = d.m_strLogBaseDir;
            var cnf = new MtkMetaDriver.METAAPP_CONNCT_CNF_T();
            Assert.Equal(MtkMetaDriver.METAAPP_HIGH_LEVEL_RESULT.SUCCESS, MtkMetaDriver.METAAPP_ConnectTargetAllInOne_r(d.m_nDutID, ref conn, ref cnf));
            Assert.Equal(7u, cnf.uKernelPortNumber);
            d.m_hMeta = cnf.hMDHandle;
            d.m_bMetaConnected = true;
            return d;
        }

        static MtkMetaDriver.GPS_CMD Pmtk(MtkMetaDriver d, string text)
        {
            byte cksum = 0;
            d.GenerateCkSum(text, ref cksum);
            var cmd = new MtkMetaDriver.GPS_CMD { buff = string.Format("{0}*{1:X2}\r\n", text, cksum) };
            cmd.len = (uint)cmd.buff.Length;
            return cmd;
        }

        [Fact]
        public void ImeiWrittenThroughMetaReadsBack()
        {
            var d = Connect(1);
            var imei = new MtkMetaDriver.IMEISV_struct_T { imei = "490154203237518", svn = 3 };
            Assert.Equal(MtkMetaDriver.META_RESULT.META_SUCCESS, MtkMetaDriver.METAAPP_writeIMEItoNVRAM_Ex3(d.m_hMeta, 5000, true, false, 1, ref imei));
            var back = new MtkMetaDriver.IMEISV_struct_T();
            Assert.Equal(MtkMetaDriver.META_RESULT.META_SUCCESS, MtkMetaDriver.METAAPP_readIMEIfromNVRAM_Ex3(d.m_hMeta, 5000, 1, ref back));
            Assert.Equal("490154203237518", back.imei);
            Assert.Equal(3, back.svn);
            Assert.Equal(MtkMetaDriver.METAAPP_HIGH_LEVEL_RESULT.SUCCESS, MtkMetaDriver.METAAPP_DisConnectMeta_r(d.m_nDutID, false));
        }

        [Fact]
        public void WcdmaRssiReadAfterUbinSetup()
        {
            var d = Connect(2);
            Assert.Equal(MtkMetaDriver.META_RESULT.META_SUCCESS, MtkMetaDriver.META_3Grf_UbinModeSetup_r(d.m_hMeta, 5000, 1));
            var req = new MtkMetaDriver.URfTestCmdGetRssiV3 { uarfcn = 10700, rx_gain = 40 };
            var cnf = new MtkMetaDriver.URfTestResultGetRssiV3();
            Assert.Equal(MtkMetaDriver.META_RESULT.META_SUCCESS, MtkMetaDriver.META_3Grf_GetRssiV3_r(d.m_hMeta, 5000, ref req, ref cnf));
            Assert.True(cnf.ok);
            Assert.Equal(10700, cnf.uarfcn);
            Assert.Equal(-60 * 32, cnf.rx_rssi);
        }

        [Fact]
        public void GpsCnoComesFromThePmtk817Reply()
        {
            var d = Connect(3);
            Assert.Equal(MtkMetaDriver.META_RESULT.META_SUCCESS, MtkMetaDriver.SP_META_GPS_Open_r(d.m_hMeta, 5000));
            d.deleGPSCNF = new MtkMetaDriver.META_GPS_SEND_COMMAND_CNF(d.CNF_GPSSendCommand);
            var start = Pmtk(d, "$PMTK817,1");
            var ack = new MtkMetaDriver.GPS_ACK_BUF();
            Assert.Equal(MtkMetaDriver.META_RESULT.META_SUCCESS, MtkMetaDriver.SP_META_GPS_SendCommand_r(d.m_hMeta, 5000, ref start, ref ack, d.deleGPSCNF));
            Assert.Equal(40.5, d.GetGPSCNo());
            Assert.Equal(12.3, d.m_CWClockDrift);
            Assert.Equal(MtkMetaDriver.META_RESULT.META_SUCCESS, MtkMetaDriver.SP_META_GPS_Close_r(d.m_hMeta, 5000));
        }

        [Fact]
        public void WifiNvramItemIsWritten()
        {
            var d = Connect(5);
            Assert.Equal(MtkMetaDriver.META_RESULT.META_SUCCESS, MtkMetaDriver.SP_META_WIFI_OPEN_r(d.m_hMeta, 15000));
            GCHandle data = GCHandle.Alloc(new byte[] { 0x66, 0x28 }, GCHandleType.Pinned);
            var item = new MtkMetaDriver.NVRAM_ACCESS_STRUCT { dataLen = 2, dataOffset = 0x3C, data = data.AddrOfPinnedObject() };
            Assert.Equal(MtkMetaDriver.META_RESULT.META_SUCCESS, MtkMetaDriver.SP_META_WiFi_WriteNVRAM_r(d.m_hMeta, 1200, ref item));
            data.Free();
        }

        [Fact]
        public void CallBeforeConnectIsRefusedWithInvalidHandle()
        {
            var d = new MtkMetaDriver(4);
            var rs = MtkMetaDriver.META_3Grf_UbinModeSetup_r(d.m_hMeta, 5000, 1);
            Assert.Equal(MtkMetaDriver.META_RESULT.META_INVALID_HANDLE, rs);
            Assert.Equal("META_INVALID_HANDLE", MtkMetaDriver.SP_META_GetErrorString(rs));
        }

        [Fact]
        public void Pmtk817ParseRules()
        {
            var d = new MtkMetaDriver();
            Assert.False(d.DeCompose_GPS_PMTK817("$PMTK817,1,40.0,2.0*00\r"));   // status other than 2
            Assert.Equal(0, d.GetGPSCNo());
            Assert.False(d.DeCompose_GPS_PMTK817("$PMTK817,2,40.0*00\r"));       // drift missing
            Assert.Equal(0, d.GetGPSCNo());
            Assert.True(d.DeCompose_GPS_PMTK817("$PMTK817,2,35.5,1.5*00\r"));
            Assert.Equal(35.5, d.GetGPSCNo());
        }

        [Fact]
        public void GpsConfirmSkipsOtherSentencesAndIgnoresUnterminated()
        {
            var d = new MtkMetaDriver();
            var cnf = new MtkMetaDriver.GPS_ACK_BUF { buff = new byte[1024] };
            string reply = "$PMTK817,2,33.0,0.5*00";                       // no CR LF yet
            cnf.len = (uint)Encoding.ASCII.GetBytes(reply, 0, reply.Length, cnf.buff, 0);
            d.CNF_GPSSendCommand(ref cnf, 0, IntPtr.Zero);
            Assert.Equal(0, d.GetGPSCNo());
            reply = "$PMTK001,817,3*36\r\n$PMTK817,2,33.0,0.5*00\r\n";
            cnf.len = (uint)Encoding.ASCII.GetBytes(reply, 0, reply.Length, cnf.buff, 0);
            d.CNF_GPSSendCommand(ref cnf, 0, IntPtr.Zero);
            Assert.Equal(33.0, d.GetGPSCNo());
        }

        [Fact]
        public void WriteFileAppendsToTheErrorLogInTheLogFolder()
        {
            string log = Path.Combine(Environment.GetEnvironmentVariable("MTKMETA_LOG_DIR") ?? AppDomain.CurrentDomain.BaseDirectory, "ErroLog.txt");
            string mark = Guid.NewGuid().ToString();
            MtkMetaDriver.WriteFile(mark);
            MtkMetaDriver.WriteFile(mark + "-2");
            string[] lines = File.ReadAllLines(log);
            Assert.EndsWith(":    " + mark, lines[lines.Length - 2]);
            Assert.EndsWith(":    " + mark + "-2", lines[lines.Length - 1]);
        }
    }
}
