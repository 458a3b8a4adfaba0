// Replacement for SFML.Net over CSFML 2.5: internal helpers shared by the wrappers
// (UTF-32 strings for the *Unicode CSFML calls, load-failure exceptions).
using System;
using System.Collections.Generic;

namespace SFML.System
{
    internal static class Interop
    {
        /// <summary>Converts a string to a 0-terminated UTF-32 array as CSFML's sfUint32* strings.</summary>
        internal static uint[] ToUtf32(string s)
        {
            var result = new List<uint>((s == null ? 0 : s.Length) + 1);
            if (s != null)
            {
                for (int i = 0; i < s.Length; i++)
                {
                    if (char.IsHighSurrogate(s[i]) && i + 1 < s.Length && char.IsLowSurrogate(s[i + 1]))
                    {
                        result.Add((uint)char.ConvertToUtf32(s[i], s[i + 1]));
                        i++;
                    }
                    else
                    {
                        result.Add(s[i]);
                    }
                }
            }
            result.Add(0);
            return result.ToArray();
        }

        /// <summary>Reads a 0-terminated UTF-32 string owned by CSFML.</summary>
        internal static unsafe string FromUtf32(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero) return string.Empty;
            var sb = new global::System.Text.StringBuilder();
            for (uint* p = (uint*)ptr; *p != 0; p++)
                sb.Append(FromCodePoint(*p));
            return sb.ToString();
        }

        internal static string FromCodePoint(uint cp)
        {
            if (cp > 0x10FFFF || (cp >= 0xD800 && cp <= 0xDFFF)) return "\uFFFD";
            return char.ConvertFromUtf32((int)cp);
        }

        internal static IntPtr CheckLoaded(IntPtr handle, string what, string path)
        {
            if (handle == IntPtr.Zero)
                throw new Exception(string.Format("Failed to load {0} from file \"{1}\"", what, path));
            return handle;
        }
    }
}
