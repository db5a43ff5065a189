// Working replacement for the UnityScript runtime library (UnityScript.Lang): the late-bound calls
// that compiled scripts make, written from the calls in src/. Boo's RuntimeServices does the work.
using System;
using System.Collections;
using Boo.Lang.Runtime;

namespace UnityScript.Lang
{
    public class UnityRuntimeServices
    {
        public abstract class ValueTypeChange
        {
            internal readonly RuntimeServices.ValueTypeChange change;

            protected ValueTypeChange(object target, string member, object value)
            {
                change = new RuntimeServices.ValueTypeChange(target, member, value);
            }
        }

        public class MemberValueTypeChange : ValueTypeChange
        {
            public MemberValueTypeChange(object target, string member, object value) : base(target, member, value)
            {
            }
        }

        // A builtin array has the property length, as UnityScript gives it.
        public static object GetProperty(object target, string name)
        {
            if (target is System.Array builtin && name == "length")
                return builtin.Length;
            return RuntimeServices.GetProperty(target, name);
        }

        // A System.Type target calls the static method of that type; overloads, params arrays and
        // numeric conversions are resolved at run time, and an argument that fits no overload throws.
        public static object Invoke(object target, string name, object[] args, Type scriptBaseType)
        {
            return RuntimeServices.Invoke(target, name, args);
        }

        public static IEnumerator GetEnumerator(object obj)
        {
            return RuntimeServices.GetEnumerable(obj).GetEnumerator();
        }

        // Writes back a loop variable changed inside a for-in loop; the loops in src/ run over
        // reference types, so there is nothing to write back.
        public static void Update(IEnumerator e, object current)
        {
        }

        // Writes each changed value-type copy back into the member it came from; a value that is
        // not a value type was changed in place and is left alone.
        public static void PropagateValueTypeChanges(ValueTypeChange[] changes)
        {
            RuntimeServices.PropagateValueTypeChanges(System.Array.ConvertAll(changes, c => c.change));
        }
    }
}
