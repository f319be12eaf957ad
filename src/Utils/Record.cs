/*
 * Stores string-keyed values and offers typed accessors over them. Every get* method goes through
 * get, which reads a plain key directly. For a dotted name like "a.b", get hands the part after
 * the first dot to the IRecord that getIRecord returns for the part before it. The base getIRecord
 * returns null, so dotted names resolve only where it is overridden. Typed getters convert with
 * Convert and fall back to a default on a missing or null value. Check-list helpers read a string
 * of '0' and '1' characters as position-indexed flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace Utils
{
    //Record represend observable table (dictionary with string key and object element)
    public class Record : Dictionary<string, object>, IRecord
    {
        public Record(Dictionary<string, object> d)
        {
            foreach (string s in d.Keys)
                this.set(s, d[s]);
        }

        public Record() { }

        /// <summary>
        /// Takes alternating key and value arguments, e.g. ("Id", 3, "Name", "x"). A null or
        /// odd-length argument list leaves the record empty. Keys are taken with `as string`.
        /// </summary>
        public Record(params object[] pp)
        {
            if (pp != null && pp.Length % 2 == 0)
            {
                for (int i = 0; i < pp.Length; i += 2)
                    this.set(pp[i] as string, pp[i + 1]);
            }
        }

        /// <summary>
        /// The target is cleared first, so keys absent from the source disappear from it. forCopy
        /// keeps only the keys it lists, and forSkip then drops its keys. For example, forCopy
        /// {"a","b"} with forSkip {"b"} copies only "a".
        /// </summary>
        public static void copy(Record from, Record to, string[] forCopy = null, string[] forSkip = null)
        {
            to.Clear();
            foreach (string key in from.Keys)
            {
                if (forCopy != null && !forCopy.Contains(key))
                    continue;
                if (forSkip != null && forSkip.Contains(key))
                    continue;
                to[key] = from[key];
            }
        }

        /// <summary>
        /// Hook for nested lookup. While it returns null, every dotted member reads as null.
        /// </summary>
        public virtual IRecord getIRecord(string member)
        {
            return null;
        }

        public object get(string member)
        {
            // Splits at the first dot only, so "a.b.c" asks getIRecord("a") and passes "b.c" on to
            // that record's get.
            int i = member.IndexOf(".");
            if (i < 0)
                return ContainsKey(member) ? this[member] : null;
            string m = member.Substring(0, i);
            string right = member.Substring(i + 1);
            IRecord r = getIRecord(m);
            if (r != null) return r.get(right);
            return null;
        }

        public void set(string member, object value)
        {
            this[member] = value;
        }

        public string[] keys()
        {
            return this.Keys.ToArray();
        }

        public uint getUInt(string member, uint def)
        {
            object val = get(member);
            // A missing key or a stored null returns def. Other values go through Convert, so the
            // string "12" gives 12 and a non-numeric string throws FormatException.
            return val == null ? def : Convert.ToUInt32(val);
        }
        
        public uint getUInt(string member)
        {
            return getUInt(member, 0U);
        }
        
        public ulong getULong(string member, ulong def)
        {
            object val = get(member);
            return val == null ? def : Convert.ToUInt64(val);
        }
        
        public ulong getULong(string member)
        {
            return getULong(member, 0ul);
        }
        
        public int getInt(string member, int def)
        {
            object val = get(member);
            return val == null ? def : Convert.ToInt32(val);
        }
        
        public int getInt(string member)
        {
            return getInt(member, 0);
        }
        
        public byte[] getBlob(string member)
        {
            object val = get(member);
            // A missing key gives null. A value that is not a byte array throws
            // InvalidCastException.
            return (byte[])val;
        }
        
        public bool getCheckListValue(string member, int index)
        {
            string val = getString(member);
            // Flag indexes count from the left. "0110" gives true for indexes 1 and 2, and false
            // for 0, 3 and any index outside the string.
            return val.Length > index && index >= 0 && val[index] == '1';
        }
        
        public void setCheckListValue(string member, int index, bool val)
        {
            string ss = getString(member);
            set(member, addCheckListValue(ss, index, val));
        }
        
        /// <summary>
        /// Pads with '0' up to the index, then replaces the character there. Example: value "01",
        /// index 4, true pads to "01000" and returns "01001". A negative index returns null.
        /// </summary>
        public static string addCheckListValue(string value, int index, bool val)
        {
            if (index < 0) return null;
            if (index >= value.Length) value += new string('0', index - value.Length + 1);
            string s = "";
            if (index > 0)
                s = value.Substring(0, index);
            s += (val ? '1' : '0');
            if (index < value.Length - 1)
                s += value.Substring(index + 1);
            return s;
        }
        
        public static bool asCheckListValue(object o, int index)
        {
            string val = asString(o);
            return val.Length > index && index >= 0 && val[index] == '1';
        }
        
        public string getString(string member)
        {
            object val = get(member);
            return asString(val);
        }
        
        public static string asString(object o)
        {
            // Turns null into "", so the string-based helpers never receive null.
            return o == null ? "" : o.ToString();
        }
        
        public static DTime asDate(object val)
        {
            // Returns null for any value that is not a DTime.
            return val as DTime;
        }
        
        public DTime getDate(string member)
        {
            object val = get(member);
            return asDate(val);
        }
        
        public static bool asBool(object o)
        {
            // True only when the value converts to exactly 1. The values 0 and 2 give false, while
            // bool true and the string "1" give true. A non-numeric string throws FormatException.
            return o != null ? Convert.ToUInt32(o) == 1 : false;
        }
        
        public bool getBool(string member)
        {
            object val = get(member);
            return asBool(val);
        }
        
        public float getFloat(string member, float def)
        {
            object val = get(member);
            // Converts through double and then narrows to float.
            return val == null ? def : (float)Convert.ToDouble(val);
        }
        
        public float getFloat(string member)
        {
            return getFloat(member, 0f);
        }
        
        public double getDouble(string member, double def)
        {
            object val = get(member);
            return val == null ? def : Convert.ToDouble(val);
        }
        
        public double getDouble(string member)
        {
            return getDouble(member, 0d);
        }
        
        /// <summary>
        /// Both null counts as equal. Otherwise the stored value's Equals decides, so a stored int
        /// 1 does not equal a passed long 1.
        /// </summary>
        public bool equals(string member, object value)
        {
            if (get(member) == null && value == null) return true; else if (get(member) != null) {
                return get(member).Equals(value);
            } else
                return false;
        }
    }
}
