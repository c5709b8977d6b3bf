/*
 * Declares the managed side of a Java interface so .NET code can call it through the Android
 * binding layer. Each Register attribute on a member gives the Java method name, its JNI signature
 * and a handler name that resolves on IMsrServiceInvoker. Nothing here fixes an order of calls;
 * that rests with the Java implementation behind the interface.
 */
using System;

using Android.Runtime;
using Android.OS;
using Java.Interop;

namespace Device.Common
{
    /// <summary>
    /// The first argument is the Java type path, and the third names the invoker class that carries
    /// calls across to a Java object implementing this interface.
    /// </summary>
    [Register("device/common/IMsrService", "", "Device.Common.IMsrServiceInvoker")]
    public interface IMsrService : global::Android.OS.IInterface
    {
        /// <summary>
        /// <para>Gets the version number of the device’s firmware.</para>
        /// </summary>
        string FirmwareVersion
        {
            // The "()Ljava/lang/String;" signature means the Java getter takes no arguments and
            // returns a java.lang.String, which arrives here as a .NET string.
            [Register("getFirmwareVersion", "()Ljava/lang/String;", "GetGetFirmwareVersionHandler:Device.Common.IMsrServiceInvoker, device.sdk.v3.2.1")] get;
        }


        [Register("msr_Close", "()I", "GetMsr_CloseHandler:Device.Common.IMsrServiceInvoker, device.sdk.v3.2.1")]
        int Msr_Close() ;

        /// <summary>
        /// The "([B)[B" signature takes one Java byte array and returns one, so p0 and the result
        /// are both raw byte buffers.
        /// </summary>
        [Register("msr_Command", "([B)[B", "GetMsr_Command_arrayBHandler:Device.Common.IMsrServiceInvoker, device.sdk.v3.2.1")]
        byte[] Msr_Command(
            byte[] p0) ;

        /// <summary>
        /// The int argument maps to Java I, and the result is the Java device/common/MsrResult
        /// object surfaced through its managed MsrResult type.
        /// </summary>
        [Register("msr_GetData", "(I)Ldevice/common/MsrResult;", "GetMsr_GetData_IHandler:Device.Common.IMsrServiceInvoker, device.sdk.v3.2.1")]
        global::Device.Common.MsrResult Msr_GetData(
            int p0) ;

        /// <summary>
        /// The callback parameter is typed as the Java interface device/common/IMsrResultCallback,
        /// so the Java side can hold it and call back into .NET code.
        /// </summary>
        [Register("msr_Open", "(Ldevice/common/IMsrResultCallback;)I", "GetMsr_Open_Ldevice_common_IMsrResultCallback_Handler:Device.Common.IMsrServiceInvoker, device.sdk.v3.2.1")]
        int Msr_Open(
            global::Device.Common.IMsrResultCallback p0) ;

        [Register("msr_StartRead", "()I", "GetMsr_StartReadHandler:Device.Common.IMsrServiceInvoker, device.sdk.v3.2.1")]
        int Msr_StartRead() ;

        [Register("msr_StopRead", "()I", "GetMsr_StopReadHandler:Device.Common.IMsrServiceInvoker, device.sdk.v3.2.1")]
        int Msr_StopRead() ;

        /// <summary>
        /// The "([B[B)Z" signature takes two byte arrays in order p0 then p1 and returns a Java
        /// boolean.
        /// </summary>
        [Register("msr_UseEncryption", "([B[B)Z", "GetMsr_UseEncryption_arrayBarrayBHandler:Device.Common.IMsrServiceInvoker, device.sdk.v3.2.1")]
        bool Msr_UseEncryption(
            byte[] p0,
            byte[] p1) ;

        [Register("msr_endFirmwareUpdate", "()Z", "GetMsr_endFirmwareUpdateHandler:Device.Common.IMsrServiceInvoker, device.sdk.v3.2.1")]
        bool Msr_endFirmwareUpdate() ;

        [Register("msr_getEncryptionData", "()[B", "GetMsr_getEncryptionDataHandler:Device.Common.IMsrServiceInvoker, device.sdk.v3.2.1")]
        byte[] Msr_getEncryptionData() ;

        [Register("msr_rdi_clear", "()I", "GetMsr_rdi_clearHandler:Device.Common.IMsrServiceInvoker, device.sdk.v3.2.1")]
        int Msr_rdi_clear() ;

        [Register("msr_rdi_close", "()I", "GetMsr_rdi_closeHandler:Device.Common.IMsrServiceInvoker, device.sdk.v3.2.1")]
        int Msr_rdi_close() ;

        [Register("msr_rdi_enable", "(I)I", "GetMsr_rdi_enable_IHandler:Device.Common.IMsrServiceInvoker, device.sdk.v3.2.1")]
        int Msr_rdi_enable(
            int p0) ;

        [Register("msr_rdi_is_enabled", "()I", "GetMsr_rdi_is_enabledHandler:Device.Common.IMsrServiceInvoker, device.sdk.v3.2.1")]
        int Msr_rdi_is_enabled() ;

        [Register("msr_rdi_nelem", "()I", "GetMsr_rdi_nelemHandler:Device.Common.IMsrServiceInvoker, device.sdk.v3.2.1")]
        int Msr_rdi_nelem() ;

        [Register("msr_rdi_open", "()I", "GetMsr_rdi_openHandler:Device.Common.IMsrServiceInvoker, device.sdk.v3.2.1")]
        int Msr_rdi_open() ;

        /// <summary>
        /// The "([BI)I" signature pairs a byte array with an int and returns an int; Msr_rdi_write
        /// and Msr_sendFirmwareData share that parameter shape.
        /// </summary>
        [Register("msr_rdi_read", "([BI)I", "GetMsr_rdi_read_arrayBIHandler:Device.Common.IMsrServiceInvoker, device.sdk.v3.2.1")]
        int Msr_rdi_read(
            byte[] p0,
            int p1) ;

        [Register("msr_rdi_write", "([BI)I", "GetMsr_rdi_write_arrayBIHandler:Device.Common.IMsrServiceInvoker, device.sdk.v3.2.1")]
        int Msr_rdi_write(
            byte[] p0,
            int p1) ;

        [Register("msr_sendFirmwareData", "([BI)Z", "GetMsr_sendFirmwareData_arrayBIHandler:Device.Common.IMsrServiceInvoker, device.sdk.v3.2.1")]
        bool Msr_sendFirmwareData(
            byte[] p0,
            int p1) ;

        [Register("msr_startFirmwareUpdate", "()Z", "GetMsr_startFirmwareUpdateHandler:Device.Common.IMsrServiceInvoker, device.sdk.v3.2.1")]
        bool Msr_startFirmwareUpdate() ;

        /// <summary>
        /// The key arrives as a java.lang.String, and the "Z" return comes back as a bool.
        /// </summary>
        [Register("setPublicKey", "(Ljava/lang/String;)Z", "GetSetPublicKey_Ljava_lang_String_Handler:Device.Common.IMsrServiceInvoker, device.sdk.v3.2.1")]
        bool SetPublicKey(
            string p0) ;
    }
}
