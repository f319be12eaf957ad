/*
 * Case-insensitive search helpers that cut out a fragment between a begin and an end marker, with
 * or without the markers, or around a middle marker. They can find the earliest or latest of
 * several needles, and join integers into one string. Each one returns "" or -1 when nothing is
 * found.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class Str
{
    public static string getSubstring(string text, string begin, string end, int startIndex)
    {
        int pos = -1;
        return getSubstring(text, begin, end, startIndex, ref pos);
    }

    /// <summary>
    /// Returns the fragment with both markers included, and sets pos to where begin starts, or -1.
    /// For example, "a&lt;b&gt;x&lt;/b&gt;" with "&lt;b&gt;" and "&lt;/b&gt;" gives
    /// "&lt;b&gt;x&lt;/b&gt;" and pos 1. The end marker is searched only after the whole begin
    /// marker, so the two never overlap.
    /// </summary>
    public static string getSubstring(string text, string begin, string end, int startIndex, ref int pos)
    {
        string result = "";
        pos = -1;
        int indexlf = text.IndexOf(begin, startIndex, StringComparison.OrdinalIgnoreCase);
        if (indexlf >= 0)
        {
            int indexrt = text.IndexOf(end, indexlf + begin.Length, StringComparison.OrdinalIgnoreCase);
            if (indexlf >= 0 && indexrt > indexlf)
            {
                result = text.Substring(indexlf, indexrt + end.Length - indexlf);
                pos = indexlf;
            }
        }
        return result;
    }

    /// <summary>
    /// Returns only the text between the markers. Markers that are adjacent or not found give "".
    /// </summary>
    public static string getInnerString(string text, string begin, string end, int startIndex)
    {
        string result = "";
        int indexlf = text.IndexOf(begin, startIndex, StringComparison.OrdinalIgnoreCase);
        if (indexlf >= 0)
        {
            int indexrt = text.IndexOf(end, indexlf + begin.Length, StringComparison.OrdinalIgnoreCase);
            if (indexlf >= 0 && indexrt > indexlf + begin.Length)
            {
                result = text.Substring(indexlf + begin.Length, indexrt - indexlf - begin.Length);
            }
        }
        return result;
    }

    public static int IndexOfAny(string text, string[] anyOf, int startIndex, ref string result)
    {
        return IndexOfAny(text, anyOf, startIndex, StringComparison.OrdinalIgnoreCase, ref result);
    }

    /// <summary>
    /// Keeps the earliest position among all needles; on a tie, the needle listed first wins. For
    /// example, "7:30 PM" with {"PM","AM"} from 1 gives 5 and result "PM". When nothing matches,
    /// result is left unchanged.
    /// </summary>
    public static int IndexOfAny(string text, string[] anyOf, int startIndex, StringComparison comp, ref string result)
    {
        int pos = -1;
        foreach (string item in anyOf)
        {
            int n = text.IndexOf(item, startIndex, comp);
            if (n >= 0 && (n < pos || pos < 0))
            {
                pos = n;
                result = item;
            }
        }
        return pos;
    }

    public static int IndexOfAny(string text, string[] anyOf, int startIndex, StringComparison comp)
    {
        string result = "";
        return IndexOfAny(text, anyOf, startIndex, comp, ref result);
    }

    public static int LastIndexOfAny(string text, string[] anyOf, int startIndex)
    {
        return LastIndexOfAny(text, anyOf, startIndex, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Searches backward from startIndex and returns the greatest start position of any needle, or
    /// -1.
    /// </summary>
    public static int LastIndexOfAny(string text, string[] anyOf, int startIndex, StringComparison comp)
    {
        int pos = -1;
        foreach (string item in anyOf)
        {
            int n = text.LastIndexOf(item, startIndex, comp);
            if (n >= 0 && n > pos)
            {
                pos = n;
            }
        }
        return pos;
    }



    /// <summary>
    /// Finds middle, then the nearest begin at or before it and the first end after it, and returns
    /// that span with both markers. For example, for "&lt;td&gt;x&lt;/td&gt;" with middle "x", it
    /// gives the whole cell.
    /// </summary>
    public static string getOuterString(string html, string begin, string end, string middle, int index)
    {
        string result = "";
        int pos = html.IndexOf(middle, index, StringComparison.OrdinalIgnoreCase);
        if (pos >= 0)
        {
            int posl = html.LastIndexOf(begin, pos, StringComparison.OrdinalIgnoreCase);
            int posr = html.IndexOf(end, pos + middle.Length, StringComparison.OrdinalIgnoreCase);
            if (posl >= 0 && posr > posl)
            {
                result = html.Substring(posl, posr - posl + end.Length);
            }
        }
        return result;
    }


    public static string Join(List<int> ids, string separator = ",")
    {
        return string.Join(separator, ids.Select(x => x.ToString()));
    }
}
