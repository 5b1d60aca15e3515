/*
 * Represents a networked player. Its GUID is the Photon player's ID as text, or "-1" when no
 * player is set. It has no CPU data, and that setter discards any value.
 */
using UnityEngine;

namespace Hunts4Props.Models {
    public class GameActor : IGameActor {
        private PhotonPlayer _photonPlayer;

        public GameActor() {
        }

        public string GUID {
            get {
                if(PhotonPlayer != null) {
                    return PhotonPlayer.ID.ToString();
                }
                return "-1";
            }
        }

        public PhotonPlayer PhotonPlayer {
            get {
                return _photonPlayer;
            }
            set {
                _photonPlayer = value;
            }
        }

        public CPUPlayerData CPUPlayerData {
            get {
                return null;
            }
            set {
            }
        }
    }
}
