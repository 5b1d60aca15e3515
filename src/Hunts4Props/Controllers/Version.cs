/*
 * Holds a version string made only of dot-separated whole numbers and orders versions numerically,
 * part by part, so versions can be sorted or compared through IComparable. The constructor rejects
 * bad input up front, and CompareTo splits both strings on dots and walks the parts in step.
 */
using System;
using UnityEngine;
using System.Text.RegularExpressions;

namespace Hunts4Props.Controllers
{
    namespace Misc
    {
        public class Version : IComparable
        {
            private string m_Version;

            /// <summary>
            /// Throws a plain Exception for null or badly formed input, so any stored value has
            /// passed the pattern check.
            /// </summary>
            public Version(string p_Version)
            {
                if (p_Version == null)
                {
                    throw new Exception("Version can not be null");
                }
                // The whole string must be dotted numbers, so "v1-beta" is refused.
                if (!Regex.IsMatch(p_Version, @"^[0-9]+(\.[0-9]+)*$"))
                {
                    throw new Exception("Invalif version format");
                }
                m_Version = p_Version;
            }

            public string Get()
            {
                return m_Version;
            }

            //Compare to return values:
            //   -1 means this is < than obj
            //    0 means this is == obj
            //   +1 means this is > than obj
            public int CompareTo(object obj)
            {
                if (obj == null)
                {
                    return 1;
                }

                Version other = obj as Version;
                if (other == null)
                {
                    throw new Exception("Object is not a Version");
                }

                string _This = Get();
                string _Compare = other.Get();
                string[] aa = _This.Split('.');
                string[] bb = _Compare.Split('.');

                // Runs to the longer part count and treats missing parts as 0, so "1.2" equals
                // "1.2.0". "1.10" ranks above "1.9" because 10 > 9 as numbers, not as text.
                for (int i = 0; i < Mathf.Max(aa.Length, bb.Length); ++i)
                {
                    int part_a = 0;
                    int part_b = 0;
                    try
                    {
                        part_a = aa.Length > i ? int.Parse(aa[i]) : 0;
                        part_b = bb.Length > i ? int.Parse(bb[i]) : 0;
                    }
                    catch (Exception exc)
                    {
                        // A part too large for int makes Parse throw; the message is printed and
                        // any part not yet assigned stays 0.
                        MonoBehaviour.print(exc.Message);
                    }

                    if (part_a < part_b)
                        return -1;
                    if (part_a > part_b)
                        return 1;
                }

                return 0;
            }
        }
    }
}
