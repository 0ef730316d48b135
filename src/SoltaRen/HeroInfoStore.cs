/*
 * Keeps the five heroes loaded from CSV files under Configs/ in a persistent singleton component
 * and lets callers look them up by uid, by hero id or through named shortcuts. The instance getter
 * creates a GameObject when none exists. Awake registers the first component, marks it to survive
 * scene loads and loads the CSVs, while any later duplicate is destroyed.
 */
using UnityEngine;

namespace SoltaRen {
	public sealed class HeroInfoStore : MonoBehaviour {

		// Some consts
		private const string kCSVFolderPath = "Configs/";
		private const string kCSVXiaoQiao = "XiaoQiao";
		private const string kCSVLvBu = "LvBu";
		private const string kCSVCaoCao = "CaoCao";
		private const string kCSVTaiShiCi = "TaiShiCi";
		private const string kCSVZhangFei = "ZhangFei";

		// Instance
		static private HeroInfoStore _instance = null;
		static public HeroInfoStore instance { get {
				// AddComponent runs Awake right away, which assigns _instance before the return
				// below.
				if (_instance == null) {
					var env = new GameObject ("Hero Info Store");
					env.AddComponent<HeroInfoStore> ();
				}
				return _instance;
			}
		}

		// Hero info
		// To avoid to have the same uid
		static private int currentHeroUid = 0;
		private HeroInfo[] _allHeroes;
		public HeroInfo[] allHeroes { get { return _allHeroes; }}

		// Methods

		void Awake () {
			if (_instance == null) {				
				// Set the instance.
				_instance = this;
				// Set to not be destroyed.
				DontDestroyOnLoad (gameObject);
				// Hero init
				LoadCSVs();
			}
			else if (_instance != this) {
				Destroy (gameObject);
			}
		}

		// Load all CSVs
		void LoadCSVs() {
			if (_allHeroes == null) {
				_allHeroes = new HeroInfo[5];
				// Array order and uids follow this call order: XiaoQiao 0, LvBu 1, TaiShiCi 2,
				// CaoCao 3, ZhangFei 4, so CaoCao sits at index 3 after TaiShiCi.
				_allHeroes [0] = new HeroInfo (currentHeroUid++, kCSVFolderPath + kCSVXiaoQiao);
				_allHeroes [1] = new HeroInfo (currentHeroUid++, kCSVFolderPath + kCSVLvBu);
				_allHeroes [2] = new HeroInfo (currentHeroUid++, kCSVFolderPath + kCSVTaiShiCi);
				_allHeroes [3] = new HeroInfo (currentHeroUid++, kCSVFolderPath + kCSVCaoCao);
				_allHeroes [4] = new HeroInfo (currentHeroUid++, kCSVFolderPath + kCSVZhangFei);
			}
		}

		public HeroInfo GetHeroWithUid (int uid) {
			// Returns the first match, or null when no hero matches.
			foreach (HeroInfo info in allHeroes) {
				if (info.uid == uid) {
					return info;
				}
			}
			return null;
		}
		
		public HeroInfo GetHeroWithHeroid (string id) {
			foreach (HeroInfo info in allHeroes) {
				if (info.heroID.Equals (id)) {
					return info;
				}
			}
			return null;
		}
		
		// For convenience
		public HeroInfo XiaoQiao { get { return allHeroes[0]; }}
		public HeroInfo LvBu { get { return allHeroes[1]; }}
		public HeroInfo CaoCao { get { return allHeroes[3]; }}
		public HeroInfo TaiShiCi { get { return allHeroes[2]; }}
		public HeroInfo ZhangFei { get { return allHeroes[4]; }}
	}
}
