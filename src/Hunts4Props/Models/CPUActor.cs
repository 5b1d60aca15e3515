/*
 * Represents a computer player. Its GUID comes from its player data, which is created empty on
 * first access. It never has a Photon player, and that setter discards any value.
 */
using UnityEngine;

namespace Hunts4Props.Models {
    public class CPUActor : IGameActor {
        private CPUPlayerData _cpuPlayerData;

        public CPUActor() {
        }

        public string GUID {
            get {
                return CPUPlayerData.GUID;
            }
        }

        public PhotonPlayer PhotonPlayer {
            get {
                return null;
            }
            set {
            }
        }

        public CPUPlayerData CPUPlayerData {
            get {
                if(_cpuPlayerData == null) {
                    _cpuPlayerData = new CPUPlayerData();
                }
                return _cpuPlayerData;
            }
            set {
                _cpuPlayerData = value;
            }
        }
    }
}
