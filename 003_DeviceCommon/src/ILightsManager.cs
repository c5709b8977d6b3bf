using Android.Runtime;



namespace Device.Common
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='device.common']/interface[@name='ILightsManager']"
	[global::Android.Runtime.Register ("device/common/ILightsManager", "", "Device.Common.ILightsManagerInvoker")]
	public interface ILightsManager : global::Android.OS.IInterface {
		
		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='ILightsManager']/method[@name='pulse' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("pulse", "(I)V", "GetPulse_IHandler:Device.Common.ILightsManagerInvoker, device.sdk.v3.2.1")]
		void Pulse (int p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='ILightsManager']/method[@name='pulseEx' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='int']]"
		[Register ("pulseEx", "(III)V", "GetPulseEx_IIIHandler:Device.Common.ILightsManagerInvoker, device.sdk.v3.2.1")]
		void PulseEx (int p0, int p1, int p2);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='ILightsManager']/method[@name='setBrightness' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='int']]"
		[Register ("setBrightness", "(II)V", "GetSetBrightness_IIHandler:Device.Common.ILightsManagerInvoker, device.sdk.v3.2.1")]
		void SetBrightness (int p0, int p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='ILightsManager']/method[@name='setBrightnessEx' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='int']]"
		[Register ("setBrightnessEx", "(III)V", "GetSetBrightnessEx_IIIHandler:Device.Common.ILightsManagerInvoker, device.sdk.v3.2.1")]
		void SetBrightnessEx (int p0, int p1, int p2);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='ILightsManager']/method[@name='setColor' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='int']]"
		[Register ("setColor", "(II)V", "GetSetColor_IIHandler:Device.Common.ILightsManagerInvoker, device.sdk.v3.2.1")]
		void SetColor (int p0, int p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='ILightsManager']/method[@name='setFlashing' and count(parameter)=5 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='int'] and parameter[4][@type='int'] and parameter[5][@type='int']]"
		[Register ("setFlashing", "(IIIII)V", "GetSetFlashing_IIIIIHandler:Device.Common.ILightsManagerInvoker, device.sdk.v3.2.1")]
		void SetFlashing (int p0, int p1, int p2, int p3, int p4);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='ILightsManager']/method[@name='setLightLocked' and count(parameter)=6 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='int'] and parameter[4][@type='int'] and parameter[5][@type='int'] and parameter[6][@type='int']]"
		[Register ("setLightLocked", "(IIIIII)V", "GetSetLightLocked_IIIIIIHandler:Device.Common.ILightsManagerInvoker, device.sdk.v3.2.1")]
		void SetLightLocked (int p0, int p1, int p2, int p3, int p4, int p5);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='ILightsManager']/method[@name='stopFlashing' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("stopFlashing", "(I)V", "GetStopFlashing_IHandler:Device.Common.ILightsManagerInvoker, device.sdk.v3.2.1")]
		void StopFlashing (int p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='device.common']/interface[@name='ILightsManager']/method[@name='turnOff' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("turnOff", "(I)V", "GetTurnOff_IHandler:Device.Common.ILightsManagerInvoker, device.sdk.v3.2.1")]
		void TurnOff (int p0);

	}
}
