// Working replacement for the UnityScript runtime library (UnityScript.Lang): the dynamic Array,
// written from the calls in src/.
using System;
using System.Collections;
using System.Globalization;
using Boo.Lang.Runtime;

namespace UnityScript.Lang
{
    public class Array : CollectionBase, ICoercible
    {
        public Array()
        {
        }

        public Array(params object[] items)
        {
            InnerList.AddRange(items);
        }

        public Array(IEnumerable items)
        {
            foreach (object item in items)
            {
                InnerList.Add(item);
            }
        }

        /// <summary>
        /// Only read in this stub, unlike UnityScript's Array, whose length can also be set to grow
        /// or shrink the array.
        /// </summary>
        public int length
        {
            get { return InnerList.Count; }
        }

        public object this[int index]
        {
            get { return InnerList[index]; }
            set { InnerList[index] = value; }
        }

        public void Add(object value)
        {
            InnerList.Add(value);
        }

        public int Push(object value)
        {
            InnerList.Add(value);
            return InnerList.Count;
        }

        public int push(object value)
        {
            return Push(value);
        }

        public object Shift()
        {
            if (InnerList.Count == 0)
            {
                return null;
            }
            object first = InnerList[0];
            InnerList.RemoveAt(0);
            return first;
        }

        public Array Concat(ICollection items, params object[] more)
        {
            Array result = new Array();
            result.InnerList.AddRange(InnerList);
            result.InnerList.AddRange(items);
            foreach (ICollection extra in more)
            {
                result.InnerList.AddRange(extra);
            }
            return result;
        }

        public System.Array ToBuiltin(Type type)
        {
            System.Array result = System.Array.CreateInstance(type, InnerList.Count);
            for (int i = 0; i < InnerList.Count; i++)
            {
                object item = InnerList[i];
                if (item != null && !type.IsInstanceOfType(item))
                {
                    item = Convert.ChangeType(item, type, CultureInfo.InvariantCulture);
                }
                result.SetValue(item, i);
            }
            return result;
        }

        public object Coerce(Type type)
        {
            return type.IsArray ? ToBuiltin(type.GetElementType()) : this;
        }

        public override string ToString()
        {
            string[] parts = new string[InnerList.Count];
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = Convert.ToString(InnerList[i], CultureInfo.InvariantCulture);
            }
            return string.Join(",", parts);
        }
    }
}
