using System.Collections.Generic;
using System.Linq;
using Random = UnityEngine.Random;
using Mathf = UnityEngine.Mathf;
using UnityEngine;
namespace Hunts4Props.Controllers.Other
{
    /// <summary>
    /// Builds guest usernames and flag codes from fixed word pools and the sprites under
    /// Resources/Flags.
    /// </summary>
    public static class RandomUserData
    {
        private const string _RESOURCES_FLAG_PATH = "Flags";
        private const string _RESOURCES_FLAG_PREFIX = "country_flag_";

        private static readonly List<string> _namePoolA = new List<string>()
        {
            "big",
            "small",
            "quick",
            "deadly",
            "chubby",
            "flying",
            "sleepy",
            "sneaky",
            "dancing",
            "large"
        };
        
        private static readonly List<string> _namePoolB = new List<string>()
        {
            "blue",
            "red",
            "green",
            "orange",
            "white",
            "grey",
            "yellow",
            "brown",
            "black",
            "purple"
        };
        
        private static readonly List<string> _namePoolC = new List<string>()
        {
            "fox",
            "elephant",
            "dog",
            "cat",
            "whale",
            "shark",
            "dolphin",
            "eagle",
            "spider",
            "fish"
        };

        /// <summary>
        /// Loads every sprite in the Flags folder on first access and caches the list for later
        /// calls.
        /// </summary>
        private static List<Sprite> _flagPool
        {
            get
            {
                if (m_flagPool == null)
                {
                    m_flagPool = Resources.LoadAll<Sprite>(_RESOURCES_FLAG_PATH).ToList();
                }
                
                return m_flagPool;
            }
        }

        private static List<Sprite> m_flagPool = null;
        
        public static string GetRandomUsername()
        {
            List<bool> _loopCheck = new List<bool>();

            // Each of the three words is included independently with roughly even odds, so a name
            // has zero to three words.
            _loopCheck.Add(Random.value > 0.5f ? true : false);
            _loopCheck.Add(Random.value > 0.5f ? true : false);
            _loopCheck.Add(Random.value > 0.5f ? true : false);

            string _finalString = string.Empty;
            
            if (_loopCheck[0] == true)
            {
                // Truncating a Lerp over Count - 1 makes the last entry come up only when
                // Random.value is exactly 1; with 10 entries, indexes 0 to 8 cover almost every
                // result.
                int _randomIndex = (int) Mathf.Lerp(0, _namePoolA.Count - 1, Random.value);
                _finalString += _namePoolA[_randomIndex];
            }

            if (_loopCheck[1] == true)
            {
                int _randomIndex = (int) Mathf.Lerp(0, _namePoolB.Count - 1, Random.value);
                _finalString += _namePoolB[_randomIndex];
            }
            
            if (_loopCheck[2] == true)
            {
                int _randomIndex = (int) Mathf.Lerp(0, _namePoolC.Count - 1, Random.value);
                _finalString += _namePoolC[_randomIndex];
            }

            // All three coin flips can fail, so a noun is added to keep the name from being only
            // digits.
            if (string.IsNullOrEmpty(_finalString))
            {
                int _randomIndex = (int) Mathf.Lerp(0, _namePoolC.Count - 1, Random.value);
                _finalString += _namePoolC[_randomIndex];
            }

            // Appends a number from 0 to 98, or 99 only when Random.value is exactly 1, so
            // "sneakyfox42" is a typical result.
            _finalString += ((int) (Random.value * 99)) + string.Empty;
            return _finalString;
        }
        
        public static string GetRandomFlag()
        {
            // The flag index is truncated the same way as the name indexes, so the last loaded
            // sprite is almost never picked.
            int _randomIndex = (int) Mathf.Lerp(0, _flagPool.Count - 1, Random.value);
            string _name = _flagPool[_randomIndex].name;
            Debug.Log("Random FLAG IS: " + _name);
            
            // Returns the sprite name without the "country_flag_" prefix, so "country_flag_xx"
            // gives "xx".
            return _name.Replace(_RESOURCES_FLAG_PREFIX, string.Empty);
        }
    }
}
