/*
 * Declares the managed side of a second Java interface, device/common/ISamService, in the same
 * binding style: each member maps to a Java method by name and JNI signature. ISamServiceInvoker
 * resolves the handler that relays each call.
 */
using Android.Runtime;
using Android.OS;
using Java.Interop;

namespace Device.Common
{
    [Register("device/common/ISamService", "", "Device.Common.ISamServiceInvoker")]
    public interface ISamService : global::Android.OS.IInterface
    {
        [Register("samClosePort", "()I", "GetSamClosePortHandler:Device.Common.ISamServiceInvoker, device.sdk.v3.2.1")]
        int SamClosePort() ;

        [Register("samGetPowerStatus", "()Z", "GetSamGetPowerStatusHandler:Device.Common.ISamServiceInvoker, device.sdk.v3.2.1")]
        bool SamGetPowerStatus() ;

        [Register("samOpenPort", "()I", "GetSamOpenPortHandler:Device.Common.ISamServiceInvoker, device.sdk.v3.2.1")]
        int SamOpenPort() ;

        /// <summary>
        /// The "(Z)I" signature takes a Java boolean and returns an int.
        /// </summary>
        [Register("samSetPowerOn", "(Z)I", "GetSamSetPowerOn_ZHandler:Device.Common.ISamServiceInvoker, device.sdk.v3.2.1")]
        int SamSetPowerOn(
            bool p0) ;

        /// <summary>
        /// The "([BI[BI)I" signature takes two byte-array and int pairs in order p0, p1, p2, p3,
        /// and returns an int.
        /// </summary>
        [Register("sam_CommandApdu", "([BI[BI)I", "GetSam_CommandApdu_arrayBIarrayBIHandler:Device.Common.ISamServiceInvoker, device.sdk.v3.2.1")]
        int Sam_CommandApdu(
            byte[] p0,
            int p1,
            byte[] p2,
            int p3) ;

        [Register("sam_CommandAtr", "()I", "GetSam_CommandAtrHandler:Device.Common.ISamServiceInvoker, device.sdk.v3.2.1")]
        int Sam_CommandAtr() ;

        [Register("sam_CommandPowerdown", "()I", "GetSam_CommandPowerdownHandler:Device.Common.ISamServiceInvoker, device.sdk.v3.2.1")]
        int Sam_CommandPowerdown() ;

        /// <summary>
        /// The leading "B" is a single Java byte, which is signed, so it binds to sbyte here, while
        /// Java byte arrays still bind to byte[].
        /// </summary>
        [Register("sam_direct_command", "(B[BI[BI)I", "GetSam_direct_command_BarrayBIarrayBIHandler:Device.Common.ISamServiceInvoker, device.sdk.v3.2.1")]
        int Sam_direct_command(
            sbyte p0,
            byte[] p1,
            int p2,
            byte[] p3,
            int p4) ;

        [Register("sam_get_atr_response", "([B)I", "GetSam_get_atr_response_arrayBHandler:Device.Common.ISamServiceInvoker, device.sdk.v3.2.1")]
        int Sam_get_atr_response(
            byte[] p0) ;
    }
}
