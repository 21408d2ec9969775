using System.Runtime.InteropServices;

namespace SMTM_SHARP_DEMO
{
    /// @struct atten_set_table
    /// @~english
    /// 	Data structure for setting RFIO parameters for PYREA APIs.
    /// 	It holds the calibrated frequency points and the corresponding loss values
    /// 	for the transmit, receive and diversity receive paths.
    /// @~chinese
    /// 	PYREA应用程序接口中用于设置射频输入输出口参数的数据结构
    /// @~
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct atten_set_table
    {
        /// @~english
        /// @var atten_set_table::num_loss_tx
        ///  number of tx calibration points. If in need of N tx lines' setting, N
        /// 	should be passed in
        /// @~chinese
        /// @var atten_set_table::num_loss_tx
        ///  发射方向校准点的数量
        public int num_loss_tx;
        /// @~english
        /// @var atten_set_table::tx_freqmhz[100]
        ///  tansmit calibrated frequency
        /// @~chinese
        /// @var atten_set_table::tx_freqmhz[100]
        ///  发射方向的用于校准的频点
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
        public float[] tx_freqmhz;
        /// @~english
        /// @var atten_set_table::tx_lossvalue[100]
        ///  tansmist losses corresponding to above calibrated frequency points
        /// @~chinese
        /// @var atten_set_table::tx_lossvalue[100]
        ///  与上面发射方向的用于校准的频点对应的补偿值
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
        public float[] tx_lossvalue;

        /// @~english
        /// @var atten_set_table::num_loss_rx
        ///  number of rx calibration points. If in need of N rx lines' setting, N
        /// 	should be passed in
        /// @~chinese
        /// @var atten_set_table::num_loss_rx
        ///  接受方向校准点的数量
        public int num_loss_rx;
        /// @~english
        /// @var atten_set_table::rx_freqmhz[100]
        ///  rx calibrated frequency
        /// @~chinese
        /// @var atten_set_table::rx_freqmhz[100]
        ///  接受方向的用于校准的频点
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
        public float[] rx_freqmhz;
        /// @~english
        /// @var atten_set_table::rx_lossvalue[100]
        ///  rx loss corresponding to above calibrated frequency points
        /// @~chinese
        /// @var atten_set_table::rx_lossvalue[100]
        ///  与上面接受方向的用于校准的频点对应的补偿值
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
        public float[] rx_lossvalue;

        ///@~english
        /// @var atten_set_table::num_loss_drx
        ///  number of diversity rx calibration points. If in need of N diversity rx lines' setting, N
        /// 	should be passed in
        /// @~chinese
        /// @var atten_set_table::num_loss_drx
        ///  分集接受方向的数量
        public int num_loss_drx;

        /// @~english
        /// @var atten_set_table::drx_freqmhz[100]
        ///  diversity rx calibrated frequency
        /// @~chinese
        /// @var atten_set_table::drx_freqmhz[100]
        ///  分集接受方向的用于校准的频点
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
        public float[] drx_freqmhz;

        /// @~english
        /// @var atten_set_table::drx_lossvalue[100]
        ///  diversity rx loss in db corresponding to above calibrated frequency points
        /// @~chinese
        /// @var atten_set_table::drx_lossvalue[100]
        ///  与上面分集接受方向的用于校准的频点对应的以db为计量单位的补偿值
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
        public float[] drx_lossvalue;
        /// @~english constructor for array fixed size
        /// @~chinese 构造函数
        public atten_set_table(int numtx, int numrx, int numdrx)
        {
            // All six arrays must be allocated even when unused, because ByValArray marshalling
            // needs exactly SizeConst elements.
            num_loss_tx = numtx;
            tx_freqmhz = new float[100];
            tx_lossvalue = new float[100];

            num_loss_rx = numrx;
            rx_freqmhz = new float[100];
            rx_lossvalue = new float[100];

            num_loss_drx = numdrx;
            drx_freqmhz = new float[100];
            drx_lossvalue = new float[100];
        }

        /// <summary>
        /// Without diversity receive, num_loss_drx is zero while its arrays are still allocated so
        /// the marshalled size stays fixed.
        /// </summary>
        public atten_set_table(int numtx, int numrx)
        {
            num_loss_tx = numtx;
            tx_freqmhz = new float[100];
            tx_lossvalue = new float[100];

            num_loss_rx = numrx;
            rx_freqmhz = new float[100];
            rx_lossvalue = new float[100];

            num_loss_drx = 0;
            drx_freqmhz = new float[100];
            drx_lossvalue = new float[100];
        }
    }
}
