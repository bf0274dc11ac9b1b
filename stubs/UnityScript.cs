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

    public static class Extensions
    {
        public static int get_length(System.Array a) => a.Length;
    }

    public static class UnityBuiltins
    {
        public static int parseInt(string value) => int.Parse(value, CultureInfo.InvariantCulture);
        public static float parseFloat(string value) => float.Parse(value, CultureInfo.InvariantCulture);
    }

    public static class UnityRuntimeServices
    {
        public static IEnumerator GetEnumerator(object o) => o is IEnumerable e ? e.GetEnumerator() : new object[] { o }.GetEnumerator();

        /// <summary>Writes a foreach variable back into its collection: nothing to do for these.</summary>
        public static void Update(IEnumerator e, object value) { }
    }
}
