// Stand-in for the Boo runtime (Boo.Lang, Boo.Lang.Runtime) that code converted from UnityScript
// calls: generator base classes and the dynamic operators.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Boo.Lang
{
    public abstract class GenericGenerator<T> : IEnumerable<T>
    {
        public abstract IEnumerator<T> GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A hand-written state machine: MoveNext switches on _state and calls Yield.</summary>
    public abstract class GenericGeneratorEnumerator<T> : IEnumerator<T>
    {
        protected int _state;
        protected T _current;

        public T Current => _current;
        object IEnumerator.Current => _current;

        public abstract bool MoveNext();

        protected bool Yield(int state, T value)
        {
            _state = state;
            _current = value;
            return true;
        }

        protected bool YieldDefault(int state)
        {
            _state = state;
            _current = default(T);
            return true;
        }

        public void Reset() => throw new NotSupportedException();
        public void Dispose() { }
    }
}

namespace Boo.Lang.Runtime
{
    public static class RuntimeServices
    {
        static bool IsNumber(object o) => o is int || o is long || o is float || o is double || o is decimal || o is short || o is byte || o is uint;

        public static bool ToBool(object o)
        {
            switch (o)
            {
                case null: return false;
                case bool b: return b;
                case string s: return s.Length > 0;
                default: return !IsNumber(o) || Convert.ToDouble(o) != 0;
            }
        }

        public static int UnboxInt32(object o) => Convert.ToInt32(o, CultureInfo.InvariantCulture);

        public static object Coerce(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
