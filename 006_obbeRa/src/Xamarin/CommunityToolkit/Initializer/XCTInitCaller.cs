/*
 * Registers XCTInitCaller by its full type name as "Init.XCT" application metadata, and its
 * CallInit method runs XCT.Init.
 */
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using global::Xamarin.CommunityToolkit.Initializer;

[assembly: MetaData("Xamarin.CommunityToolkit", Name = "Init.XCT", Value = typeof(XCTInitCaller).FullName)]
namespace Xamarin.CommunityToolkit.Initializer
{
	sealed class XCTInitCaller
	{
		public void CallInit() => global::Xamarin.CommunityToolkit.Helpers.XCT.Init();
	}
}
