/*
 * Declares the managed view of a Java device-control service, covering audio streams, packages,
 * Wi-Fi, Bluetooth, GPS, expansion power, display, input and hardware identity readouts. Each
 * member carries a Register attribute with three parts: the Java method name, its JNI type
 * signature, and a connector that names a static handler on Device.Common.IDeviceServiceInvoker.
 * When Java hands back an object of this interface, the invoker wraps it so C# calls reach the
 * Java method. The connector handlers let Java call into a managed implementation. A Java getter
 * and setter become one C# property only where both share a type and the setter returns nothing;
 * otherwise they stay as separate methods.
 */
namespace Device.Common {

	/// <summary>
	/// The first argument is the Java type name in JNI slash form, so this interface stands for
	/// device.common.IDeviceService. The third argument names the invoker class that wraps Java
	/// instances of it. Because the interface extends Android.OS.IInterface, which is itself a Java
	/// object interface, a managed implementation must also be a Java peer object, such as a
	/// subclass of Java.Lang.Object. Any change to the Java name, a signature or a connector string
	/// has to match the Java side exactly, or the lookup fails when the member is first called.
	/// </summary>
	[global::Android.Runtime.Register ("device/common/IDeviceService", "", "Device.Common.IDeviceServiceInvoker")]
	public interface IDeviceService : global::Android.OS.IInterface {

		// methods

		[global::Android.Runtime.Register ("adjustStreamVolume", "(III)V", "GetAdjustStreamVolume_IIIHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		void AdjustStreamVolume (int p0, int p1, int p2);

		/// <summary>
		/// The signature "()Z" means no arguments and a Java boolean result, which maps to bool.
		/// Unlike the get- and is-named no-argument getters further down, this stays a method
		/// rather than becoming a property.
		/// </summary>
		[global::Android.Runtime.Register ("areAllRotationsAllowed", "()Z", "GetAreAllRotationsAllowedHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		bool AreAllRotationsAllowed ();

		/// <summary>
		/// Read "(Ljava/lang/String;Landroid/content/pm/IPackageDeleteObserver;I)V" left to right:
		/// a string, Android's package-delete observer, then an int, returning void. The C#
		/// parameters follow that order and carry no meaning beyond their position and type.
		/// </summary>
		[global::Android.Runtime.Register ("deletePackage", "(Ljava/lang/String;Landroid/content/pm/IPackageDeleteObserver;I)V", "GetDeletePackage_Ljava_lang_String_Landroid_content_pm_IPackageDeleteObserver_IHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		void DeletePackage (string p0, global::Android.Content.PM.IPackageDeleteObserver p1, int p2);

		/// <summary>
		/// "()[I" returns a Java int array, surfaced as int[]. Set24GHzChannelList takes the same
		/// shape, "([I)V", so a list read here can be passed straight back, though the two are not
		/// paired into a property.
		/// </summary>
		[global::Android.Runtime.Register ("get24GHzChannelList", "()[I", "GetGet24GHzChannelListHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		int[] Get24GHzChannelList ();

		/// <summary>
		/// This is the 5 GHz counterpart of the method above, with the same "()[I" shape. Its
		/// setter, Set5GHzChannelList, is likewise a separate method.
		/// </summary>
		[global::Android.Runtime.Register ("get5GHzChannelList", "()[I", "GetGet5GHzChannelListHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		int[] Get5GHzChannelList ();

		/// <summary>
		/// "(Ljava/lang/String;)Ljava/lang/String;" takes one string and returns one string.
		/// Because it takes an argument, it cannot be a property like the no-argument version
		/// readouts below.
		/// </summary>
		[global::Android.Runtime.Register ("getCameraFirmwareVersion", "(Ljava/lang/String;)Ljava/lang/String;", "GetGetCameraFirmwareVersion_Ljava_lang_String_Handler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		string GetCameraFirmwareVersion (string p0);

		/// <summary>
		/// "()[B" returns a Java byte array, surfaced as byte[]. Writes go through
		/// SetCustomerMfgData, which returns a bool. The string form of this data is read through
		/// the CustomerMfgStringData property and written through SetCustomerMfgStringData, a
		/// separate pair.
		/// </summary>
		[global::Android.Runtime.Register ("getCustomerMfgData", "()[B", "GetGetCustomerMfgDataHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		byte[] GetCustomerMfgData ();

		/// <summary>
		/// This takes one int and returns one int. SetEnabledOtherSounds takes two ints and returns
		/// nothing. The bool property EnabledOtherSoundsAll is a separate get/set pair with its own
		/// Java methods.
		/// </summary>
		[global::Android.Runtime.Register ("getEnabledOtherSounds", "(I)I", "GetGetEnabledOtherSounds_IHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		int GetEnabledOtherSounds (int p0);

		/// <summary>
		/// This is one of three "(I)I" stream readers, alongside GetStreamMaxVolume and
		/// GetStreamVolume. Each takes an int selector and returns an int. The writers,
		/// SetStreamVolume and AdjustStreamVolume, both take three ints, "(III)V".
		/// </summary>
		[global::Android.Runtime.Register ("getLastAudibleStreamVolume", "(I)I", "GetGetLastAudibleStreamVolume_IHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		int GetLastAudibleStreamVolume (int p0);

		/// <summary>
		/// GetModuleName, GetRfidSamInfo, GetScannerClassName and GetScannerName all share the
		/// "(I)Ljava/lang/String;" shape: one int in, one string out.
		/// </summary>
		[global::Android.Runtime.Register ("getModuleName", "(I)Ljava/lang/String;", "GetGetModuleName_IHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		string GetModuleName (int p0);

		[global::Android.Runtime.Register ("getRfidSamInfo", "(I)Ljava/lang/String;", "GetGetRfidSamInfo_IHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		string GetRfidSamInfo (int p0);

		/// <summary>
		/// GetScannerClass returns an int, while GetScannerClassName with the same int argument
		/// returns a string. These are two distinct Java methods, not one value in two forms.
		/// </summary>
		[global::Android.Runtime.Register ("getScannerClass", "(I)I", "GetGetScannerClass_IHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		int GetScannerClass (int p0);

		[global::Android.Runtime.Register ("getScannerClassName", "(I)Ljava/lang/String;", "GetGetScannerClassName_IHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		string GetScannerClassName (int p0);

		[global::Android.Runtime.Register ("getScannerName", "(I)Ljava/lang/String;", "GetGetScannerName_IHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		string GetScannerName (int p0);

		/// <summary>
		/// Because these stream readers take an argument, they stay methods. The int they return
		/// passes through unchanged from the Java side.
		/// </summary>
		[global::Android.Runtime.Register ("getStreamMaxVolume", "(I)I", "GetGetStreamMaxVolume_IHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		int GetStreamMaxVolume (int p0);

		[global::Android.Runtime.Register ("getStreamVolume", "(I)I", "GetGetStreamVolume_IHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		int GetStreamVolume (int p0);

		/// <summary>
		/// This checks one restriction by string key, "(Ljava/lang/String;)Z". SetUserRestriction
		/// takes the same key plus a bool and returns nothing.
		/// </summary>
		[global::Android.Runtime.Register ("hasUserRestriction", "(Ljava/lang/String;)Z", "GetHasUserRestriction_Ljava_lang_String_Handler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		bool HasUserRestriction (string p0);

		/// <summary>
		/// IsApplicationHidden reads a per-package bool. SetApplicationHidden writes it with
		/// "(Ljava/lang/String;Z)Z" and returns a bool of its own, so the two cannot merge into a
		/// property.
		/// </summary>
		[global::Android.Runtime.Register ("isApplicationHidden", "(Ljava/lang/String;)Z", "GetIsApplicationHidden_Ljava_lang_String_Handler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		bool IsApplicationHidden (string p0);

		/// <summary>
		/// Both this method and IsStreamMute are "(I)Z": one int in, one bool out.
		/// </summary>
		[global::Android.Runtime.Register ("isStreamAffectedByRingerMode", "(I)Z", "GetIsStreamAffectedByRingerMode_IHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		bool IsStreamAffectedByRingerMode (int p0);

		[global::Android.Runtime.Register ("isStreamMute", "(I)Z", "GetIsStreamMute_IHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		bool IsStreamMute (int p0);

		/// <summary>
		/// This pairs with SetUninstallBlocked, "(Ljava/lang/String;Z)V", which is keyed by the
		/// same string and returns nothing.
		/// </summary>
		[global::Android.Runtime.Register ("isUninstallBlocked", "(Ljava/lang/String;)Z", "GetIsUninstallBlocked_Ljava_lang_String_Handler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		bool IsUninstallBlocked (string p0);

		/// <summary>
		/// "(Z)V" takes a single bool and returns nothing.
		/// </summary>
		[global::Android.Runtime.Register ("lockNow", "(Z)V", "GetLockNow_ZHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		void LockNow (bool p0);

		/// <summary>
		/// "(ZLjava/lang/String;Z)V" takes a bool, a string and a bool, in that order. Swapping the
		/// two bool arguments still compiles, so the order has to be kept by hand.
		/// </summary>
		[global::Android.Runtime.Register ("reboot", "(ZLjava/lang/String;Z)V", "GetReboot_ZLjava_lang_String_ZHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		void Reboot (bool p0, string p1, bool p2);

		/// <summary>
		/// "([I)V" takes an int array and returns nothing. It is the writer matching
		/// Get24GHzChannelList.
		/// </summary>
		[global::Android.Runtime.Register ("set24GHzChannelList", "([I)V", "GetSet24GHzChannelList_arrayIHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		void Set24GHzChannelList (int[] p0);

		[global::Android.Runtime.Register ("set5GHzChannelList", "([I)V", "GetSet5GHzChannelList_arrayIHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		void Set5GHzChannelList (int[] p0);

		/// <summary>
		/// "(Ljava/lang/String;I)V" takes a string followed by an int.
		/// </summary>
		[global::Android.Runtime.Register ("setApplicationEnabledSetting", "(Ljava/lang/String;I)V", "GetSetApplicationEnabledSetting_Ljava_lang_String_IHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		void SetApplicationEnabledSetting (string p0, int p1);

		/// <summary>
		/// This returns a bool from Java, as the trailing Z in "(Ljava/lang/String;Z)Z" shows.
		/// </summary>
		[global::Android.Runtime.Register ("setApplicationHidden", "(Ljava/lang/String;Z)Z", "GetSetApplicationHidden_Ljava_lang_String_ZHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		bool SetApplicationHidden (string p0, bool p1);

		/// <summary>
		/// "(Ljava/lang/String;Z)V" takes a string and a bool. The read side is the read-only
		/// string property CountryCode. Since this setter takes two arguments, the two cannot form
		/// a property.
		/// </summary>
		[global::Android.Runtime.Register ("setCountryCode", "(Ljava/lang/String;Z)V", "GetSetCountryCode_Ljava_lang_String_ZHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		void SetCountryCode (string p0, bool p1);

		/// <summary>
		/// "([B)Z" takes a byte array and returns a bool. It is the writer for GetCustomerMfgData.
		/// </summary>
		[global::Android.Runtime.Register ("setCustomerMfgData", "([B)Z", "GetSetCustomerMfgData_arrayBHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		bool SetCustomerMfgData (byte[] p0);

		/// <summary>
		/// This takes a string and returns a bool. The read side is the read-only
		/// CustomerMfgStringData property.
		/// </summary>
		[global::Android.Runtime.Register ("setCustomerMfgStringData", "(Ljava/lang/String;)Z", "GetSetCustomerMfgStringData_Ljava_lang_String_Handler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		bool SetCustomerMfgStringData (string p0);

		[global::Android.Runtime.Register ("setEnabledOtherSounds", "(II)V", "GetSetEnabledOtherSounds_IIHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		void SetEnabledOtherSounds (int p0, int p1);

		/// <summary>
		/// This setter and the two that follow take a bool, but the matching getters, such as
		/// Expansion3p3vPower, return strings. That type mismatch keeps them apart as methods and
		/// read-only properties.
		/// </summary>
		[global::Android.Runtime.Register ("setExpansion3p3vPower", "(Z)V", "GetSetExpansion3p3vPower_ZHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		void SetExpansion3p3vPower (bool p0);

		[global::Android.Runtime.Register ("setExpansion5vPower", "(Z)V", "GetSetExpansion5vPower_ZHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		void SetExpansion5vPower (bool p0);

		[global::Android.Runtime.Register ("setExpansionGpio", "(Z)V", "GetSetExpansionGpio_ZHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		void SetExpansionGpio (bool p0);

		/// <summary>
		/// SetGpsAlwaysOff and SetGpsAlwaysOn are separate Java methods, each taking one bool. No
		/// getter is declared for either of them here.
		/// </summary>
		[global::Android.Runtime.Register ("setGpsAlwaysOff", "(Z)V", "GetSetGpsAlwaysOff_ZHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		void SetGpsAlwaysOff (bool p0);

		[global::Android.Runtime.Register ("setGpsAlwaysOn", "(Z)V", "GetSetGpsAlwaysOn_ZHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		void SetGpsAlwaysOn (bool p0);

		/// <summary>
		/// This takes a bool, while the GpsPower property returns a string. That is why the two are
		/// not merged.
		/// </summary>
		[global::Android.Runtime.Register ("setGpsPower", "(Z)V", "GetSetGpsPower_ZHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		void SetGpsPower (bool p0);

		/// <summary>
		/// "(Ljava/lang/String;)Z" takes a string and returns a bool. The current value is read
		/// back as a string through the MockLocationApp property.
		/// </summary>
		[global::Android.Runtime.Register ("setMockLocationApp", "(Ljava/lang/String;)Z", "GetSetMockLocationApp_Ljava_lang_String_Handler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		bool SetMockLocationApp (string p0);

		/// <summary>
		/// "(Z)I" takes a bool and returns an int. A C# property setter must take the property's
		/// type and return nothing, so this stays beside the int NfcEnabled getter. The bool
		/// NfcEnabledOption is a separate read/write property.
		/// </summary>
		[global::Android.Runtime.Register ("setNfcEnabled", "(Z)I", "GetSetNfcEnabled_ZHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		int SetNfcEnabled (bool p0);

		/// <summary>
		/// "(Z)Z" returns a bool. Reads go through the read-only IsNonMarketAppsAllowed property,
		/// and NonMarketAppsAllowedOption is a different get/set pair.
		/// </summary>
		[global::Android.Runtime.Register ("setNonMarketAppsAllowed", "(Z)Z", "GetSetNonMarketAppsAllowed_ZHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		bool SetNonMarketAppsAllowed (bool p0);

		/// <summary>
		/// The Java getter is isRotationLocked while this setter is setRotationLock. Because the
		/// names do not share a stem, they stay as a method and a read-only property.
		/// </summary>
		[global::Android.Runtime.Register ("setRotationLock", "(Z)V", "GetSetRotationLock_ZHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		void SetRotationLock (bool p0);

		/// <summary>
		/// "(ZI)V" takes a bool first and then an int. The current level is read through
		/// ScreenBrightness and the upper bound through ScreenBrightnessMax, both read-only ints.
		/// </summary>
		[global::Android.Runtime.Register ("setScreenBrightness", "(ZI)V", "GetSetScreenBrightness_ZIHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		void SetScreenBrightness (bool p0, int p1);

		/// <summary>
		/// "(I)Z" takes an int and returns a bool. The current value is read through the read-only
		/// int ScreenOffTimeout.
		/// </summary>
		[global::Android.Runtime.Register ("setScreenOffTimeout", "(I)Z", "GetSetScreenOffTimeout_IHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		bool SetScreenOffTimeout (int p0);

		/// <summary>
		/// "(III)V" takes three ints positionally, the same shape as AdjustStreamVolume. Mixing up
		/// the order between the two compiles without complaint.
		/// </summary>
		[global::Android.Runtime.Register ("setStreamVolume", "(III)V", "GetSetStreamVolume_IIIHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		void SetStreamVolume (int p0, int p1, int p2);

		/// <summary>
		/// This takes a bool, but the StyluspenMode property returns a string.
		/// </summary>
		[global::Android.Runtime.Register ("setStyluspenMode", "(Z)V", "GetSetStyluspenMode_ZHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		void SetStyluspenMode (bool p0);

		[global::Android.Runtime.Register ("setUninstallBlocked", "(Ljava/lang/String;Z)V", "GetSetUninstallBlocked_Ljava_lang_String_ZHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		void SetUninstallBlocked (string p0, bool p1);

		/// <summary>
		/// This is the writer for HasUserRestriction.
		/// </summary>
		[global::Android.Runtime.Register ("setUserRestriction", "(Ljava/lang/String;Z)V", "GetSetUserRestriction_Ljava_lang_String_ZHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		void SetUserRestriction (string p0, bool p1);

		/// <summary>
		/// "(Landroid/net/wifi/WifiConfiguration;Z)Z" takes Android's WifiConfiguration and a bool,
		/// and returns a bool. State is read back through IsWifiApEnabled (bool) and WifiApState
		/// (int).
		/// </summary>
		[global::Android.Runtime.Register ("setWifiApEnabled", "(Landroid/net/wifi/WifiConfiguration;Z)Z", "GetSetWifiApEnabled_Landroid_net_wifi_WifiConfiguration_ZHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		bool SetWifiApEnabled (global::Android.Net.Wifi.WifiConfiguration p0, bool p1);

		/// <summary>
		/// "(Z)Z" returns a bool, so it cannot act as a property setter. Wi-Fi state is read
		/// through the int properties WifiState and WifiStatus.
		/// </summary>
		[global::Android.Runtime.Register ("setWifiEnabled", "(Z)Z", "GetSetWifiEnabled_ZHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		bool SetWifiEnabled (bool p0);

		/// <summary>
		/// "(Ljava/lang/String;[B)Z" takes a string and then a byte array, and returns a bool.
		/// </summary>
		[global::Android.Runtime.Register ("writeBytesToSystemFile", "(Ljava/lang/String;[B)Z", "GetWriteBytesToSystemFile_Ljava_lang_String_arrayBHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")]
		bool WriteBytesToSystemFile (string p0, byte[] p1);
		// properties

		bool AdbEnabled {
			// For a property, each accessor carries its own Register attribute, naming its own
			// Java method and connector handler. The getter here maps to "()Z" and the setter to
			// "(Z)V".
			[global::Android.Runtime.Register ("getAdbEnabled", "()Z", "GetGetAdbEnabledHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
			[global::Android.Runtime.Register ("setAdbEnabled", "(Z)V", "GetSetAdbEnabled_ZHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] set;
		}

		/// <summary>
		/// Here the Java getter is isAirplaneModeOn rather than get-prefixed. The C# name still
		/// drops the prefix because a matching setter exists.
		/// </summary>
		bool AirplaneModeOn {
			[global::Android.Runtime.Register ("isAirplaneModeOn", "()Z", "GetIsAirplaneModeOnHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
			[global::Android.Runtime.Register ("setAirplaneModeOn", "(Z)V", "GetSetAirplaneModeOn_ZHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] set;
		}

		/// <summary>
		/// This and the other version readouts are read-only strings with the
		/// "()Ljava/lang/String;" signature. They take no arguments.
		/// </summary>
		string AndroidImageVersion {
			[global::Android.Runtime.Register ("getAndroidImageVersion", "()Ljava/lang/String;", "GetGetAndroidImageVersionHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		string AndroidVersion {
			[global::Android.Runtime.Register ("getAndroidVersion", "()Ljava/lang/String;", "GetGetAndroidVersionHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		bool AutoJoin {
			[global::Android.Runtime.Register ("isAutoJoin", "()Z", "GetIsAutoJoinHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
			[global::Android.Runtime.Register ("setAutoJoin", "(Z)V", "GetSetAutoJoin_ZHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] set;
		}

		/// <summary>
		/// This is an int get/set pair: "()I" for reading and "(I)V" for writing.
		/// </summary>
		int BackgroundScanTrigger {
			[global::Android.Runtime.Register ("getBackgroundScanTrigger", "()I", "GetGetBackgroundScanTriggerHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
			[global::Android.Runtime.Register ("setBackgroundScanTrigger", "(I)V", "GetSetBackgroundScanTrigger_IHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] set;
		}

		string BackupBatteryStatus {
			[global::Android.Runtime.Register ("getBackupBatteryStatus", "()Ljava/lang/String;", "GetGetBackupBatteryStatusHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		string BatterySerialNumber {
			[global::Android.Runtime.Register ("getBatterySerialNumber", "()Ljava/lang/String;", "GetGetBatterySerialNumberHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		string BluetoothDriverVersion {
			[global::Android.Runtime.Register ("getBluetoothDriverVersion", "()Ljava/lang/String;", "GetGetBluetoothDriverVersionHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		string BluetoothMacAddress {
			[global::Android.Runtime.Register ("getBluetoothMacAddress", "()Ljava/lang/String;", "GetGetBluetoothMacAddressHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		int BluetoothStatus {
			[global::Android.Runtime.Register ("getBluetoothStatus", "()I", "GetGetBluetoothStatusHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		int BluetoothType {
			[global::Android.Runtime.Register ("getBluetoothType", "()I", "GetGetBluetoothTypeHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		string BootloaderImageVersion {
			[global::Android.Runtime.Register ("getBootloaderImageVersion", "()Ljava/lang/String;", "GetGetBootloaderImageVersionHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		string BuildNumber {
			[global::Android.Runtime.Register ("getBuildNumber", "()Ljava/lang/String;", "GetGetBuildNumberHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		/// <summary>
		/// This is a bool get/set pair whose C# name keeps the Java spelling, CCXSupporting, as it
		/// stands.
		/// </summary>
		bool CCXSupporting {
			[global::Android.Runtime.Register ("getCCXSupporting", "()Z", "GetGetCCXSupportingHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
			[global::Android.Runtime.Register ("setCCXSupporting", "(Z)V", "GetSetCCXSupporting_ZHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] set;
		}

		int CameraSecondType {
			[global::Android.Runtime.Register ("getCameraSecondType", "()I", "GetGetCameraSecondTypeHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		int CameraType {
			[global::Android.Runtime.Register ("getCameraType", "()I", "GetGetCameraTypeHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		/// <summary>
		/// Although the name ends in Flag, the Java getter returns a String, not a boolean. Callers
		/// receive text and must interpret it themselves.
		/// </summary>
		string ChargingBackupBatteryFromMainBatteryFlag {
			[global::Android.Runtime.Register ("getChargingBackupBatteryFromMainBatteryFlag", "()Ljava/lang/String;", "GetGetChargingBackupBatteryFromMainBatteryFlagHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		string ChargingMainBatteryFromUsbFlag {
			[global::Android.Runtime.Register ("getChargingMainBatteryFromUsbFlag", "()Ljava/lang/String;", "GetGetChargingMainBatteryFromUsbFlagHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		/// <summary>
		/// This is read-only. Writes go through the two-argument SetCountryCode method.
		/// </summary>
		string CountryCode {
			[global::Android.Runtime.Register ("getCountryCode", "()Ljava/lang/String;", "GetGetCountryCodeHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		string CriticalBatteryWarningLevel {
			[global::Android.Runtime.Register ("getCriticalBatteryWarningLevel", "()Ljava/lang/String;", "GetGetCriticalBatteryWarningLevelHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		string CustomerMfgStringData {
			[global::Android.Runtime.Register ("getCustomerMfgStringData", "()Ljava/lang/String;", "GetGetCustomerMfgStringDataHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		string DeviceName {
			[global::Android.Runtime.Register ("getDeviceName", "()Ljava/lang/String;", "GetGetDeviceNameHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		int DisplayType {
			[global::Android.Runtime.Register ("getDisplayType", "()I", "GetGetDisplayTypeHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		/// <summary>
		/// The getter is getEnable11d and the setter is setEnable11d. Both use the bool type, so
		/// they form one property.
		/// </summary>
		bool Enable11d {
			[global::Android.Runtime.Register ("getEnable11d", "()Z", "GetGetEnable11dHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
			[global::Android.Runtime.Register ("setEnable11d", "(Z)V", "GetSetEnable11d_ZHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] set;
		}

		/// <summary>
		/// This property is a single bool for all sounds. It is separate from the per-selector
		/// GetEnabledOtherSounds and SetEnabledOtherSounds methods.
		/// </summary>
		bool EnabledOtherSoundsAll {
			[global::Android.Runtime.Register ("isEnabledOtherSoundsAll", "()Z", "GetIsEnabledOtherSoundsAllHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
			[global::Android.Runtime.Register ("setEnabledOtherSoundsAll", "(Z)V", "GetSetEnabledOtherSoundsAll_ZHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] set;
		}

		bool EnabledScreenCapture {
			[global::Android.Runtime.Register ("isEnabledScreenCapture", "()Z", "GetIsEnabledScreenCaptureHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
			[global::Android.Runtime.Register ("setEnabledScreenCapture", "(Z)V", "GetSetEnabledScreenCapture_ZHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] set;
		}

		bool EnabledStayAwake {
			[global::Android.Runtime.Register ("isEnabledStayAwake", "()Z", "GetIsEnabledStayAwakeHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
			[global::Android.Runtime.Register ("setEnabledStayAwake", "(Z)V", "GetSetEnabledStayAwake_ZHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] set;
		}

		/// <summary>
		/// Expansion3p3vPower, Expansion5vPower, ExpansionGpio and GpsPower all return strings.
		/// Their setters take bools and are declared as methods above.
		/// </summary>
		string Expansion3p3vPower {
			[global::Android.Runtime.Register ("getExpansion3p3vPower", "()Ljava/lang/String;", "GetGetExpansion3p3vPowerHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		string Expansion5vPower {
			[global::Android.Runtime.Register ("getExpansion5vPower", "()Ljava/lang/String;", "GetGetExpansion5vPowerHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		string ExpansionGpio {
			[global::Android.Runtime.Register ("getExpansionGpio", "()Ljava/lang/String;", "GetGetExpansionGpioHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		string GpsPower {
			[global::Android.Runtime.Register ("getGpsPower", "()Ljava/lang/String;", "GetGetGpsPowerHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		int GpsStatus {
			[global::Android.Runtime.Register ("getGpsStatus", "()I", "GetGetGpsStatusHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		int GpsType {
			[global::Android.Runtime.Register ("getGpsType", "()I", "GetGetGpsTypeHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		string HardwareRevision {
			[global::Android.Runtime.Register ("getHardwareRevision", "()Ljava/lang/String;", "GetGetHardwareRevisionHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		/// <summary>
		/// In this interface, each read-only is-getter keeps the Is prefix, while each is-getter
		/// that has a setter, such as AirplaneModeOn, drops it.
		/// </summary>
		bool IsNonMarketAppsAllowed {
			[global::Android.Runtime.Register ("isNonMarketAppsAllowed", "()Z", "GetIsNonMarketAppsAllowedHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		bool IsRestricted {
			[global::Android.Runtime.Register ("isRestricted", "()Z", "GetIsRestrictedHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		bool IsRotationLockToggleVisible {
			[global::Android.Runtime.Register ("isRotationLockToggleVisible", "()Z", "GetIsRotationLockToggleVisibleHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		/// <summary>
		/// This is the read side of SetRotationLock, kept apart because the Java names differ.
		/// </summary>
		bool IsRotationLocked {
			[global::Android.Runtime.Register ("isRotationLocked", "()Z", "GetIsRotationLockedHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		bool IsVolumeFixed {
			[global::Android.Runtime.Register ("isVolumeFixed", "()Z", "GetIsVolumeFixedHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		/// <summary>
		/// This returns a bool, whereas WifiApState returns an int. Both come from separate Java
		/// getters.
		/// </summary>
		bool IsWifiApEnabled {
			[global::Android.Runtime.Register ("isWifiApEnabled", "()Z", "GetIsWifiApEnabledHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		string KernelImageVersion {
			[global::Android.Runtime.Register ("getKernelImageVersion", "()Ljava/lang/String;", "GetGetKernelImageVersionHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		string KernelVersion {
			[global::Android.Runtime.Register ("getKernelVersion", "()Ljava/lang/String;", "GetGetKernelVersionHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		/// <summary>
		/// This is a bool get/set pair, "()Z" and "(Z)V".
		/// </summary>
		bool KeyboardBacklightEnabled {
			[global::Android.Runtime.Register ("getKeyboardBacklightEnabled", "()Z", "GetGetKeyboardBacklightEnabledHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
			[global::Android.Runtime.Register ("setKeyboardBacklightEnabled", "(Z)V", "GetSetKeyboardBacklightEnabled_ZHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] set;
		}

		int KeyboardType {
			[global::Android.Runtime.Register ("getKeyboardType", "()I", "GetGetKeyboardTypeHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		string LowBatteryWarningLevel {
			[global::Android.Runtime.Register ("getLowBatteryWarningLevel", "()Ljava/lang/String;", "GetGetLowBatteryWarningLevelHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		string MainBatteryStatus {
			[global::Android.Runtime.Register ("getMainBatteryStatus", "()Ljava/lang/String;", "GetGetMainBatteryStatusHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		int MajorNumber {
			[global::Android.Runtime.Register ("getMajorNumber", "()I", "GetGetMajorNumberHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		string ManufactureDate {
			[global::Android.Runtime.Register ("getManufactureDate", "()Ljava/lang/String;", "GetGetManufactureDateHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		string Manufacturer {
			[global::Android.Runtime.Register ("getManufacturer", "()Ljava/lang/String;", "GetGetManufacturerHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		/// <summary>
		/// This reads a string, while SetMockLocationApp writes one and returns a bool.
		/// </summary>
		string MockLocationApp {
			[global::Android.Runtime.Register ("getMockLocationApp", "()Ljava/lang/String;", "GetGetMockLocationAppHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		string ModelName {
			[global::Android.Runtime.Register ("getModelName", "()Ljava/lang/String;", "GetGetModelNameHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		string ModelNumber {
			[global::Android.Runtime.Register ("getModelNumber", "()Ljava/lang/String;", "GetGetModelNumberHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		int MsrType {
			[global::Android.Runtime.Register ("getMsrType", "()I", "GetGetMsrTypeHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		int NandType {
			[global::Android.Runtime.Register ("getNandType", "()I", "GetGetNandTypeHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		bool NavigationBarHide {
			[global::Android.Runtime.Register ("getNavigationBarHide", "()Z", "GetGetNavigationBarHideHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
			[global::Android.Runtime.Register ("setNavigationBarHide", "(Z)V", "GetSetNavigationBarHide_ZHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] set;
		}

		/// <summary>
		/// This is an int, read through getNfcEnabled "()I". The write path is SetNfcEnabled, which
		/// takes a bool.
		/// </summary>
		int NfcEnabled {
			[global::Android.Runtime.Register ("getNfcEnabled", "()I", "GetGetNfcEnabledHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		/// <summary>
		/// This is a bool get/set pair with its own Java methods, isNfcEnabledOption and
		/// setNfcEnabledOption. It is distinct from NfcEnabled.
		/// </summary>
		bool NfcEnabledOption {
			[global::Android.Runtime.Register ("isNfcEnabledOption", "()Z", "GetIsNfcEnabledOptionHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
			[global::Android.Runtime.Register ("setNfcEnabledOption", "(Z)V", "GetSetNfcEnabledOption_ZHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] set;
		}

		bool NonMarketAppsAllowedOption {
			[global::Android.Runtime.Register ("isNonMarketAppsAllowedOption", "()Z", "GetIsNonMarketAppsAllowedOptionHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
			[global::Android.Runtime.Register ("setNonMarketAppsAllowedOption", "(Z)V", "GetSetNonMarketAppsAllowedOption_ZHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] set;
		}

		/// <summary>
		/// This is a string get/set pair, "()Ljava/lang/String;" and "(Ljava/lang/String;)V".
		/// </summary>
		string NtpServer {
			[global::Android.Runtime.Register ("getNtpServer", "()Ljava/lang/String;", "GetGetNtpServerHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
			[global::Android.Runtime.Register ("setNtpServer", "(Ljava/lang/String;)V", "GetSetNtpServer_Ljava_lang_String_Handler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] set;
		}

		/// <summary>
		/// This is a bool get/set pair.
		/// </summary>
		bool OnlyHardKeyboardEnabled {
			[global::Android.Runtime.Register ("getOnlyHardKeyboardEnabled", "()Z", "GetGetOnlyHardKeyboardEnabledHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
			[global::Android.Runtime.Register ("setOnlyHardKeyboardEnabled", "(Z)V", "GetSetOnlyHardKeyboardEnabled_ZHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] set;
		}

		string PartNumber {
			[global::Android.Runtime.Register ("getPartNumber", "()Ljava/lang/String;", "GetGetPartNumberHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		int PhoneStatus {
			[global::Android.Runtime.Register ("getPhoneStatus", "()I", "GetGetPhoneStatusHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		int PhoneType {
			[global::Android.Runtime.Register ("getPhoneType", "()I", "GetGetPhoneTypeHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		string ProcessorInfo {
			[global::Android.Runtime.Register ("getProcessorInfo", "()Ljava/lang/String;", "GetGetProcessorInfoHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		string RecoveryImageVersion {
			[global::Android.Runtime.Register ("getRecoveryImageVersion", "()Ljava/lang/String;", "GetGetRecoveryImageVersionHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		string RfidFirmwareVersion {
			[global::Android.Runtime.Register ("getRfidFirmwareVersion", "()Ljava/lang/String;", "GetGetRfidFirmwareVersionHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		string RfidSerialNumber {
			[global::Android.Runtime.Register ("getRfidSerialNumber", "()Ljava/lang/String;", "GetGetRfidSerialNumberHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		int RfidType {
			[global::Android.Runtime.Register ("getRfidType", "()I", "GetGetRfidTypeHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		/// <summary>
		/// This is a read-only int.
		/// </summary>
		int RingerModeInternal {
			[global::Android.Runtime.Register ("getRingerModeInternal", "()I", "GetGetRingerModeInternalHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		/// <summary>
		/// This is an int get/set pair.
		/// </summary>
		int RoamingTrigger {
			[global::Android.Runtime.Register ("getRoamingTrigger", "()I", "GetGetRoamingTriggerHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
			[global::Android.Runtime.Register ("setRoamingTrigger", "(I)V", "GetSetRoamingTrigger_IHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] set;
		}

		/// <summary>
		/// This is a read-only int. It is separate from IsRotationLocked.
		/// </summary>
		int RotationLockOrientation {
			[global::Android.Runtime.Register ("getRotationLockOrientation", "()I", "GetGetRotationLockOrientationHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		string SDKVersion {
			[global::Android.Runtime.Register ("getSDKVersion", "()Ljava/lang/String;", "GetGetSDKVersionHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		int ScannerType {
			[global::Android.Runtime.Register ("getScannerType", "()I", "GetGetScannerTypeHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		/// <summary>
		/// This is a read-only int. It is written through SetScreenBrightness together with a bool.
		/// </summary>
		int ScreenBrightness {
			[global::Android.Runtime.Register ("getScreenBrightness", "()I", "GetGetScreenBrightnessHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		int ScreenBrightnessMax {
			[global::Android.Runtime.Register ("getScreenBrightnessMax", "()I", "GetGetScreenBrightnessMaxHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		/// <summary>
		/// This is a read-only int. It is written through SetScreenOffTimeout, which returns a
		/// bool.
		/// </summary>
		int ScreenOffTimeout {
			[global::Android.Runtime.Register ("getScreenOffTimeout", "()I", "GetGetScreenOffTimeoutHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		/// <summary>
		/// This is a bool get/set pair.
		/// </summary>
		bool SendDeauthBeforeConnect {
			[global::Android.Runtime.Register ("getSendDeauthBeforeConnect", "()Z", "GetGetSendDeauthBeforeConnectHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
			[global::Android.Runtime.Register ("setSendDeauthBeforeConnect", "(Z)V", "GetSetSendDeauthBeforeConnect_ZHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] set;
		}

		/// <summary>
		/// Each Sensor*Type property here is a read-only int with the "()I" signature.
		/// </summary>
		int SensorAccelerometerType {
			[global::Android.Runtime.Register ("getSensorAccelerometerType", "()I", "GetGetSensorAccelerometerTypeHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		int SensorCpuTemperatureType {
			[global::Android.Runtime.Register ("getSensorCpuTemperatureType", "()I", "GetGetSensorCpuTemperatureTypeHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		int SensorGyroscopeType {
			[global::Android.Runtime.Register ("getSensorGyroscopeType", "()I", "GetGetSensorGyroscopeTypeHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		int SensorLightType {
			[global::Android.Runtime.Register ("getSensorLightType", "()I", "GetGetSensorLightTypeHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		int SensorMagneticFieldType {
			[global::Android.Runtime.Register ("getSensorMagneticFieldType", "()I", "GetGetSensorMagneticFieldTypeHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		int SensorPressureType {
			[global::Android.Runtime.Register ("getSensorPressureType", "()I", "GetGetSensorPressureTypeHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		int SensorProximityType {
			[global::Android.Runtime.Register ("getSensorProximityType", "()I", "GetGetSensorProximityTypeHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		string SerialNumber {
			[global::Android.Runtime.Register ("getSerialNumber", "()Ljava/lang/String;", "GetGetSerialNumberHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		/// <summary>
		/// This returns a string, while SetStyluspenMode takes a bool.
		/// </summary>
		string StyluspenMode {
			[global::Android.Runtime.Register ("getStyluspenMode", "()Ljava/lang/String;", "GetGetStyluspenModeHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		string TouchFirmwareVersion {
			[global::Android.Runtime.Register ("getTouchFirmwareVersion", "()Ljava/lang/String;", "GetGetTouchFirmwareVersionHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		/// <summary>
		/// This is an int get/set pair.
		/// </summary>
		int TouchSensitivityValue {
			[global::Android.Runtime.Register ("getTouchSensitivityValue", "()I", "GetGetTouchSensitivityValueHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
			[global::Android.Runtime.Register ("setTouchSensitivityValue", "(I)V", "GetSetTouchSensitivityValue_IHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] set;
		}

		int TouchType {
			[global::Android.Runtime.Register ("getTouchType", "()I", "GetGetTouchTypeHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		/// <summary>
		/// This is an int get/set pair.
		/// </summary>
		int VibrateIntensity {
			[global::Android.Runtime.Register ("getVibrateIntensity", "()I", "GetGetVibrateIntensityHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
			[global::Android.Runtime.Register ("setVibrateIntensity", "(I)V", "GetSetVibrateIntensity_IHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] set;
		}

		/// <summary>
		/// This is a bool get/set pair.
		/// </summary>
		bool VibrateOnTouchEnabled {
			[global::Android.Runtime.Register ("getVibrateOnTouchEnabled", "()Z", "GetGetVibrateOnTouchEnabledHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
			[global::Android.Runtime.Register ("setVibrateOnTouchEnabled", "(Z)V", "GetSetVibrateOnTouchEnabled_ZHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] set;
		}

		/// <summary>
		/// This is a bool get/set pair whose C# name keeps the Java capitalization,
		/// WLANPowerSaveMode.
		/// </summary>
		bool WLANPowerSaveMode {
			[global::Android.Runtime.Register ("getWLANPowerSaveMode", "()Z", "GetGetWLANPowerSaveModeHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
			[global::Android.Runtime.Register ("setWLANPowerSaveMode", "(Z)V", "GetSetWLANPowerSaveMode_ZHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] set;
		}

		/// <summary>
		/// This is the int state counterpart of the bool IsWifiApEnabled.
		/// </summary>
		int WifiApState {
			[global::Android.Runtime.Register ("getWifiApState", "()I", "GetGetWifiApStateHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		string WifiConfigurationDataVersion {
			[global::Android.Runtime.Register ("getWifiConfigurationDataVersion", "()Ljava/lang/String;", "GetGetWifiConfigurationDataVersionHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		string WifiDriverVersion {
			[global::Android.Runtime.Register ("getWifiDriverVersion", "()Ljava/lang/String;", "GetGetWifiDriverVersionHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		string WifiFirmwareVersion {
			[global::Android.Runtime.Register ("getWifiFirmwareVersion", "()Ljava/lang/String;", "GetGetWifiFirmwareVersionHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		string WifiIpAddress {
			[global::Android.Runtime.Register ("getWifiIpAddress", "()Ljava/lang/String;", "GetGetWifiIpAddressHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		string WifiMacAddress {
			[global::Android.Runtime.Register ("getWifiMacAddress", "()Ljava/lang/String;", "GetGetWifiMacAddressHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		/// <summary>
		/// This is an int get/set pair.
		/// </summary>
		int WifiSleepPolicy {
			[global::Android.Runtime.Register ("getWifiSleepPolicy", "()I", "GetGetWifiSleepPolicyHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
			[global::Android.Runtime.Register ("setWifiSleepPolicy", "(I)V", "GetSetWifiSleepPolicy_IHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] set;
		}

		/// <summary>
		/// WifiState and WifiStatus are two different Java getters, getWifiState and getWifiStatus.
		/// Both return ints.
		/// </summary>
		int WifiState {
			[global::Android.Runtime.Register ("getWifiState", "()I", "GetGetWifiStateHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		int WifiStatus {
			[global::Android.Runtime.Register ("getWifiStatus", "()I", "GetGetWifiStatusHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		/// <summary>
		/// This is a read-only int.
		/// </summary>
		int WifiType {
			[global::Android.Runtime.Register ("getWifiType", "()I", "GetGetWifiTypeHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}

		/// <summary>
		/// This is a read-only string, like the other image version readouts.
		/// </summary>
		string XloaderImageVersion {
			[global::Android.Runtime.Register ("getXloaderImageVersion", "()Ljava/lang/String;", "GetGetXloaderImageVersionHandler:Device.Common.IDeviceServiceInvoker, device.sdk.v3.2.1")] get;
		}
	}
}
