/*
 * Wraps the native SMTM_API.dll test library for .NET. Static extern declarations bind its exports
 * through P/Invoke, and each public instance method forwards its arguments to one of them,
 * changing at most the parameter order. The class holds no fields, so any state lives inside the
 * DLL, and the Int32 index is passed through untouched to every native call. Device I/O and
 * callbacks reach the DLL as StdCall function pointers: DeviceOperation carries raw pointers for
 * read, write, open, close and connection check, and the nested delegate types declare StdCall
 * signatures for those routines and for the log, result and current-measure callbacks. The
 * GSM/EDGE, HSPA, LTE, CDMA and TD-SCDMA calls share one shape: a band, a channel or frequency, a
 * result struct passed by ref for the DLL to fill, and bool switches for individual measurements.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace SMTM_SHARP_DEMO
{
	/// <summary>
	/// The instance methods touch no instance data, so one SMTMAPI object can serve any index, and
	/// the public static externs can equally be called directly.
	/// </summary>
	internal class SMTMAPI
	{
		/// <summary>
		/// The loader resolves this name at the first call into any import below, not when SMTMAPI
		/// is constructed. A missing DLL or export therefore surfaces at that first call, as
		/// DllNotFoundException or EntryPointNotFoundException.
		/// </summary>
		public const string SMTM_DLL    = "SMTM_API.dll";
		/// <summary>
		/// 设备操作API函数指针结构体
		/// </summary>
		public struct DeviceOperation
		{
			/// <summary>
			/// The struct is passed by value with the default sequential layout, so the DLL sees
			/// the seven pointers in this declaration order: RA, W, O, C, IC, RL, RAEx. Reordering,
			/// adding or removing a field changes what the DLL reads at each offset.
			/// </summary>
			private IntPtr fpdevOpRA;// 读全部
			private IntPtr fpdevOpW;// 写操作
			private IntPtr fpdevOpO;// 打开仪器
			private IntPtr fpdevOpC;// 关闭仪器
			private IntPtr fpdevOpIC;//检查连接状态
			private IntPtr fpdevOpRL;// 一行一行读
			/// <summary>
			/// The six-argument constructor leaves this as IntPtr.Zero, so the DLL gets a zero
			/// pointer in the last slot whenever that overload is used.
			/// </summary>
			private IntPtr fpdevOpRAEx;//增加读结果变量
			/// <summary>
			/// The parameter order here (W, RA, RL, O, C, IC) differs from the field order, and
			/// each argument is assigned by name. Callers must therefore follow this parameter
			/// list, not the field list. The fields are private, so these constructors are the only
			/// way to fill them; default(DeviceOperation) has all seven pointers zero.
			/// </summary>
			public DeviceOperation( IntPtr pdevOpW,
				IntPtr pdevOpRA,
				IntPtr pdevOpRL,
				IntPtr pdevOpO,
				IntPtr pdevOpC,
				IntPtr pdevOpIC)
			{
				this.fpdevOpW		=	pdevOpW;
				this.fpdevOpRA		=	pdevOpRA;
				this.fpdevOpRL		=	pdevOpRL;
				this.fpdevOpO		=	pdevOpO;
				this.fpdevOpC		=	pdevOpC;
				this.fpdevOpIC		=	pdevOpIC;
				this.fpdevOpRAEx	=	IntPtr.Zero;
			}
			/// <summary>
			/// Same as the six-argument form, but it also fills fpdevOpRAEx, so the DLL receives a
			/// non-zero pointer in the seventh slot.
			/// </summary>
			public DeviceOperation( IntPtr pdevOpW,
				IntPtr pdevOpRA,
				IntPtr pdevOpRL,
				IntPtr pdevOpO,
				IntPtr pdevOpC,
				IntPtr pdevOpIC,
				IntPtr pdevOpRAEx)
			{
				this.fpdevOpW		=	pdevOpW;
				this.fpdevOpRA		=	pdevOpRA;
				this.fpdevOpRL		=	pdevOpRL;
				this.fpdevOpO		=	pdevOpO;
				this.fpdevOpC		=	pdevOpC;
				this.fpdevOpIC		=	pdevOpIC;
				this.fpdevOpRAEx	=	pdevOpRAEx;
			}
		}
		//设备写操作函数指针
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate bool DeviceWrite([MarshalAs( UnmanagedType.LPArray,
			                                         SizeConst = SMTMAPI.m_buf_len)] Byte[] item,
			                             Int32 itemlength);
		//设备一次读取所有数据函数指针
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate bool DevicReadAll(	StringBuilder readData,
				                            ref  Int32 itemlength );
		//设备一次读取所有数据函数指针
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate string DeviceReadAllEx(	ref Int32 itemlength,ref Int32 isSuccess );

		//设备一行一行读取的函数指针
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate bool DevicReadLine(	StringBuilder readData,
												ref Int32 itemlength,
												byte terminator);
		//设备打开操作函数指针
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate bool DeviceOpen();
		//设备关闭操作函数指针
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate bool DeviceClose();
		//检查仪器连接状态
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate bool DeviceIsConnect();
		//设置获取日志信息的回调函数
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void GetLog([MarshalAs( UnmanagedType.LPArray,
			                                    SizeConst = 5000)]byte[] logInfo,
			                        Int32 loglength);
		//设置测试结果的回调函数
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate void GetResult([MarshalAs(UnmanagedType.LPArray,
			                                       SizeConst = 256)]byte[] item,
			                            Int32 itemlength,
			                           [MarshalAs( UnmanagedType.LPArray, SizeConst = 256)]byte[] result,
			                            Int32 resultlength,
			                           [MarshalAs( UnmanagedType.LPArray,
				                                    SizeConst = 256)]byte[] uplimit,
			                            Int32 uplimitlength,
			                           [MarshalAs( UnmanagedType.LPArray, SizeConst = 256)]byte[] lowlimit,
			                            Int32 lowlimitlength,
			                            bool pass,
			                           [MarshalAs(  UnmanagedType.LPArray, SizeConst = 256)]byte[] time,
			                            Int32 timelength);
		//测量大功率电流操作函数指针
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate bool MeasureCurrent();
	
		/// <summary>
		/// Hands the device pointer table to the DLL for this index. The struct is copied for the
		/// call, so changing a DeviceOperation afterwards does not change what the DLL received. If
		/// the pointers came from delegates, the IntPtr fields do not keep those delegates alive.
		/// They must stay referenced for as long as the DLL may call through them.
		/// </summary>
		[DllImport( SMTM_DLL)]
		public static extern Int32 SetDeviceInterfaceAdapter(DeviceOperation DevOpp, Int32 ReadALL, Int32 index);

		/// <summary>
		/// Both callbacks arrive as raw IntPtr, so the marshaler ties neither to a delegate. The
		/// nested GetLog and GetResult types declare StdCall shapes in which each byte array is
		/// sized by SizeConst, 5000 or 256 bytes, rather than by the length argument that follows
		/// it.
		/// </summary>
		[DllImport( SMTM_DLL)]
		public static extern Int32 SetLogFunction(IntPtr fpgetLog,IntPtr fpGetResult,Int32 LogSave, Int32 LogThread, Int32 index);

		/// <summary>
		/// Declared void, so unlike DestroyCTestFunctionAPI it gives the caller no status.
		/// </summary>
		[DllImport( SMTM_DLL)]
		public static extern void CreateCTestFunctionAPI(Int32 index);

		[DllImport( SMTM_DLL)]
		public static extern Int32 DestroyCTestFunctionAPI(Int32 index);

		/// <summary>
		/// The delegate becomes a function pointer only for the span of this call. The caller must
		/// hold its own reference to fpMCurrent while the DLL may still invoke it; otherwise the
		/// garbage collector can reclaim the delegate.
		/// </summary>
		[DllImport( SMTM_DLL)]
		public static extern int SetMaxPowerCurrentMeasureCallBack(MeasureCurrent fpMCurrent, Int32 index);

		/// <summary>
		/// With the DllImport default charset, folder is marshaled as an ANSI string, so characters
		/// outside the system code page may not reach the DLL intact. MakeEncryptBinary and
		/// DeCryptBinary2Txt take their folder the same way.
		/// </summary>
		[DllImport( SMTM_DLL)]
		public static extern int SetConfigParamFolder(string folder, Int32 index);
		/// <summary>
		/// Being a compile-time constant, it can be used in DeviceWrite above before this
		/// declaration. It fixes that delegate's array at 10240 bytes, so when the DLL calls a
		/// DeviceWrite delegate the marshaler sizes the managed array from SizeConst, not from
		/// itemlength.
		/// </summary>
		public const Int32 m_buf_len = 10240;
		[DllImport( SMTM_DLL)]
		public static extern int MakeEncryptBinary(string folder, Int32 index);
		[DllImport( SMTM_DLL)]
		public static extern int DeCryptBinary2Txt(string folder, Int32 index);
		[DllImport( SMTM_DLL)]
		public static extern int APITest(Int32 index);
		/// <summary>
		/// The pre and after calls for final test and calibration each take only a RAT and the
		/// index. The _LossFromParam variants take the same arguments and differ only in which
		/// export they reach.
		/// </summary>
		[DllImport( SMTM_DLL)]
		public static extern int AfterFinalTest(RAT rat, Int32 index);
		[DllImport( SMTM_DLL)]
		public static extern int PreFinalTest(RAT rat, Int32 index);
		[DllImport( SMTM_DLL)]
		public static extern int PreFinalTest_LossFromParam(RAT rat, Int32 index);
		[DllImport( SMTM_DLL)]
		public static extern int AfterCalibration(RAT rat, Int32 index);
		[DllImport( SMTM_DLL)]
		public static extern int PreCalibration(RAT rat, Int32 index);
		[DllImport( SMTM_DLL)]
		public static extern int PreCalibration_LossFromParam( RAT rat, Int32 index );
		[DllImport( SMTM_DLL)]
		public static extern int SetAttenByTable(RAT rat, atten_set_table attentable, Int32 index);
		/// <summary>
		/// Here, and in the HRun, LRun, CRun and TRun imports below, index comes fourth, ahead of
		/// useLossFromParam and table. The managed wrappers take index last and reorder it, so
		/// changes must match this declaration, not the wrapper's parameter list. Each bool crosses
		/// as a 4-byte Win32 BOOL by default.
		/// </summary>
		[DllImport( SMTM_DLL)]
		public static extern int ERunCalibrationAndTest(bool Calibration, bool Test, bool AntTest, Int32 index,bool useLossFromParam,atten_set_table table);
		/// <summary>
		/// result is passed by ref, so it is copied to the DLL and back, and the caller's struct
		/// afterwards holds whatever the DLL wrote into it.
		/// </summary>
		[DllImport( SMTM_DLL)]
		public static extern int ETestRXByParam(GSM_BAND band, Int32 rx_channle, ref edge_rx_quality result, bool b_rxlevel, bool b_rxber, bool b_rxrssi, Int32 index);
		[DllImport( SMTM_DLL)]
		public static extern int ETestTXByParam(GSM_BAND band, Int32 tx_channle, ref edge_tx_quality result, bool b_minpower, bool b_maxpower, bool b_burstMatch, bool b_switchSpectrum, bool b_moulationSpectrum, bool b_freqErro, bool b_phaseErr, bool b_EVM, bool b_maxpowercurr, Int32 index);
		[DllImport( SMTM_DLL)]
		public static extern int ECalByParam(GSM_BAND band, Int32 index);
		[DllImport( SMTM_DLL)]
		public static extern int HRunCalibrationAndTest(bool Calibration, bool Test, bool AntTest, Int32 index,bool useLossFromParam,atten_set_table table);
		[DllImport( SMTM_DLL)]
		public static extern int HTestTxByParam(HSPA_BAND band, Int32 dlchannel, ref hspa_tx_quality result, bool b_minpower, bool b_maxpower, bool b_EVM, bool b_FreqErr, bool b_SEM, bool b_ACLR, bool b_OBW, bool b_PCDE, bool b_maxpowercurrent, bool b_powerloop, bool b_ILPC, Int32 index);
		[DllImport( SMTM_DLL)]
		public static extern int HTestRxByParam(HSPA_BAND band, Int32 dlchannel, ref hspa_rx_quality result, bool b_RSSI1, bool b_RSSI2, bool b_RSCP1, bool b_BER, bool b_rssiloop, Int32 index);
		[DllImport( SMTM_DLL)]
		public static extern int HCalByParam(HSPA_BAND band, Int32 index);
		[DllImport( SMTM_DLL)]
		public static extern int LRunCalibrationAndTest(bool Calibration, bool Test, bool AntTest, Int32 index,bool useLossFromParam,atten_set_table table);
		[DllImport( SMTM_DLL)]
		public static extern int LTestTXByParam(LTE_BAND band, Int32 tx_freq, ref lte_tx_quality tx_result, bool b_maxpower, bool b_EVM, bool b_FreqErr, bool b_IQ, bool b_ACLR, bool b_SpectrumFlatness, bool b_SpecturmEmission, bool b_SEM, bool b_MagErr, bool b_PhaseErr, bool b_maxpowercurrent,bool b_loopPower, Int32 index);
		[DllImport( SMTM_DLL)]
		public static extern int LTestRXByParam(LTE_BAND band, Int32 tx_freq, ref lte_rx_quality rx_result, bool b_RSRP, bool b_RSSI, bool b_Fer, bool b_CINR, bool b_RSRQ, bool b_RSRP2, bool b_RSSI2, bool b_Fer2, bool b_CINR2, bool b_RSRQ2, bool b_RSRP3, bool b_RSRP4, bool b_RSRP5, bool b_RSRP6, bool b_CINR3, bool b_CINR4, bool b_CINR5, bool b_CINR6, bool b_Fer3, bool b_Fer4, bool b_Fer5, bool b_Fer6, bool b_looprssi, Int32 index);
		[DllImport( SMTM_DLL)]
		public static extern int LCalByParam(LTE_BAND band, Int32 index);	
		[DllImport( SMTM_DLL)]
		public static extern int CRunCalibrationAndTest(bool Calibration, bool Test, bool AntTest, Int32 index,bool useLossFromParam,atten_set_table table);
		/// <summary>
		/// The CDMA imports take band as a plain Int32 where the other standards use a band enum,
		/// so no enum type limits the values passed.
		/// </summary>
		[DllImport( SMTM_DLL)]
		public static extern int CTestRXByParam(Int32 band, Int32 channel, ref cdma_rx_quality rx_result, bool b_rssi1, bool b_rssi2, bool b_fer, bool b_loopRssi, Int32 index);
		[DllImport( SMTM_DLL)]
		public static extern int CTestTXByParam(Int32 band, Int32 channel, ref cdma_tx_meas tx_result, bool b_TimingErr, bool b_minpower, bool b_maxpower, bool b_evm, bool b_rho, bool b_FreqErr, bool b_SpuriousEmmision, bool b_maxpowercurrent, bool b_looppower,bool b_Splatter, Int32 index);
		[DllImport( SMTM_DLL)]
		public static extern int CCalByParam(Int32 band, Int32 index);
		[DllImport( SMTM_DLL)]
		public static extern int TRunCalibrationAndTest(bool Calibration, bool Test, bool AntTest, Int32 index,bool useLossFromParam,atten_set_table table);
		[DllImport( SMTM_DLL)]
		public static extern int TTestRXByParam(TDSCDMA_BAND band, Int32 channel, ref tdscdma_rx_quality result, bool b_ber, bool b_rssi_loop, Int32 index);
		[DllImport( SMTM_DLL)]
		public static extern int TTestTXByParam(TDSCDMA_BAND band, Int32 channel, ref tdscdma_tx_quality result, bool b_maxpower, bool b_EVM, bool b_FreqErr, bool b_Sem, bool b_ACLR, bool b_OBW, bool b_maxpowercurr, bool b_loop_power, bool b_CLPC, bool b_PVT, Int32 index);
		[DllImport( SMTM_DLL)]
		public static extern int TCalByParam(TDSCDMA_BAND band, Int32 index);

		public SMTMAPI()
		{

		}
		/// <summary>
		/// Both the constructor and this finalizer are empty. Collecting the object therefore never
		/// calls DestroyCTestFunctionAPI; the native environment for an index lasts until that call
		/// is made explicitly.
		/// </summary>
		~SMTMAPI()
		{

		}
		/// <summary>
		/// 销毁测试API环境
		/// </summary>
		public void destroyCTestFunctionAPI(Int32 index)
		{
			// Returns nothing because the DLL's Int32 status is not passed on. Call the static
			// DestroyCTestFunctionAPI directly when the result matters.
			SMTMAPI.DestroyCTestFunctionAPI(index);
		}
		/// <summary>
		/// 创建测试API环境
		/// </summary>
		public void createCTestFunctionAPI(Int32 index)
		{
			SMTMAPI.CreateCTestFunctionAPI(index);
		}
		/// <summary>
		/// 设置配置参数所在的目录
		/// </summary>
		public void setConfigParamFolder(String folder, Int32 index)
		{
			// The DLL's Int32 status is not passed on here either. Use the static
			// SetConfigParamFolder to see it.
			SMTMAPI.SetConfigParamFolder(folder, index);
		}
		/// <summary>
		/// 测试API动态链接库是否加载正常
		/// </summary>
		public void aPITest(Int32 index)
		{
			// APITest returns an int that this wrapper does not pass on, so this call alone cannot
			// report whether the DLL responded.
			SMTMAPI.APITest(index);
	
		}
		/// <summary>
		/// 设置日志接口
		/// </summary>
		/// <returns>成功返回0失败返回-1</returns>
		public Int32 setLogFunction(  System.IntPtr fpgetLog,
									System.IntPtr fpGetResult,
									Int32 LogSave,
			                        Int32 LogThread, Int32 index)
		{
			// LogSave and LogThread are forwarded as raw Int32 values with no range check in
			// managed code.
			return SMTMAPI.SetLogFunction(fpgetLog, fpGetResult, LogSave, LogThread,index);
		}
		/// <summary>
		/// 加密Binary文件
		/// </summary>
		public Int32 makeEncryptBinary(String folder, Int32 index)
		{
			return SMTMAPI.MakeEncryptBinary(folder, index);
		}
		/// <summary>
		/// 解密Binary文件
		/// </summary>
		public Int32 deCryptBinary2Txt(String folder, Int32 index)
		{
			return SMTMAPI.DeCryptBinary2Txt(folder, index);
		}
		/// <summary>
		/// This and the other pre and after wrappers return the DLL's status unchanged and add no
		/// checks.
		/// </summary>
		public Int32 afterFinalTest(RAT rat, Int32 index)
		{
			return SMTMAPI.AfterFinalTest(rat, index);
		}
		public Int32 preFinalTest(RAT rat, Int32 index)
		{
			return SMTMAPI.PreFinalTest(rat, index);
		}
		public Int32 preCalibration_LossFromParam(RAT rat, Int32 index)
		{
			return SMTMAPI.PreCalibration_LossFromParam(rat, index);

		}
		public Int32 afterCalibration(RAT rat, Int32 index)
		{
			return SMTMAPI.AfterCalibration(rat, index);
		}
		public Int32 preCalibration(RAT rat, Int32 index)
		{
			return SMTMAPI.PreCalibration(rat, index);
		}
		public Int32 preFinalTest_LossFromParam(RAT rat, Int32 index)
		{
			return SMTMAPI.PreFinalTest_LossFromParam(rat, index);

		}
		/// <summary>
		/// 设置衰减表头信息
		/// </summary>
		public Int32 setAttenByTable(RAT rat, atten_set_table attentable,Int32 index)
		{
			return SMTMAPI.SetAttenByTable(rat, attentable, index);
		}
		/// <summary>
		/// 根据参数获取接收性能
		/// </summary>
		/// <param name="band">需要测试的频带</param>
		/// <param name="rx_channle">接收频道号</param>
		/// <param name="result">接收性能结构体</param>
		/// <param name="b_rxlevel">使能RX电平测量</param>
		/// <param name="b_rxber">使能RX误码率测量</param>
		/// <param name="b_rxrssi">使能RX RSSI测量</param>
		/// <param name="index">UPP指针索引</param>
		/// <returns>成功返回0,失败返回-1</returns>
		public Int32 eTestRXByParam(	GSM_BAND band, Int32 rx_channle, ref edge_rx_quality result,
			bool b_rxlevel,
			bool b_rxber,
			bool b_rxrssi, 
			Int32 index)
		{
			// Forwards in the same order as the import; the caller's result struct is updated
			// through the ref.
			return SMTMAPI.ETestRXByParam(	band,
				rx_channle,
				ref result,
				b_rxlevel,
				b_rxber,
				b_rxrssi,
				index);
		}
		/// <summary>
		/// 获取发射性能		
		/// </summary>
		/// <param name="band">需要测试的频带</param>
		/// <param name="tx_channle">发射频道号</param>
		/// <param name="result">发射性能结构体</param>
		/// <param name="b_minpower">使能最小发射功率</param>
		/// <param name="b_maxpower">使能最大发射功率</param>
		/// <param name="b_burstMatch">使能发射脉冲匹配测量</param>
		/// <param name="b_switchSpectrum">使能发射开关谱</param>
		/// <param name="b_moulationSpectrum">使能发射调制模谱</param>
		/// <param name="b_freqErro">使能发射频率误差</param>
		/// <param name="b_phaseErr">使能发射相位误差</param>
		/// <param name="b_EVM">使能发射EVM</param>
		/// <param name="index">UPP指针索引</param>
		/// <returns>成功返回0,失败返回-1</returns>
		public Int32 eTestTXByParam(	GSM_BAND band, Int32 tx_channle, ref edge_tx_quality result,
			bool b_minpower,
			bool b_maxpower,
			bool b_burstMatch,
			bool b_switchSpectrum,
			bool b_moulationSpectrum,
			bool b_freqErro,
			bool b_phaseErr,
			bool b_EVM,
		    bool b_maxpowercurr,
			Int32 index)
		{
			// Forwards thirteen arguments in import order, nine of them bools. Swapping two
			// adjacent bools compiles silently but enables the wrong measurement, so keep this
			// list aligned with the ETestTXByParam declaration.
			return SMTMAPI.ETestTXByParam(band,
				tx_channle,
				ref result,
				b_minpower,
				b_maxpower,
				b_burstMatch,
				b_switchSpectrum,
				b_moulationSpectrum,
				b_freqErro,
				b_phaseErr,
				b_EVM,
			    b_maxpowercurr,
				index);
		}
		/// <summary>
		/// 校准发射功率
		/// </summary>
		public Int32 eCalByParam(GSM_BAND band, Int32 index)
		{
			// The band enum is passed to the DLL as its underlying integer value.
			return SMTMAPI.ECalByParam(band, index);
		}
		/// <summary>
		/// GSM,EDGE校准并测试呼出
		/// </summary>
		/// <param name="Calibration">是否校准</param>
		/// <param name="Test">是否测试</param>
		/// <param name="AntTest">是否测试天线</param>
		/// <param name="useLossFromParam">是否使用衰减表</param>
		/// <param name="table">衰减表信息</param>
		/// <param name="index">UPP指针索引</param>
		public Int32 eRunCalibrationAndTest(	bool Calibration,
										bool Test,
										bool AntTest,
			bool useLossFromParam,atten_set_table table,
										Int32 index)
		{
			// Moves index from last in the wrapper to fourth in the import, matching the native
			// signature.
			return SMTMAPI.ERunCalibrationAndTest(Calibration, Test, AntTest, index,useLossFromParam,table);
		}
		/// <summary>
		/// HSPA校准并测试呼出
		/// </summary>
		/// <param name="Calibration">是否校准</param>
		/// <param name="Test">是否测试</param>
		/// <param name="AntTest">是否测试天线</param>
		/// <param name="useLossFromParam">是否使用衰减表</param>
		/// <param name="table">衰减表信息</param>
		/// <param name="index">UPP指针索引</param>
		public Int32 hRunCalibrationAndTest(	bool Calibration,
										bool Test,
										bool AntTest,
			bool useLossFromParam,atten_set_table table,
										Int32 index)
		{
			// Same reordering of index as eRunCalibrationAndTest, but calls the HSPA export.
			return SMTMAPI.HRunCalibrationAndTest(Calibration, Test, AntTest, index,useLossFromParam,table);
		}
		/// <summary>
		/// LTE校准并测试呼出
		/// </summary>
		/// <param name="Calibration">是否校准</param>
		/// <param name="Test">是否测试</param>
		/// <param name="AntTest">是否测试天线</param>
		/// <param name="useLossFromParam">是否使用衰减表</param>
		/// <param name="table">衰减表信息</param>
		/// <param name="index">UPP指针索引</param>
		public Int32 lRunCalibrationAndTest(	bool Calibration,
										bool Test,
										bool AntTest,
			bool useLossFromParam,atten_set_table table,
										Int32 index)
		{
			// Same reordering of index, but calls the LTE export.
			return SMTMAPI.LRunCalibrationAndTest(Calibration, Test, AntTest, index,useLossFromParam,table);
		}
		/// <summary>
		/// CDMA校准并测试
		/// </summary>
		/// <param name="Calibration">是否校准</param>
		/// <param name="Test">是否测试</param>
		/// <param name="AntTest">是否测试天线</param>
		/// <param name="useLossFromParam">是否使用衰减表</param>
		/// <param name="table">衰减表信息</param>
		/// <param name="index">UPP指针索引</param>
		public Int32 cRunCalibrationAndTest(	bool Calibration,
										bool Test,
										bool AntTest,
			bool useLossFromParam,atten_set_table table,
										Int32 index)
		{
			// Same reordering of index, but calls the CDMA export.
			return SMTMAPI.CRunCalibrationAndTest(Calibration, Test, AntTest, index,useLossFromParam,table);
		}
		/// <summary>
		/// TDD校准并测试呼出
		/// </summary>
		/// <param name="Calibration">是否校准</param>
		/// <param name="Test">是否测试</param>
		/// <param name="AntTest">是否测试天线</param>
		/// <param name="useLossFromParam">是否使用衰减表</param>
		/// <param name="table">衰减表信息</param>
		/// <param name="index">UPP指针索引</param>
		public Int32 tRunCalibrationAndTest(	bool Calibration,
										bool Test,
										bool AntTest,
			bool useLossFromParam,atten_set_table table,
										Int32 index)
		{
			// Same reordering of index, but calls the TD-SCDMA export.
			return SMTMAPI.TRunCalibrationAndTest(Calibration, Test, AntTest, index,useLossFromParam,table);
		}
		/// <summary>
		/// 获取HSPA发射的性能
		/// </summary>
		public Int32 hTestTxByParam(HSPA_BAND band, Int32 dlchannel, ref hspa_tx_quality result,
									bool b_minpower,
									bool b_maxpower,
									bool b_EVM,
									bool b_FreqErr,
									bool b_SEM,
									bool b_ACLR,
									bool b_OBW,
									bool b_PCDE,
									bool b_maxpowercurrent,
			                        bool b_powerloop,
			                        bool b_ILPC,
									Int32 index)
		{
			// Eleven measurement bools follow band, dlchannel and result, in import order from
			// b_minpower to b_ILPC.
			return SMTMAPI.HTestTxByParam(band,
				dlchannel,
				ref result,
				b_minpower,
				b_maxpower,
				b_EVM,
				b_FreqErr,
				b_SEM,
				b_ACLR,
				b_OBW,
				b_PCDE,
				b_maxpowercurrent,
			    b_powerloop,
			    b_ILPC,
				index);
		}
		/// <summary>
		/// 获取HSPA接收性能
		/// </summary>
		public Int32 hTestRxByParam(HSPA_BAND band, Int32 dlchannel, ref hspa_rx_quality result,
									bool b_RSSI1,
									bool b_RSSI2,
									bool b_RSCP1,
									bool b_BER,
			                        bool b_rssiloop,
									Int32 index)
		{
			// Five switches, b_RSSI1 to b_rssiloop, sit between result and index.
			return SMTMAPI.HTestRxByParam(	band,
				dlchannel, 
				ref result, 
				b_RSSI1, 
				b_RSSI2, 
				b_RSCP1, 
				b_BER,
			    b_rssiloop,
				index);
		}
		/// <summary>
		/// 校准HSPA功率
		/// </summary>
		public Int32 hCalByParam(HSPA_BAND band, Int32 index)
		{
			return SMTMAPI.HCalByParam(band, index);
		}
		/// <summary>
		/// 获取LTE发射性能
		/// </summary>
		public Int32 lTestTXByParam(	LTE_BAND band, Int32 tx_freq, ref lte_tx_quality tx_result,
									bool b_maxpower,
									bool b_EVM,
									bool b_FreqErr,
									bool b_IQ,
									bool b_ACLR,
									bool b_SpectrumFlatness,
									bool b_SpecturmEmission,
									bool b_SEM,
									bool b_MagErr,
									bool b_PhaseErr,
									bool b_maxpowercurrent,
									bool b_loopPower,
									Int32 index)
		{
			// The second argument, tx_freq, is forwarded as is, and twelve measurement bools
			// follow tx_result in import order.
			return SMTMAPI.LTestTXByParam(	band,
				tx_freq,
				ref  tx_result,
				b_maxpower,
				b_EVM,
				b_FreqErr,
				b_IQ,
				b_ACLR,
				b_SpectrumFlatness,
				b_SpecturmEmission,
				b_SEM,
				b_MagErr,
				b_PhaseErr,
				b_maxpowercurrent,
				b_loopPower,
				index);
		}

		/// <summary>
		/// 获取LTE接收性能
		/// </summary>
		public Int32 lTestRXByParam(	LTE_BAND band, Int32 tx_freq, ref lte_rx_quality rx_result,
									bool b_RSRP	,
									bool b_RSSI,
									bool b_Fer	,
									bool b_CINR,
									bool b_RSRQ,
									bool b_RSRP2	,
									bool b_RSSI2,
									bool b_Fer2	,
									bool b_CINR2,
									bool b_RSRQ2,
									bool b_RSRP3	,
									bool b_RSRP4	,
									bool b_RSRP5	,
									bool b_RSRP6	,
									bool b_CINR3,
									bool b_CINR4,
									bool b_CINR5,
									bool b_CINR6,
									bool b_Fer3	,
									bool b_Fer4	,
									bool b_Fer5	,
									bool b_Fer6	,
									bool b_looprssi,
									Int32 index)
		{
			// Twenty-three positional bools: five switches for the first set, five suffixed 2 for
			// the second, then RSRP, CINR and FER for sets 3 to 6, and finally loop RSSI. One
			// misplaced argument shifts every switch after it.
			return SMTMAPI.LTestRXByParam(	band,
				tx_freq,
				ref  rx_result,
				b_RSRP	,
				b_RSSI,
				b_Fer	,
				b_CINR,
				b_RSRQ,
				b_RSRP2	,
				b_RSSI2,
				b_Fer2	,
				b_CINR2,
				b_RSRQ2,
				b_RSRP3	,
				b_RSRP4	,
				b_RSRP5	,
				b_RSRP6	,
				b_CINR3,
				b_CINR4,
				b_CINR5,
				b_CINR6,
				b_Fer3	,
				b_Fer4	,
				b_Fer5	,
				b_Fer6	,
				b_looprssi,
				index);
		}

		/// <summary>
		/// 校准LTE功率
		/// </summary>
		public Int32 lCalByParam(LTE_BAND band, Int32 index)
		{
			// The LTE_BAND value is passed to the DLL as its underlying integer.
			return SMTMAPI.LCalByParam(band, index);
		}

		/// <summary>
		/// 获取CDMA接收性能
		/// </summary>
		public Int32 cTestRXByParam(Int32 band,
											Int32 channel,
											ref cdma_rx_quality rx_result,
											bool b_rssi1,
											bool b_rssi2,
											bool b_fer,
											bool b_loopRssi,
											Int32 index)
		{
			// band is a plain Int32 here and is forwarded without checking.
			return SMTMAPI.CTestRXByParam(	band,
				channel,
				ref rx_result,
				b_rssi1,
				b_rssi2,
				b_fer,
				b_loopRssi,
				index);
		}
		/// <summary>
		/// 获取CDMA发射性能
		/// </summary>
		public Int32 cTestTXByParam(Int32 band,
											Int32 channel,
											ref cdma_tx_meas tx_result,
											bool b_TimingErr,
											bool b_minpower,
											bool b_maxpower,
											bool b_evm,
											bool b_rho,
											bool b_FreqErr,
											bool b_SpuriousEmmision,
											bool b_maxpowercurrent,
											bool b_looppower,
											bool b_Splatter,
											Int32 index)
		{
			// Ten bools, from b_TimingErr to b_Splatter, follow tx_result in import order.
			return SMTMAPI.CTestTXByParam(	band,
				channel,
				ref tx_result,
				b_TimingErr,
				b_minpower,
				b_maxpower,
				b_evm,
				b_rho,
				b_FreqErr,
				b_SpuriousEmmision,
				b_maxpowercurrent,
				b_looppower,
				b_Splatter,
				index);
		}
		/// <summary>
		/// 校准CDMA功率	
		/// </summary>
		public Int32 cCalByParam(Int32 band, Int32 index)
		{
			// band is forwarded as a raw Int32, as in the other CDMA calls.
			return SMTMAPI.CCalByParam(band, index);
		}
		/// <summary>
		/// 获取TDSCDMA接收性能
		/// </summary>
		public Int32 tTestRXByParam(TDSCDMA_BAND band, Int32 channel, ref tdscdma_rx_quality result,
											bool b_ber, 
											bool b_rssi_loop, 
											Int32 index)
		{
			// Only two switches, b_ber and b_rssi_loop, choose the TD-SCDMA receive measurements.
			return SMTMAPI.TTestRXByParam(	band, 
				channel, 
				ref result, 
				b_ber,
				b_rssi_loop,
				index);
		}
		/// <summary>
		/// 获取TDSCDMA发射性能
		/// </summary>
		public Int32 tTestTXByParam(TDSCDMA_BAND band, Int32 channel, ref tdscdma_tx_quality result, 
											bool b_maxpower,
											bool b_EVM,
											bool b_FreqErr,
											bool b_Sem,
											bool b_ACLR,
											bool b_OBW,
											bool b_maxpowercurr,
											bool b_loop_power,
											bool b_CLPC,
											bool b_PVT,
											Int32 index)
		{
			// Ten bools, from b_maxpower to b_PVT, follow result in import order.
			return SMTMAPI.TTestTXByParam(	band,
				channel,
				ref result,
				b_maxpower,
				b_EVM,
				b_FreqErr,
				b_Sem,
				b_ACLR,
				b_OBW,
				b_maxpowercurr,
				b_loop_power,
				b_CLPC,
				b_PVT,
				index);
		}
		/// <summary>
		/// 校准TDSCDMA功率
		/// </summary>
		public Int32 tCalByParam(TDSCDMA_BAND band, Int32 index)
		{
			// The TDSCDMA_BAND value is passed to the DLL as its underlying integer.
			return SMTMAPI.TCalByParam(band, index);
		}
		/// <summary>
		/// 设置大功率电流测量回调函数
		/// </summary>
		public Int32 setMaxPowerCurrentMeasureCallBack(MeasureCurrent fpMCurrent, Int32 index)
		{
			// fpMCurrent must stay referenced by the caller after this returns, for as long as the
			// DLL may call it.
			return SMTMAPI.SetMaxPowerCurrentMeasureCallBack(fpMCurrent, index);
		}
		/// <summary>
		/// 设置设备读写函数
		/// </summary>
		public Int32 setDeviceInterfaceAdapter(DeviceOperation DevOpp , Int32 ReadALL, Int32 index)
		{
			// DevOpp is copied into the call, and ReadALL is forwarded as a raw Int32. The field
			// order and pointer lifetime rules are those given at the import.
			return SMTMAPI.SetDeviceInterfaceAdapter(DevOpp, ReadALL, index);
		}
	};
}
