/*
 * Declares an instrument reached at Address through a selected control interface and VisaType. It
 * is driven by Preset, plain writes, and queries that return a string reply.
 */
namespace ZendaZa
{
    public interface IDMM
    {
        string Address
        {
            get; set;
        }

        TestSetControlInterfaceType ControlInterfaceType
        {
            get; set;
        }

        VISATYPE VisaType
        {
            get; set;
        }

        void Preset();
        void WriteCmd(string cmd);
        string QueryCmd(string cmd);
    }
}
