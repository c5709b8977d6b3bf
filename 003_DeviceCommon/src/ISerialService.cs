/*
 * Exposes a Java serial-port interface to .NET so that managed code can call it through the
 * Android runtime. Each Register attribute pairs a member with a Java method name and its JNI
 * signature. Each attribute also names a handler in ISerialServiceInvoker, which performs the
 * call. Every method except the two listing methods takes a string as its first argument.
 */
using System;
using Android.Runtime;

namespace Device.Common
{
	/// <summary>
	/// The first argument is the Java type name, and the third names the invoker type that wraps
	/// Java objects implementing this interface.
	/// </summary>
	[Register ("device/common/ISerialService", "", "Device.Common.ISerialServiceInvoker")]
	public interface ISerialService : global::Android.OS.IInterface, global::Java.Interop.IJavaPeerable
	{

		[global::Android.Runtime.Register ("close", "(Ljava/lang/String;)V", "GetClose_Ljava_lang_String_Handler:Device.Common.ISerialServiceInvoker, device.sdk.v3.2.1")]
		void Close (string p0);

		/// <summary>
		/// The JNI signature declares a string argument and returns an
		/// android.os.ParcelFileDescriptor object.
		/// </summary>
		[global::Android.Runtime.Register ("getParcelFileDescriptor", "(Ljava/lang/String;)Landroid/os/ParcelFileDescriptor;", "GetGetParcelFileDescriptor_Ljava_lang_String_Handler:Device.Common.ISerialServiceInvoker, device.sdk.v3.2.1")]
		global::Android.OS.ParcelFileDescriptor GetParcelFileDescriptor (string p0);

		[global::Android.Runtime.Register ("getSerialPortAllDevices", "()[Ljava/lang/String;", "GetGetSerialPortAllDevicesHandler:Device.Common.ISerialServiceInvoker, device.sdk.v3.2.1")]
		string [] GetSerialPortAllDevices ();

		[global::Android.Runtime.Register ("getSerialPortAllDevicesPath", "()[Ljava/lang/String;", "GetGetSerialPortAllDevicesPathHandler:Device.Common.ISerialServiceInvoker, device.sdk.v3.2.1")]
		string [] GetSerialPortAllDevicesPath ();

		/// <summary>
		/// The JNI signature (Ljava/lang/String;IIZ)Z maps to a string, two ints and a boolean, and
		/// returns a boolean.
		/// </summary>
		[global::Android.Runtime.Register ("open", "(Ljava/lang/String;IIZ)Z", "GetOpen_Ljava_lang_String_IIZHandler:Device.Common.ISerialServiceInvoker, device.sdk.v3.2.1")]
		bool Open (string p0, int p1, int p2, bool p3);

		/// <summary>
		/// The JNI signature takes a byte array and one int, and returns an int.
		/// </summary>
		[global::Android.Runtime.Register ("read", "(Ljava/lang/String;[BI)I", "GetRead_Ljava_lang_String_arrayBIHandler:Device.Common.ISerialServiceInvoker, device.sdk.v3.2.1")]
		int Read (string p0, byte[] p1, int p2);

		[global::Android.Runtime.Register ("sendBreak", "(Ljava/lang/String;)V", "GetSendBreak_Ljava_lang_String_Handler:Device.Common.ISerialServiceInvoker, device.sdk.v3.2.1")]
		void SendBreak (string p0);

		/// <summary>
		/// Unlike Read, this takes two ints after the byte array, and returns a boolean instead of
		/// an int.
		/// </summary>
		[global::Android.Runtime.Register ("write", "(Ljava/lang/String;[BII)Z", "GetWrite_Ljava_lang_String_arrayBIIHandler:Device.Common.ISerialServiceInvoker, device.sdk.v3.2.1")]
		bool Write (string p0, byte[] p1, int p2, int p3);

	}

}
