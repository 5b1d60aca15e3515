/*
 * Produces random guest identities: a username built from up to three fixed word pools plus a
 * number, and a country code taken from the name of a random flag sprite. The flag sprites are
 * loaded from Resources on first use and kept in a static cache that every later call shares. All
 * randomness comes from UnityEngine.Random, so results follow Unity's global random state.
 */
using System.Collections.Generic;
using System.Linq;
using Random = UnityEngine.Random;
using Mathf = UnityEngine.Mathf;
using UnityEngine;
namespace Hunts4Props.Controllers.Other
{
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
        /// Loads every sprite under a Resources folder named Flags on first access and caches the
        /// list. An empty result is cached as an empty list rather than null, so the load is not
        /// retried.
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

            // Each pool is used independently with roughly even odds. The pools are always joined
            // in adjective, colour, noun order, so "bluewhale" can occur but never "whaleblue".
            _loopCheck.Add(Random.value > 0.5f ? true : false);
            _loopCheck.Add(Random.value > 0.5f ? true : false);
            _loopCheck.Add(Random.value > 0.5f ? true : false);

            string _finalString = string.Empty;
            
            if (_loopCheck[0] == true)
            {
                int _randomIndex = Random.Range(0, _namePoolA.Count);
                _finalString += _namePoolA[_randomIndex];
            }

            if (_loopCheck[1] == true)
            {
                int _randomIndex = Random.Range(0, _namePoolB.Count);
                _finalString += _namePoolB[_randomIndex];
            }
            
            if (_loopCheck[2] == true)
            {
                int _randomIndex = Random.Range(0, _namePoolC.Count);
                _finalString += _namePoolC[_randomIndex];
            }

            // All three checks fail about one time in eight. The name then falls back to a single
            // noun, so it is never only a number.
            if (string.IsNullOrEmpty(_finalString))
            {
                int _randomIndex = Random.Range(0, _namePoolC.Count);
                _finalString += _namePoolC[_randomIndex];
            }

            // Appends a number from 0 to 99, so "sneakyfox42" is a typical result.
            _finalString += Random.Range(0, 100) + string.Empty;
            return _finalString;
        }
        
        public static string GetRandomFlag()
        {
            // Needs at least one flag sprite. With an empty pool, Random.Range(0, 0) returns 0 and
            // the list index throws.
            int _randomIndex = Random.Range(0, _flagPool.Count);
            string _name = _flagPool[_randomIndex].name;
            Debug.Log("Random FLAG IS: " + _name);
            
            // Removes the prefix wherever it appears, so a sprite named "country_flag_de" yields
            // "de".
            return _name.Replace(_RESOURCES_FLAG_PREFIX, string.Empty);
        }
    }
}
