/*
 * Menu button for one Map. Setup fills its name and preview and activates it, and Update rewrites
 * the player count from the Photon room list every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapButton : MonoBehaviour
{
		public Map myMap;
		public Text refMapName;
		public Text refPlayerCount;
		public Text refCost;
		public Image refPreview;

		public void Setup (Map map)
		{
				myMap = map;
				if (refMapName) {
						refMapName.text = map.Name;
				}
				if (refPreview) {
						refPreview.sprite = map.Preview;
				}

				if (refCost) {
						refCost.text = map.Name;
				}

				gameObject.SetActive (true);
		}

		void Update ()
		{
				if (refPlayerCount) {
						refPlayerCount.text = GetPlayerCountOnMap ();
				}

		}

		/// <summary>
		/// Sums PlayerCount over rooms whose map property matches this map's scene and whose game
		/// type matches the current mode. Offline or with nobody found, it shows a mode tagline
		/// instead. For example, matching rooms of 3 and 4 players give "7 Player(s) playing".
		/// </summary>
		private string GetPlayerCountOnMap ()
		{
				RoomInfo[] rooms = PhotonNetwork.GetRoomList ();
				int count = 0;
				for (int i = 0; i < rooms.Length; i++) {
						if (myMap.sceneName != (string)rooms [i].CustomProperties [NETWORK.instance.KeyMap]) continue;
						if (GAME.instance.GetGameMode ((int)rooms [i].CustomProperties [NETWORK.instance.KeyGameType]).Type != GAME.instance.CurrentMode.Type)
								continue;
						count += rooms [i].PlayerCount;
				}

				if (PhotonNetwork.offlineMode || count == 0) {
						if (GAME.instance.CurrentMode.Type == GameType.Survival) {
								return "Stop the zombies!";
						} else {
								return "Fight players and bots";
						}
				}

				return string.Format ("{0} Player(s) playing", count);
		}
}
