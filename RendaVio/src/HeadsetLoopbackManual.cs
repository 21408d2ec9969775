using System;  // Object
using System.Collections.Generic;  // List

namespace RendaVio {

  /// <summary>
  /// HEADSET Loop Back
  /// 
  /// Plug in a headset.
  /// Start CQATest on the device by powering on the device in factory mode.
  /// CQA MENU MODE->AUDIO->Mic Loopback
  /// Speak into the headset mic
  /// Can you hear the loopback from headset earpiece clearly without distortion?
  /// 
  /// </summary>
  public class HeadsetLoopbackManual : ManualTest {
    // --------------------------------------------------------
    // Members
    // --------------------------------------------------------

    private string TAG {
      get {
        return GetType().FullName;  // Class name including namespace
      }
    }

    /// <summary>
    /// Nothing is sent to the device; the operator runs the loopback by hand and answers.
    /// </summary>
    protected override ZendaZa.StepResult TestRun( ZendaZa.IDevice device, ZendaZa.ICache cache ) {

      string prompt = Moto.Locale.Xlate( "1. Plug in a headset" );
      prompt += "\n" + Moto.Locale.Xlate( "2. Start CQATest on device by powering on the device in the factory mode." );
      prompt += "\n" + Moto.Locale.Xlate( "3. CQA MENU MODE->AUDIO->Mic Loopback" );
      prompt += "\n" + Moto.Locale.Xlate( "Speak into the headset mic. Can you hear the loopback from headset earpiece clearly without distortion?" );
      return ManualPrompt( prompt );


    }//TestRun


  }//class HeadsetLoopbackManual


}//namespace RendaVio
