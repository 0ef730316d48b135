/*
 * The app's version and build number, as the launch screen shows them and as LAN rooms compare
 * them. They come from the settings file Resources/Configs/AppInfo ({"version": ..., "build": ...});
 * the environment variables APP_VERSION and APP_BUILD override them.
 */
using System;
using LitJson;
using UnityEngine;

namespace Fancy
{
	public static class AppInfoReader
	{
		private const string kAppInfoPath = "Configs/AppInfo";

		private static JsonData appInfo;

		public static string GetAppVersion()
		{
			return Read("APP_VERSION", "version");
		}

		public static string GetAppBuildNumber()
		{
			return Read("APP_BUILD", "build");
		}

		private static string Read(string envName, string key)
		{
			string value = Environment.GetEnvironmentVariable(envName);
			if (!string.IsNullOrEmpty(value))
			{
				return value;
			}
			if (appInfo == null)
			{
				TextAsset asset = Resources.Load<TextAsset>(kAppInfoPath);
				if (asset == null)
				{
					Debug.LogError("App info not found: " + kAppInfoPath);
					return null;
				}
				appInfo = JsonMapper.ToObject(asset.text);
			}
			return appInfo.Keys.Contains(key) ? appInfo[key].ToString() : null;
		}
	}
}
