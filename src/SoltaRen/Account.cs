/*
 * The player's account on this device: the user name shown in rooms (kept in PlayerPrefs) and
 * the heroes activated on it. An activation record is the content the activation server gave for
 * a hero (a JSON object whose "heroID" names that hero); the records are kept encrypted in the
 * data folder through JsonDb. A hero counts as activated only through a saved valid record.
 */
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

namespace SoltaRen {
	public class Account {

		private const string kUserNameKey = "UserName";
		private const string kActivationFileName = "activations.dat";

		private static Account _instance;
		public static Account instance { get {
				if (_instance == null) {
					_instance = new Account ();
				}
				return _instance;
			}
		}

		// heroID -> activation content
		private Dictionary<string, string> activations;

		private Account () {
			Reload ();
		}

		private static string ActivationFilePath {
			get { return Path.Combine (Application.persistentDataPath, kActivationFileName); }
		}

		public string GetUserName () {
			return PlayerPrefs.GetString (kUserNameKey, string.Empty);
		}

		public void SetUserName (string userName) {
			PlayerPrefs.SetString (kUserNameKey, userName);
			PlayerPrefs.Save ();
		}

		public HeroInfo[] availableHeroes { get {
				List<HeroInfo> list = new List<HeroInfo> ();
				foreach (HeroInfo info in HeroInfoStore.instance.allHeroes) {
					if (IsHeroActivated (info)) {
						list.Add (info);
					}
				}
				return list.ToArray ();
			}
		}

		public bool IsHeroActivated (HeroInfo info) {
			string data;
			return info != null && activations.TryGetValue (info.heroID, out data) && IsActivationContentValid (info.heroID, data);
		}

		public bool IsActivationContentValid (string heroID, string data) {
			if (string.IsNullOrEmpty (heroID) || string.IsNullOrEmpty (data)) {
				return false;
			}
			try {
				JsonData content = JsonMapper.ToObject (data);
				return content.IsObject && content.Keys.Contains ("heroID") && content["heroID"].IsString
					&& heroID.Equals ((string)content["heroID"]);
			} catch (JsonException) {
				return false;
			}
		}

		public void SaveActivationWithContent (string heroID, string data) {
			Dictionary<string, string> records = JsonDb.Read<Dictionary<string, string>> (ActivationFilePath, true)
				?? new Dictionary<string, string> ();
			records[heroID] = data;
			JsonDb.Write (ActivationFilePath, records, true);
		}

		public void Reload () {
			activations = JsonDb.Read<Dictionary<string, string>> (ActivationFilePath, true)
				?? new Dictionary<string, string> ();
		}
	}
}
