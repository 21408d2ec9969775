/*
 * Declares a power supply reached at an address through a selected control interface, VISA type
 * and channel. Calls reset it, send raw writes and reads, and set voltage, current, current
 * limits, response mode, output state, measure range and capacitance compensation. Output can be
 * turned on or off, and current comes back as a double.
 */
namespace ZendaZa
{
    public interface IPowerSupply
    {
        string psAddress
        {
            get; set;
        }

        TestSetControlInterfaceType psControlInterfaceType
        {
            get; set;
        }
        VISATYPE visaType
        {
            get; set;
        }
        int PowerSupplyChannel
        {
            get; set;
        }

        void Reset();
        void Write(string output);
        /// <summary>
        /// Read takes the text to send and returns a string reply, while Write returns nothing.
        /// </summary>
        string Read(string output);
        string ReadOPC();
        void SetVoltage(double volt);
        void SetCurrent(double current);
        void SetOutputOn();
        void SetOutputOff();
        double ReadCurrent();
        void SetCurrentLimit(double currentLimit);
        void SetCurrentLimitType(string currentLimiType);
        void SetOutputResponseMode(string outputResponseMode);
        void SetOutputState(string outputState);
        double MeasureCurrent();
        void SetCurrentMeasureRange(string currentMeasureRange);
        void SetLoadCapacitanceCompensation(string capacitanceCompensation);
    }
}
