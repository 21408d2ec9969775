using System.Runtime.InteropServices;

namespace SoltaRa
{
	/// <summary>
	/// This interface provides the user interface to the PMInterface COM object.
	/// </summary>
	/// <remarks>
	/// Instantiate the PMInterface object as follows. 
	/// <para></para>
	/// Public DispWrapper DispObj = new DispWrapper();
	/// <para></para>
	/// Public PMInterface PMobj = (PMInterface)DispObj.CreateObject(this,"SoltaRa.PMInterface");
	/// </remarks>
	/// <example>
	/// To use the PMInterface
	///	<code>
	///	int    Available;
	///	string Reply;
	///	string UninitializedDevices;
	///	
	///	PM.Initialize();
	///	
	///	// All device commands are sent as strings.
	///	// To be consistent with this driver all device commands are terminated with a (\n).
	///	
	///	// writes the command (*RST) to the device.
	///	PM.SendString("*RST\n");
	///	
	///	// writes the command (*IDN?) to the device.
	///	Reply = PM.SendString("*IDN?\n");
	///	
	///	UninitializedDevices = PM.FindUninitializedDevices();
	///	Available = PM.IsDeviceAvailable(SerialNumber);
	///	
	///	// writes the command (Read?) to the device.
	///	Reply = PM.SendString("Read?\n");
	///	
	///	// This command close the port
	///	PM.Close();
	/// </code>
	/// </example>
    [System.Runtime.InteropServices.GuidAttribute("D1321946-C34D-4d1c-BC9A-F9170C58DB14")]
    public interface PMInterface
    {
        /// <summary>
        /// Returns the serial number of the USB power meter
        /// in decimal format. This will always return
        /// positive since the FT2232 EEPROM cannot store negative
        /// serial numbers.
        /// 
        /// The returned value is a 32 bit decimal value. Since
        /// the device serial number is 24 bit this value represents
        /// the unique 8 bit family code and the 24 bit serial number.
        /// </summary>

        int SerialNumber { get; set; }

        /// <summary>
        /// This method initializes the connection to the device.
        /// You must call this method before making
        /// any SendString() calls.
        /// </summary>
        void Initialize();

        /// <summary>
        /// This method sends a string command to the device.
        /// </summary>
        /// <param name="Command">A string expression or variable content.
        /// Must be a value command.
        /// </param>
        ///
 		/// <returns>
        /// The result of the device string returned as a string.
        /// </returns>
        string SendString(string Command);
        
        /// <summary>
        /// This method queries to see if the device with
        /// the entered serial number is available to the PC.
        /// </summary>
        /// <param name="SerialNumber">A unique 32-bit number where the
        /// high byte is the device type code with
        /// value of hexadecimal (0x12) (18 decimal). The 
        /// lower 24 bits represent the unique serial 
        /// number for this 8-bit family type
        /// </param>
        ///
 		/// <returns>A value telling whether the device is available.
        /// </returns>
        int IsDeviceAvailable(int SerialNumber);

		/// <summary>
        /// This method closes the connection session to the device.
        /// After doing a close no more instrument, commands can be
        /// issued.
        /// </summary>
        void Close();

		/// <summary>
        /// This method searches for all uninitialized devices of
        /// this type. The list is returned in a comma delimited
        /// string.
        /// </summary>
        ///
		/// <returns>The devices found, as a comma delimited string.
        /// </returns>
        string FindUninitializedDevices();
    }

    
}
