namespace RendaVio.Tests.TCMD {

    using System;
    using global::Moto;

    ///-------------------------------------------------------------------------------------------------
    /// <summary>   Update the refurbish date and state tcmd. </summary>
    /// <seealso cref="TcmdTest"/>
    ///-------------------------------------------------------------------------------------------------
    public class UpdateRefurbishDateAndStateTcmd : TcmdTest {

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   The tag. </summary>
        ///-------------------------------------------------------------------------------------------------
        private string TAG => GetType().FullName;

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   The test run. </summary>
        /// <param name="device">   The device. </param>
        /// <param name="cache">    The cache. </param>
        /// <returns>   An ZendaZa.StepResult. </returns>
        ///-------------------------------------------------------------------------------------------------
        protected override ZendaZa.StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache) {

            // CO-0137375: if same unit shipped/sold again and undergoes refurbish again,
            // this #383 attribute will not be updated with new timestamp.

            // #266 [ENABLE |DISABLE ] butomode
            // #38  [BUTOMODE 05 TRUE</TCMD> | BUTOMODE 06 FALSE</TCMD>]

            // set attribute? #38= 0005 0000 01
            tcmd.Stelem("275E000A0000000101");

            // set time stamp #383 (new time)
            DateTime date = new DateTime(1970, 1, 1);
            // The epoch is moved six hours earlier, so the millisecond count comes out six hours
            // larger than local time measured from 1970-01-01.
            date = date.AddHours(-6);
            // DateTime.Now is local time, so the value depends on the station's time zone setting.
            TimeSpan ts = DateTime.Now.Subtract(date);
            // The milliseconds are truncated to a whole number; about 1.7e12 needs only 41 bits,
            // so it fits in a long.
            long value = (long)ts.TotalMilliseconds;
            byte[] tsBytes = Moto.Convert.LongToBytes(value);
            // The hex string comes from LongToBytes, so byte order and width follow that helper.
            string tsString = Moto.Convert.BytesToHex(tsBytes);
            // It is left-padded to 16 hex characters, which is 8 bytes, to match the length field
            // 00000008 in the command prefix.
            tsString = tsString.PadLeft(16, '0');
            // The date is written after the state command; the step returns Pass without checking
            // either reply.
            tcmd.Stelem("275E000900000008" + tsString);

            // Pass is returned whatever the device did with the writes.
            return ZendaZa.StepResult.Passed;
        }
    }
}
