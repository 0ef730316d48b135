/*
 * Loads a hero's sprites and model prefab from Resources by folder plus hero id. Skill icons add
 * "_s" and the skill number, so id X with skill 2 loads HeroSkills/X_s2. Only the prefab load logs
 * an error and returns null when nothing is found.
 */
using UnityEngine;

namespace SoltaRen {
	public static class HeroResources {

		public static Sprite AvatarSprite(string heroID) {
			return Resources.Load<Sprite>("HeroAvatars/" + heroID);
		}

		public static Sprite CardSprite(string heroID) {
			return Resources.Load<Sprite>("HeroCards/" + heroID);
		}

		public static Sprite NameSprite(string heroID) {
			return Resources.Load<Sprite>("HeroNames/" + heroID);
		}

		public static Sprite RoleTextSprite(string heroID) {
			return Resources.Load<Sprite>("HeroRoles/" + heroID);
		}
		
		public static Sprite SkillIconSprite(string heroID, int skillNumber) {
			return Resources.Load<Sprite>("HeroSkills/" + heroID + "_s" + skillNumber);
		}

		public static GameObject ModelPrefab(string heroID) {
			GameObject o = Resources.Load ("Prefabs/Heroes/" + heroID) as GameObject;
			if (o) {
				return o;
			}
			Debug.LogError ("Failed to load prefab for hero:" + heroID);
			return null;
		}
	}
}
