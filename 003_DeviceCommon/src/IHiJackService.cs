using System;
using Android.Runtime;



namespace Device.Common
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='device.common']/interface[@name='IHiJackService']"
	[global::Android.Runtime.Register ("device/common/IHiJackService", "", "Device.Common.IHiJackServiceInvoker")]
	public interface IHiJackService : global::Android.OS.IInterface {
		
		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiJackService']/method[@name='getCurrentKCMapFile' and count(parameter)=0]"
		string CurrentKCMapFile {
			// The Java method is getCurrentKCMapFile with signature ()Ljava/lang/String;, meaning
			// no arguments and a java.lang.String result. The third argument names the handler on
			// IHiJackServiceInvoker inside the device.sdk.v3.2.1 assembly. Renaming the invoker
			// type or the assembly breaks that lookup at run time.
			[Register ("getCurrentKCMapFile", "()Ljava/lang/String;", "GetGetCurrentKCMapFileHandler:Device.Common.IHiJackServiceInvoker, device.sdk.v3.2.1")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiJackService']/method[@name='isUsingUnifiedKeycode' and count(parameter)=0]"
		bool IsUsingUnifiedKeycode {
			// "()Z" maps the Java boolean result to bool. The Java name keeps its "is" prefix here
			// while the C# property does not, so the Register name must still read
			// isUsingUnifiedKeycode.
			[Register ("isUsingUnifiedKeycode", "()Z", "GetIsUsingUnifiedKeycodeHandler:Device.Common.IHiJackServiceInvoker, device.sdk.v3.2.1")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiJackService']/method[@name='getRestrictInputMode' and count(parameter)=0]"
		bool RestrictInputMode {
			// The getter and the setter of RestrictInputMode are two separate Java methods, each
			// with its own Register entry and handler. Changing one signature does not update the
			// other, and both must keep the same boolean type for the property to stay one member.
			[Register ("getRestrictInputMode", "()Z", "GetGetRestrictInputModeHandler:Device.Common.IHiJackServiceInvoker, device.sdk.v3.2.1")]
			get;

			// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiJackService']/method[@name='setRestrictInputMode' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("setRestrictInputMode", "(Z)V", "GetSetRestrictInputMode_ZHandler:Device.Common.IHiJackServiceInvoker, device.sdk.v3.2.1")]
			set;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiJackService']/method[@name='getTestMode' and count(parameter)=0]"
		int TestMode {
			// "()I" is a 32-bit Java int returned as a C# int. The property is read-only because
			// only getTestMode is registered and no setter is bound.
			[Register ("getTestMode", "()I", "GetGetTestModeHandler:Device.Common.IHiJackServiceInvoker, device.sdk.v3.2.1")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiJackService']/method[@name='changeKCMapFile' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='byte[]']]"
		[Register ("changeKCMapFile", "(Ljava/lang/String;[B)I", "GetChangeKCMapFile_Ljava_lang_String_arrayBHandler:Device.Common.IHiJackServiceInvoker, device.sdk.v3.2.1")]
		int ChangeKCMapFile (string p0, byte[] p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiJackService']/method[@name='changeTrayIcon' and count(parameter)=4 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='boolean'] and parameter[4][@type='boolean']]"
		[Register ("changeTrayIcon", "(IIZZ)V", "GetChangeTrayIcon_IIZZHandler:Device.Common.IHiJackServiceInvoker, device.sdk.v3.2.1")]
		void ChangeTrayIcon (int p0, int p1, bool p2, bool p3);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiJackService']/method[@name='getAllHiJackData' and count(parameter)=0]"
		[Register ("getAllHiJackData", "()[Ldevice/common/HiJackData;", "GetGetAllHiJackDataHandler:Device.Common.IHiJackServiceInvoker, device.sdk.v3.2.1")]
		HiJackData[] GetAllHiJackData ();

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiJackService']/method[@name='getHijackingKeys' and count(parameter)=0]"
		[Register ("getHijackingKeys", "()[Ldevice/common/HijackingKeys;", "GetGetHijackingKeysHandler:Device.Common.IHiJackServiceInvoker, device.sdk.v3.2.1")]
		HijackingKeys[] GetHijackingKeys ();

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiJackService']/method[@name='hijackingKey' and count(parameter)=2 and parameter[1][@type='android.view.KeyEvent'] and parameter[2][@type='boolean']]"
		[Register ("hijackingKey", "(Landroid/view/KeyEvent;Z)I", "GetHijackingKey_Landroid_view_KeyEvent_ZHandler:Device.Common.IHiJackServiceInvoker, device.sdk.v3.2.1")]
		int HijackingKey (global::Android.Views.KeyEvent p0, bool p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiJackService']/method[@name='removeKCMapFile' and count(parameter)=0]"
		[Register ("removeKCMapFile", "()Z", "GetRemoveKCMapFileHandler:Device.Common.IHiJackServiceInvoker, device.sdk.v3.2.1")]
		bool RemoveKCMapFile ();

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiJackService']/method[@name='setAllHiJackData' and count(parameter)=1 and parameter[1][@type='device.common.HiJackData[]']]"
		[Register ("setAllHiJackData", "([Ldevice/common/HiJackData;)I", "GetSetAllHiJackData_arrayLdevice_common_HiJackData_Handler:Device.Common.IHiJackServiceInvoker, device.sdk.v3.2.1")]
		int SetAllHiJackData (global::Device.Common.HiJackData[] p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='IHiJackService']/method[@name='useUnifiedKeycode' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("useUnifiedKeycode", "(Z)V", "GetUseUnifiedKeycode_ZHandler:Device.Common.IHiJackServiceInvoker, device.sdk.v3.2.1")]
		void UseUnifiedKeycode (bool p0);

	}
}
