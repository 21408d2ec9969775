/*
 * Provides the SIM slot 1 insert and remove prompts to the SIM card switch test base; all other
 * behavior comes from that base.
 */
using System.Windows.Forms;
using System.Xml.Serialization;
using ZendaZa;

namespace RendaVio
{
    public class SimCard1SwitchFtmTcmd : TcmdFtmSimCardSwitchTest
    {
        string TAG { get { return GetType().FullName; } }

        protected override string InsertPrompt
        {
            get { return Moto.Locale.Xlate("Insert a SIM card into SIM slot 1."); }
        }

        protected override string RemovePrompt
        {
            get { return Moto.Locale.Xlate("Remove the SIM card from SIM slot 1."); }
        }
    }
}
