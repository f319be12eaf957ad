/*
 * Wraps one DateTime and supplies static helpers for whole-year and year-month ages, fixed-width
 * date and time text with matching parsers, 12-hour AM/PM text, hour rounding, and inclusive range
 * and overlap tests. Date-only formats read the Date property, which is midnight of the wrapped
 * value, while time formats read Value. The DateTime overloads wrap their argument in a new DTime
 * and forward to the DTime version. In the range tests, a null DTime or a TimeSpan.Zero bound
 * means that side is open.
 */
using System;
using System.Windows.Forms;

public class DTime
{
    /// <summary>
    /// Today holds midnight of the local current date, while Now keeps the time of day.
    /// </summary>
    public static DTime Today { get { return new DTime(DateTime.Now.Date); } }
    public static DTime Now { get { return new DTime(DateTime.Now); } }

    /// <summary>
    /// Whole years completed as of the local current moment; a null birthday gives 0 through AgeOn.
    /// </summary>
    public static int Age(DTime birthday)
    {         
        return AgeOn(DateTime.Now, birthday); 
    }

    /// <summary>
    /// Returns {years, months}. For example, dt 2024-03-10 and birthday 2020-05-20 give years 4-1=3
    /// because May 20 has not been reached, and months 3-5=-2, then -3 because day 10 &lt; 20, and
    /// (-3+12)%12=9, so {3, 9}. Months never drops below -12 before the +12, so the result stays in
    /// 0..11.
    /// </summary>
    public static int[] AgeMonths(DateTime dt, DTime birthday)
    {
        // A new int[2] is {0, 0}.
        if (birthday == null) return new int[2];
        
        int years = dt.Year - birthday.Date.Year;
        if (dt.Month < birthday.Date.Month || (dt.Month == birthday.Date.Month && dt.Day < birthday.Date.Day))
            --years;
        int months = dt.Month - birthday.Date.Month;
        if (dt.Day < birthday.Date.Day) months--;       
        months = (months + 12) % 12;

        return new int[] { years, months };
    }

    /// <summary>
    /// Subtracts the years, then takes one off if the anniversary has not been reached this year.
    /// For example, dt 2024-02-28 and birthday 2000-02-29 give 24-1=23. The time of day is never
    /// compared.
    /// </summary>
    public static int AgeOn(DateTime dt, DateTime? birthday)
    {
        if (!birthday.HasValue) return 0;
        int age = dt.Year - birthday.Value.Year;
        if (dt.Month < birthday.Value.Month || (dt.Month == birthday.Value.Month && dt.Day < birthday.Value.Day))
            --age;     
        return age;
    }

    /// <summary>
    /// Same rule as the nullable overload, read from birthday.Date, so the time held in the DTime
    /// has no effect.
    /// </summary>
    public static int AgeOn(DateTime dt, DTime birthday)
    {
        if (birthday == null) return 0;

        int age = dt.Year - birthday.Date.Year;
        if (dt.Month < birthday.Date.Month || (dt.Month == birthday.Date.Month && dt.Day < birthday.Date.Day))
            --age;     
        return age;
    }

    /// <summary>
    /// Months returns this same array instance, so a caller that changes an element changes it for
    /// every later caller.
    /// </summary>
    private static string[] months_ = { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };
    public static string[] Months 
    {
        get { return months_; }
    }

    /// <summary>
    /// Works on the Hours component only, so whole days are dropped: 1.02:30 gives 3:00. A span
    /// with only milliseconds past the hour is not rounded up, and 23:30 gives 24:00, which is one
    /// day.
    /// </summary>
    public static TimeSpan TimeRoundHourUp(TimeSpan ts)
    {
        if (ts.Minutes > 0 || ts.Seconds > 0)
        {
            ts = new TimeSpan(ts.Hours + 1, 0, 0);
        }
        else
        {
            ts = new TimeSpan(ts.Hours, 0, 0);
        }
        return ts;
    }

    /// <summary>
    /// When minutes or seconds are present, it keeps only the Hours component, so 1.02:30 gives
    /// 2:00. Otherwise the span is returned unchanged, days and milliseconds included.
    /// </summary>
    public static TimeSpan TimeRoundHourDown(TimeSpan ts)
    {
        if (ts.Minutes > 0 || ts.Seconds > 0)
        {
            ts = new TimeSpan(ts.Hours, 0, 0);
        }
        return ts;
    }


    /// <summary>
    /// Ordered Sunday first, matching the numeric values of DayOfWeek.
    /// </summary>
    public static string[] WeekDayNames3 = { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" };

    /// <summary>
    /// A null end formats as "", so the Trim removes the dangling separator: only d1 set gives
    /// "03/05/2024" instead of "03/05/2024 - ", and both null give "". Dates formatted with "/"
    /// never begin or end with a space or dash, so the Trim never cuts into them.
    /// </summary>
    public static string IntervalText(DTime d1, DTime d2)
    {
        return (ToMMddyyyy(d1, "/") + " - " + ToMMddyyyy(d2, "/")).Trim(' ', '-');
    }

    public static string IntervalText(DateTime d1, DateTime d2)
    {
        return (ToMMddyyyy(d1, "/") + " - " + ToMMddyyyy(d2, "/")).Trim(' ', '-');
    }

    /// <summary>
    /// Shows a single date when both values fall on the same calendar day, even if their times
    /// differ.
    /// </summary>
    public static string IntervalTextEx(DateTime d1, DateTime d2)
    {
        string s = ToMMddyyyy(d1, "/");
        if (d1.Date != d2.Date)
            s += " - " + ToMMddyyyy(d2, "/");        
        return s;
    }


    /// <summary>
    /// Date only, as MM/dd/yyyy; the time of day is not shown.
    /// </summary>
    public override string ToString()
    {
        return ToMMddyyyy(this, "/");
    }


    /// <summary>
    /// Parses "h:mm AM" or "h:mm PM". The hour is the text before the first colon, and the minutes
    /// are the text between the colon and the marker. The marker match ignores case. For example,
    /// "7:30 PM" gives 19:30, "12:15 PM" stays 12:15 and "12:15 AM" gives 0:15. Text without a
    /// colon or marker gives TimeSpan.Zero. Non-numeric parts throw.
    /// </summary>
    public static TimeSpan PM_AMTimeFrom(string s)
    {
        int pos = s.IndexOf(":");
        if (pos >= 0)
        {
            int hr = Convert.ToInt32(s.Substring(0, pos));
            string result = string.Empty;
            // The search starts at the colon and keeps the earliest of the two markers, ignoring
            // case.
            int pos2 = Str.IndexOfAny(s, new string[] { "PM", "AM" }, pos, ref result);            
            if (pos2 > pos)
            {
                if (hr != 12 && result == "PM") hr += 12;
                if (hr == 12 && result == "AM") hr = 0;
                // Keeps the hour below 24 for out-of-range input: "13:00 PM" gives 13+12=25, then
                // 1.
                hr %= 24;
                // The minutes are the text from just after the colon up to the marker, with the
                // space before the marker trimmed.
                int min = Convert.ToInt32(s.Substring(pos + 1, pos2 - pos - 1).Trim());
                return new TimeSpan(hr, min, 0);
            }
        }
        return TimeSpan.Zero;
    }
    
    /// <summary>
    /// Determines whether dt is between dt1 and dt2 (including ends)
    /// </summary>
    public static bool IsBetween(DateTime dt, DateTime dt1, DateTime dt2)
    {
        return dt1 <= dt && dt2 >= dt;
    }

    /// <summary>
    /// Determines whether dt is between dt1 and dt2 (including ends). NULL argument considered lower or uppper infinity, ie always true
    /// </summary>
    public static bool IsBetween(DateTime dt, DTime dt1, DTime dt2)
    {
        // The bounds are compared by their Date, which is midnight, while dt keeps its time. For
        // example, dt 2024-03-05 15:00 with upper bound 2024-03-05 is after that midnight and
        // gives false.
        return ((dt1 == null && dt2 == null) || (dt1 == null && dt <= dt2.Date) || (dt2 == null && dt >= dt1.Date) || (dt1 != null && dt2 != null && dt <= dt2.Date && dt >= dt1.Date));
    }
    
    /// <summary>
    /// Determines whether dt is between dt1 and dt2 (including ends). TimeSpan.Zero argument considered lower or uppper infinity, ie always true
    /// </summary>
    public static bool IsBetween(TimeSpan dt, TimeSpan dt1, TimeSpan dt2)
    {
        // A real bound of exactly 0:00 can't be expressed, because it is read as open.
        return ((dt1 == TimeSpan.Zero && dt2 == TimeSpan.Zero) 
            || (dt1 == TimeSpan.Zero && dt <= dt2)
            || (dt2 == TimeSpan.Zero && dt >= dt1)
            || (dt1 != TimeSpan.Zero && dt2 != TimeSpan.Zero && dt <= dt2 && dt >= dt1)
            );
    }

    /// <summary>
    /// TimeSpan.Zero marks an open end. Two closed ranges overlap when any endpoint of one lies
    /// inside the other, and touching counts: 9:00-10:00 and 10:00-11:00 give true because 10:00 is
    /// in both.
    /// </summary>
    public static bool HasIntersection(TimeSpan from1, TimeSpan to1, TimeSpan from2, TimeSpan to2)
    {
        // True at once when either range is open on both sides, or both share an open lower end or
        // an open upper end. The remaining branches handle a single open end, or opposite open
        // ends, by comparing the one pair of bounds that can still fail.
        if ((from1 == TimeSpan.Zero && to1 == TimeSpan.Zero) 
            || (from1 == TimeSpan.Zero && from2 == TimeSpan.Zero) 
            || (to1 == TimeSpan.Zero && to2 == TimeSpan.Zero) 
            || (from2 == TimeSpan.Zero && to2 == TimeSpan.Zero)
            )
            return true;
        else if (from1 == TimeSpan.Zero && to2 == TimeSpan.Zero) //[xxxxxxfrom2.....to1]
            return to1 >= from2; 
        else if (from2 == TimeSpan.Zero && to1 == TimeSpan.Zero) //[from1....to2xxxxxx]
            return to2 >= from1; 
        else if (from1 == TimeSpan.Zero)
            return to1 >= from2;
        else if (from2 == TimeSpan.Zero)
            return to2 >= from1;
        else if (to1 == TimeSpan.Zero)
            return from1 <= to2;
        else if (to2 == TimeSpan.Zero) //to2==0
            return from2 <= to1;
        else
            return IsBetween(from1, from2, to2) || IsBetween(to1, from2, to2) || IsBetween(from2, from1, to1) || IsBetween(to2, from1, to1);
    }
     
    /// <summary>
    /// Wrapped DateTime ends are never null, so only from2 and to2 can be open. All ends are
    /// compared by Date, so times of day are ignored.
    /// </summary>
    public static bool HasIntersection(DateTime from1, DateTime to1, DTime from2, DTime to2)
    {
        return HasIntersection(new DTime(from1), new DTime(to1), from2, to2);
    }

    public static bool HasIntersection(DateTime from1, DateTime to1, DateTime from2, DateTime to2)
    {
        return HasIntersection(new DTime(from1), new DTime(to1), new DTime(from2), new DTime(to2));
    }

    /// <summary>
    /// Null marks an open end, using the same case order as the TimeSpan overload. Only the Date of
    /// each end is compared, so two ranges on the same day always overlap, whatever their hours.
    /// </summary>
    public static bool HasIntersection(DTime from1, DTime to1, DTime from2, DTime to2)
    {

        if ((from1 == null && to1 == null) 
            || (from1 == null && from2 == null) 
            || (to1 == null && to2 == null) 
            || (from2 == null && to2 == null)
            )
            return true;
        else if (from1 == null && to2 == null) //[xxxxxxfrom2.....to1]
            return to1.Date >= from2.Date;
        else if (from2 == null && to1 == null) //[from1....to2xxxxxx]
            return to2.Date >= from1.Date;
        else if (from1 == null)
            return to1.Date >= from2.Date;
        else if (from2 == null)
            return to2.Date >= from1.Date;
        else if (to1 == null)
            return from1.Date <= to2.Date;
        else if (to2 == null) //to2==0
            return from2.Date <= to1.Date;
        else
            return IsBetween(from1.Date, from2.Date, to2.Date) || IsBetween(to1.Date, from2.Date, to2.Date) || IsBetween(from2.Date, from1.Date, to1.Date) || IsBetween(to2.Date, from1.Date, to1.Date);
    }



    /// <summary>
    /// The wrapped moment; the constructor always sets it. Value returns it with its time, and Date
    /// without.
    /// </summary>
    private DateTime value_ = DateTime.Now;
    public DateTime Value { get {return value_; } }

    /// <summary>
    /// The setter stores midnight of the given date, so later reads of Value and the time formats
    /// see 00:00:00.
    /// </summary>
    public DateTime Date
    {
        get { return value_.Date; }
        set { value_ = value.Date; }
    }

    /// <summary>
    /// Keeps dt exactly as given, time of day included.
    /// </summary>
    public DTime(DateTime dt)
    {
        value_ = dt;
    }

    public string DateText
    {
        get
        {
            return ToMMddyyyy(value_, "/");
        }
    }

    /// <summary>
    /// Splits on the delimiter, space and colon, and reads only the first three parts. For example,
    /// "03/05/2024 14:30:00" with "/" gives midnight of 2024-03-05. Null or empty gives null. Fewer
    /// than three parts, non-numeric parts or an impossible date throw.
    /// </summary>
    public static DTime fromMMddyyyy(string s, string delimeter)
    {
        if (s == null || s.Length == 0) return null;

        string[] ss = s.Split(new string[] { delimeter, " ", ":" }, StringSplitOptions.None);
        int m = Convert.ToInt32(ss[0]);
        int d = Convert.ToInt32(ss[1]);
        int y = Convert.ToInt32(ss[2]);
        return new DTime(new DateTime(y, m, d, 0,0,0));
    }
    

    /// <summary>
    /// A null value gives "".
    /// </summary>
    public static string ToMMddyyyy(DateTime? dt, string delimeter = "/")
    {
        return ToMMddyyyy(dt == null ? null : new DTime(dt.Value), delimeter);
    }

    /// <summary>
    /// Pads month and day to two digits by hand; the year is appended without padding. For example,
    /// 2024-03-05 with "/" gives "03/05/2024".
    /// </summary>
    public static string ToMMddyyyy(DTime dt, string delimeter = "/")
    {
        if (dt == null) return "";

        string result = "";
        if (dt.Date.Month < 10)
            result += "0";
        result += dt.Date.Month;
        result += delimeter;
        if (dt.Date.Day < 10)
            result += "0";
        result += dt.Date.Day;
        result += delimeter;
        result += dt.Date.Year;

        return result;
    }
    /// <summary>
    /// For example, 2024-03-05 with "-" gives "2024-03-05". For four-digit years, text order
    /// matches date order.
    /// </summary>
    public static string ToyyyyMMdd(DTime dt, string delimeter)
    {
        if (dt == null) return "";

        string result = "";
        result += dt.Date.Year;
        result += delimeter;
        if (dt.Date.Month < 10)
            result += "0";
        result += dt.Date.Month;
        result += delimeter;
        if (dt.Date.Day < 10)
            result += "0";
        result += dt.Date.Day;
        return result;
    }

    public static string ToMMddyy(DTime dt, string delimeter)
    {
        if (dt == null) return "";

        string result = "";
        if (dt.Date.Month < 10)
            result += "0";
        result += dt.Date.Month;
        result += delimeter;
        if (dt.Date.Day < 10)
            result += "0";
        result += dt.Date.Day;
        result += delimeter;
        // Keeps the year text from its third character on, so 2024 gives "24".
        result += dt.Date.Year.ToString().Substring(2);

        return result;
    }

    public static string ToMMddyyyyHHmmSS(DateTime dt, string delimeter)
    {
        return ToMMddyyyyHHmmSS(new DTime(dt), delimeter);
    }

    /// <summary>
    /// Reads the 14-digit MMddyyyyHHmmss form that ToTimeUID writes. Any other length or null gives
    /// null. Non-digits or impossible values throw.
    /// </summary>
    public static DTime FromTimeUID(string s)
    {
        if (s == null || s.Length != 14) return null;
      
        int month = Convert.ToInt32(s.Substring(0, 2));
        int day = Convert.ToInt32(s.Substring(2, 2));
        int year = Convert.ToInt32(s.Substring(4, 4));
        int hr = Convert.ToInt32(s.Substring(8, 2));
        int min = Convert.ToInt32(s.Substring(10, 2));
        int sec = Convert.ToInt32(s.Substring(12, 2));
        return new DTime(new DateTime(year, month, day, hr, min, sec));
    }


    /// <summary>
    /// For example, 2024-03-05 14:07:09 gives "03052024140709". The year is not padded, so only
    /// four-digit years give the 14 characters that FromTimeUID accepts.
    /// </summary>
    public static string ToTimeUID(DTime dt)
    {
        if (dt == null) return "";

        string result = "";
        if (dt.Date.Month < 10)
            result += "0";
        result += dt.Date.Month;
        if (dt.Date.Day < 10)
            result += "0";
        result += dt.Date.Day;
        result += dt.Date.Year;

        if (dt.Value.Hour < 10)
            result += "0";
        result += dt.Value.Hour;
        if (dt.Value.Minute < 10)
            result += "0";
        result += dt.Value.Minute;        
        if (dt.Value.Second < 10)
            result += "0";
        result += dt.Value.Second;
        

        return result;
    }


    /// <summary>
    /// Reads yyyyMMddHHmmss as ToSortUID writes it. Any other length gives null, and any parse or
    /// range failure is caught and also gives null.
    /// </summary>
    public static DTime FromSortUID(string s)
    {
        if (s.Length != 14) return null;
        try
        {
            DateTime dt = new DateTime(Convert.ToInt32(s.Substring(0, 4)), Convert.ToInt32(s.Substring(4, 2)), Convert.ToInt32(s.Substring(6, 2)),
                Convert.ToInt32(s.Substring(8, 2)), Convert.ToInt32(s.Substring(10, 2)), Convert.ToInt32(s.Substring(12, 2)));
            return new DTime(dt);
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// For example, 2024-03-05 14:07:09 gives "20240305140709". For four-digit years, plain string
    /// order matches time order.
    /// </summary>
    public static string ToSortUID(DTime dt)
    {
        if (dt == null) return "";

        string result = "";
        result += dt.Date.Year;
        if (dt.Date.Month < 10)
            result += "0";
        result += dt.Date.Month;
        if (dt.Date.Day < 10)
            result += "0";
        result += dt.Date.Day;

        if (dt.Value.Hour < 10)
            result += "0";
        result += dt.Value.Hour;
        if (dt.Value.Minute < 10)
            result += "0";
        result += dt.Value.Minute;
        if (dt.Value.Second < 10)
            result += "0";
        result += dt.Value.Second;


        return result;
    }
    
    public static DTime Parse(string s)
    {
        DateTime dt;
        // Parses with the current culture's rules; text that fails gives null instead of throwing.
        if (DateTime.TryParse(s, out dt))
        {
            return new DTime(dt);
        }
        else return null;        
    }

    /// <summary>
    /// 24-hour clock. For example, 2024-03-05 14:07:09 with "/" gives "03/05/2024 14:07:09".
    /// </summary>
    public static string ToMMddyyyyHHmmSS(DTime dt, string delimeter)
    {
        if (dt == null) return "";

        string result = "";
        if (dt.Date.Month < 10)
            result += "0";
        result += dt.Date.Month;
        result += delimeter;
        if (dt.Date.Day < 10)
            result += "0";
        result += dt.Date.Day;
        result += delimeter;
        result += dt.Date.Year;
        result += " ";
        if (dt.Value.Hour < 10)
            result += "0";
        result += dt.Value.Hour;
        result += ":";
        if (dt.Value.Minute < 10)
            result += "0";
        result += dt.Value.Minute;
        result += ":";
        if (dt.Value.Second < 10)
            result += "0";
        result += dt.Value.Second;

        return result;
    }

    /// <summary>
    /// 12-hour text with a two-digit hour. 14:05 gives "02:05 PM", 12:15 gives "12:15 PM" and 0:30
    /// gives "00:30 AM". PM_AMTimeFrom reads each of these back to the same hour and minute;
    /// seconds are dropped.
    /// </summary>
    public static string ToPM_AM_Time(DateTime dt)
    {
        string result = "";
        int hr = dt.Hour > 12 ? dt.Hour - 12 : dt.Hour;
        if (hr < 10) result += "0";
        result += hr;
        result += ":";
        if (dt.Minute < 10)
            result += "0";
        result += dt.Minute;
        result += " ";
        if (dt.Hour >= 12)
        {
            result += "PM";
        }
        else
        {
            result += "AM";
        }
        return result;
    }

    /// <summary>
    /// Same rules as the DateTime overload, read from the Hours and Minutes components, so days and
    /// seconds are dropped.
    /// </summary>
    public static string ToPM_AM_Time(TimeSpan dt)
    {
        string result = "";
        int hr = dt.Hours > 12 ? dt.Hours - 12 : dt.Hours;
        if (hr < 10) result += "0";

        result += hr;
        result += ":";
        if (dt.Minutes < 10)
            result += "0";
        result += dt.Minutes;
        result += " ";
        if (dt.Hours >= 12)
        {
            result += "PM";
        }
        else
        {
            result += "AM";
        }
        return result;
    }
    
    /// <summary>
    /// For example, 2024-03-05 14:07:09 with "-" gives "2024-03-05 14:07:09".
    /// </summary>
    public static string Toyyyy_MM_ddHHmmSS(DTime dt, string delimeter)
    {
        if (dt == null) return "";

        string result = "";
        result += dt.Date.Year;
        result += delimeter;
        if (dt.Date.Month < 10)
            result += "0";
        result += dt.Date.Month;
        result += delimeter;
        if (dt.Date.Day < 10)
            result += "0";
        result += dt.Date.Day;
        result += " ";
        if (dt.Value.Hour < 10)
            result += "0";
        result += dt.Value.Hour;
        result += ":";
        if (dt.Value.Minute < 10)
            result += "0";
        result += dt.Value.Minute;
        result += ":";
        if (dt.Value.Second < 10)
            result += "0";
        result += dt.Value.Second;
        
        return result;
    }


    public static string ToMMddyyyy(DateTime dt, string delimeter = "/")
    {
        return ToMMddyyyy(new DTime(dt), delimeter);
    }

    public static string ToMMddyy(DateTime dt, string delimeter = "/")
    {
        return ToMMddyy(new DTime(dt), delimeter);
    }
    #region Time
    /// <summary>
    /// Hours come from TotalHours truncated toward zero, so days are included: 1.02:05 gives
    /// "26:05". Hours and minutes are padded to two digits. A negative span gets a leading "-":
    /// -1:30 gives "-01:30", and -0:30 also gives "-00:30" because the sign checks minutes too. The
    /// placeholder space for a positive sign is trimmed away.
    /// </summary>
    public static string ToTime(TimeSpan ts)
    {
        int mins = ts.Minutes;
        int hrs = (int)ts.TotalHours;
        int sign = (mins >= 0 && hrs >= 0) ? 1 : -1;
        string result = Math.Abs(hrs) + ":";
        if (Math.Abs(mins) < 10) result += "0";
        if (Math.Abs(hrs) < 10) result = "0" + result;
        result += Math.Abs(mins);
        result = (sign < 0 ? "-" : " ") + result;
        return result.Trim();
    }

    /// <summary>
    /// Spaces become '0', then the text is left-padded with '0' to six characters. The sign is the
    /// first character, hours are characters 1-2 and minutes 4-5. For example, "01:30" becomes
    /// "001:30", giving 1:30, and "-01:30" gives -1:-30. At most two hour digits are read, so
    /// "100:00" gives 0:00.
    /// </summary>
    public static TimeSpan FromTime(string s)
    {
        string s1 = s.Replace(" ", "0");
        if (s1.Length < 6) s1 = new string('0', 6 - s1.Length) + s1;

        int sign = s1[0] == '-' ? -1 : 1;
        int hrs = Convert.ToInt32(s1.Substring(1, 2));
        int mins = Convert.ToInt32(s1.Substring(4, 2));
        return new TimeSpan(sign * hrs, sign * mins, 0);
    }
    #endregion
}
