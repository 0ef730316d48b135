/*
 * Listens for Vuforia tracking changes on its own TrackableBehaviour and acts the first time a
 * target is detected or tracked while the battle controller exists, the map is ready and the local
 * hero exists. At that point it triggers the hero's first-show command, shows the map and hides
 * the tips panel. A static flag shared by all instances makes this happen once, and Start resets
 * it so each new instance re-arms it.
 */
using UnityEngine;
using System.Collections;
using Vuforia;

namespace Fancy
{
    public class ARGameTrackableEventHandler : MonoBehaviour,
                                                    ITrackableEventHandler
    {
        private TrackableBehaviour mTrackableBehaviour;
        /// <summary>
        /// Shared by every instance of this handler; once true, later detections skip the work in
        /// ShowARContentIfNeeded.
        /// </summary>
        private static bool showingARGame = false;

        private void Start()
        {
            mTrackableBehaviour = GetComponent<TrackableBehaviour>();
            if (mTrackableBehaviour)
            {
                mTrackableBehaviour.RegisterTrackableEventHandler(this);
            }

			showingARGame = false;
        }

        public void OnTrackableStateChanged(
                        TrackableBehaviour.Status previousStatus,
                        TrackableBehaviour.Status newStatus)
        {
            // Every other status is treated as lost, which only logs.
            if (newStatus == TrackableBehaviour.Status.DETECTED ||
                newStatus == TrackableBehaviour.Status.TRACKED ||
                newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
            {
                OnTrackingFound();
            }
            else
            {
                OnTrackingLost();
            }
        }

        private void OnTrackingFound()
        {
			ShowARContentIfNeeded();
            Debug.Log("ARGame Trackable " + mTrackableBehaviour.TrackableName + " found");
        }


        private void OnTrackingLost()
        {
            Debug.Log("ARGame Trackable " + mTrackableBehaviour.TrackableName + " lost");
        }

		// This will call CmdFirstShow.
		private void ShowARContentIfNeeded() {
			if (!showingARGame) {
				Debug.Log ("Show AR ++++++++++++++++++");
				BattleController bc = BattleController.instance;
				ARMap am = ARMap.instance;
				// If any of these checks fails the flag stays false, so the next detection tries
				// again.
				if (bc && am && am.ReadyToShow) {
					// Find my hero
					Player hero = Player.MyHero;
					if (hero) {
						Debug.Log ("Trigger to show my hero.");
						hero.CallCmdFirstShow (true);
						am.Show();
						if (UIBattle.instance != null) {
							UIBattle.instance.HideTipsPanel();
						}
						showingARGame = true;
					}
				}
			}
		}

		// This is a very rough approach
		private IEnumerator DebugShowAR() {
			yield return new WaitForSeconds(0.5f);
			while (!showingARGame) {
				ShowARContentIfNeeded();
				yield return new WaitForSeconds(0.1f);
			}
		}
    }
}
