/*
 * Names the package file kinds with implicit values counted from 0 in declaration order, so
 * QC_Defaults_1 is 0 and Cal2G3G4G5GFR1SubSysDll is 37.
 */
namespace QcDefPackageContents
{
    public enum fileTypes
    {
        QC_Defaults_1,
        QC_Defaults_2,
        ESC_Parameters,
        QSC_V5_Parameters,
        APT_Characterization,
        APT_Characterization_v2,
        PA_Parameters,
        PA_Parameters_v2,
        Rf_Limit_File,
        Cal5gXtt,
        Cal5gParam,
        Cal5gSubSysDll,
        Ver5gXtt,
        Ver5gSubSysDll,
        /// <summary>
        /// The numbered Xtt members run consecutively, so Cal2G3G4G5GFR1Xtt_n is 13 + n, giving 14
        /// for _1 and 36 for _23; inserting a member anywhere above shifts every later value.
        /// </summary>
        Cal2G3G4G5GFR1Xtt_1,
        Cal2G3G4G5GFR1Xtt_2,
        Cal2G3G4G5GFR1Xtt_3,
        Cal2G3G4G5GFR1Xtt_4,
        Cal2G3G4G5GFR1Xtt_5,
        Cal2G3G4G5GFR1Xtt_6,
        Cal2G3G4G5GFR1Xtt_7,
        Cal2G3G4G5GFR1Xtt_8,
        Cal2G3G4G5GFR1Xtt_9,
        Cal2G3G4G5GFR1Xtt_10,
        Cal2G3G4G5GFR1Xtt_11,
        Cal2G3G4G5GFR1Xtt_12,
        Cal2G3G4G5GFR1Xtt_13,
        Cal2G3G4G5GFR1Xtt_14,
        Cal2G3G4G5GFR1Xtt_15,
        Cal2G3G4G5GFR1Xtt_16,
        Cal2G3G4G5GFR1Xtt_17,
        Cal2G3G4G5GFR1Xtt_18,
        Cal2G3G4G5GFR1Xtt_19,
        Cal2G3G4G5GFR1Xtt_20,
        Cal2G3G4G5GFR1Xtt_21,
        Cal2G3G4G5GFR1Xtt_22,
        Cal2G3G4G5GFR1Xtt_23,
        Cal2G3G4G5GFR1SubSysDll,
    }
}
