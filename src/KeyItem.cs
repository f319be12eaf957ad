/*
 * An immutable id, name and optional value, used as items for ComboBox controls and lists. Items
 * can be built from flat id/name pairs or from enum members with optional renames. Linear searches
 * find an item's index or the item itself by id, or by value. Each lookup casts every element to
 * KeyItem while walking it, and skips null entries but still counts them in the index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

public class KeyItem
{
    public object Value { get { return value_; } }
    public Int32     Id    { get { return id_; } }
    public string   Name  { get { return name_; } }

    private object value_ = null;
    private string name_ = "";
    private Int32 id_ = 0;
    public KeyItem(Int32 id, string name, object val)
    {
        id_ = id;
        name_ = name;
        value_ = val;
    }  
    public KeyItem(UInt32 id, string name) : this((Int32)id, name) { }
    public KeyItem(UInt32 id, string name, object val) : this((Int32)id, name, val) { }
    public KeyItem(Int32 id, string name) : this(id, name, null)
    {
    }
   
    /// <summary>
    /// Reads the arguments as id,name pairs: FromArray(1, "A", 2, "B") gives two items. An odd
    /// trailing element is ignored. Each id must be a boxed int and each name a string, or the cast
    /// throws.
    /// </summary>
    public static KeyItem[] FromArray(params object[] arr)
    {
        List<KeyItem> list = new List<KeyItem>();
        for (int i = 0; i < arr.Length - 1; i += 2)
        {
            KeyItem item = new KeyItem((int)arr[i], (string)arr[i+1]);
            list.Add(item);
        }
        return list.ToArray();
    }
    
    /// <summary>
    /// rename takes flat value,name pairs that override Enum.GetName; a repeated value keeps its
    /// last name. When values is given, only those members are listed, in that order; otherwise all
    /// members are listed. Each member is unboxed with (int), which needs an int-backed enum.
    /// </summary>
    public static List<KeyItem> FromEnum(Type en, Array values = null, params object[] rename )
    {
        List<KeyItem> list = new List<KeyItem>();
        Dictionary<int, string> dict = new Dictionary<int,string>();
        if (rename != null)
        {
            for (int i = 0; i < rename.Length - 1; i += 2)
            {
                dict[Convert.ToInt32(rename[i])] = rename[i + 1] as string;
            }
        }
        if (values != null)
        {
            foreach (var v in values)
            {
                KeyItem item = new KeyItem((int)v, dict.ContainsKey((int)v) ? dict[(int)v] : Enum.GetName(en, v));
                list.Add(item);
            }
        }
        else
        {
            foreach (var v in Enum.GetValues(en))
            {
                KeyItem item = new KeyItem((int)v, dict.ContainsKey((int)v) ? dict[(int)v] : Enum.GetName(en, v));
                list.Add(item);
            }
        }
        return list;
    }

   
    
    /// <summary>
    /// Returns the index of the first item with that id, or -1. Every item in the box must be a
    /// KeyItem or null, or the foreach cast throws.
    /// </summary>
    public static int IndexOf(uint id, ComboBox cob)
    {
        return IndexOf((int)id, cob);
    }

    public static int IndexOf(int id, ComboBox cob)
    {
        int i = 0;
        foreach (KeyItem item in cob.Items)
        {
            if (item != null && item.id_ == id) return i;
            i++;
        }
        return -1;
    }

    /// <summary>
    /// Compares with object ==, which means the same instance: two separately boxed equal numbers
    /// do not match.
    /// </summary>
    public static int IndexOfValue(object value, ComboBox cob)
    {
        int i = 0;
        foreach (KeyItem item in cob.Items)
        {
            if (item != null && item.Value == value) return i;
            i++;
        }
        return -1;
    }

    /// <summary>
    /// Comparing uint with int widens both to long, so an item with a negative id never matches
    /// here.
    /// </summary>
    public static int IndexOf(uint id, List<KeyItem> list)
    {
        int i = 0;
        foreach (KeyItem item in list)
        {
            if (item != null && item.id_ == id) return i;
            i++;
        }
        return -1;
    }
    public static int IndexOf(uint id, List<object> list)
    {
        return IndexOf((int)id, list);
    }
    public static int IndexOf(int id, List<object> list)
    {
        int i = 0;
        foreach (KeyItem item in list)
        {
            if (item != null && item.id_ == id) return i;
            i++;
        }
        return -1;
    }

    public static KeyItem FindById(uint id, List<object> list)
    { 
        return FindById((int)id, list);
    }

    /// <summary>
    /// Returns the first item with that id, or null when there is none.
    /// </summary>
    public static KeyItem FindById(int id, List<KeyItem> list)
    {       
        foreach (KeyItem item in list)
        {
            if (item != null && item.id_ == id) return item;
        }
        return null;
    }
    public static KeyItem FindById(int id, List<object> list)
    {
        foreach (KeyItem item in list)
        {
            if (item != null && item.id_ == id) return item;
        }
        return null;
    }
   
}
