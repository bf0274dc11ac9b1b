// Stand-in for UnityScript's runtime library (UnityScript.Lang) that converted scripts call.
using System.Collections;
using System.Globalization;

namespace UnityScript.Lang
{
    public class Array : ArrayList
    {
        public Array() { }
        public Array(params object[] items) : base(items) { }
        public Array(IEnumerable items) { foreach (var i in items) Add(i); }
        public int length => Count;
    }

    public static class UnityBuiltins
    {
        public static int parseInt(string value) => int.Parse(value, CultureInfo.InvariantCulture);
        public static float parseFloat(string value) => float.Parse(value, CultureInfo.InvariantCulture);
    }
}
