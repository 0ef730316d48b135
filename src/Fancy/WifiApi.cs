/*
 * The name of the Wi-Fi network the device is on. Only the phone builds can ask the system for it;
 * on other platforms (this desktop player among them) it cannot be told and null is returned, so
 * the caller shows its own message.
 */
namespace Fancy
{
	public static class WifiApi
	{
		public static string GetWifiSSID()
		{
			return null;
		}
	}
}
