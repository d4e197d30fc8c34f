// Stand-in for the outside UI kit's string tools (ColkFx.Tools).
using System;
using System.Security.Cryptography;
using System.Text;

namespace ColkFx.Tools
{
    public static class StringTools
    {
        /// <summary>MD5 of the UTF-8 text as upper-case hex.</summary>
        public static string GetStringMD5(ref string text)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text)));
        }
    }
}
