/*
 * Pins down the Utils helpers that need no dialog: string searches, DTime conversions, KeyItem
 * lists, Record accessors, Pack serialisation and ciphers, text formatting and Logger. Each
 * expected value is a worked example of a helper's rule, including its handling of null, empty,
 * open or out-of-range input. Most tests are pure functions of their arguments. LoggerTests alone
 * changes static state and writes files, and its Dispose puts them back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Utils;
using Xunit;
using Record = Utils.Record;

public class StrTests
{
    [Fact]
    public void FindsTextBetweenMarkers()
    {
        int pos = 0;
        // The markers match ignoring case, the result keeps both markers, and pos gets the start
        // index, 1.
        Assert.Equal("<B>c</b>", Str.getSubstring("a<B>c</b>d", "<b>", "</b>", 0, ref pos));
        Assert.Equal(1, pos);
        // getInnerString returns only the text between the markers.
        Assert.Equal("c", Str.getInnerString("a<b>c</b>", "<b>", "</b>", 0));
        // getOuterString returns the marker pair around "x", the second cell rather than the
        // first.
        Assert.Equal("<td>x</td>", Str.getOuterString("<td>a</td><td>x</td>", "<td>", "</td>", "x", 0));
        Assert.Equal("1,2,3", Str.Join(new List<int> { 1, 2, 3 }));
    }

    [Fact]
    public void MissingOrEmptyMarkersGiveNothing()
    {
        int pos = 0;
        // With no closing marker, the result is empty and pos becomes -1.
        Assert.Equal("", Str.getSubstring("a<b>c", "<b>", "</b>", 0, ref pos));
        Assert.Equal(-1, pos);
        Assert.Equal("", Str.getInnerString("a<b></b>", "<b>", "</b>", 0));
        // With no opening marker before "x", nothing is returned.
        Assert.Equal("", Str.getOuterString("x</td>", "<td>", "</td>", "x", 0));
    }

    [Fact]
    public void IndexOfAnyTakesTheEarliestAndLastIndexOfAnyTheLatest()
    {
        string found = "none";
        // "WORLD" matches at 6 ignoring case, but "lo" at 3 is earlier, so 3 is returned and "lo"
        // reported.
        Assert.Equal(3, Str.IndexOfAny("hello world", new[] { "WORLD", "lo" }, 0, ref found));
        Assert.Equal("lo", found);
        // On no match, the result is -1 and found keeps its old value.
        Assert.Equal(-1, Str.IndexOfAny("hello", new[] { "z" }, 0, ref found));
        Assert.Equal("lo", found);
        // Searching back from 5 in "abcabc", "B" matches the b at 4, later than the a at 3.
        Assert.Equal(4, Str.LastIndexOfAny("abcabc", new[] { "a", "B" }, 5));
    }
}

public class DTimeTests
{
    /// <summary>
    /// 7 March 2024, 09:05:03.
    /// </summary>
    static readonly DTime When = new DTime(new DateTime(2024, 3, 7, 9, 5, 3));

    static DTime Day(int day) { return new DTime(new DateTime(2024, 1, day)); }

    [Fact]
    public void TextFormatsReadBackWhatTheyWrite()
    {
        // Month and day are zero-padded.
        Assert.Equal("03/07/2024", DTime.ToMMddyyyy(When));
        // Unpadded parts are read and the time after the date is ignored.
        Assert.Equal(new DateTime(2024, 3, 7), DTime.fromMMddyyyy("3/7/2024 10:30", "/").Value);
        // TimeUID is MMddyyyyHHmmss, and SortUID below is yyyyMMddHHmmss, so it sorts as text.
        Assert.Equal("03072024090503", DTime.ToTimeUID(When));
        Assert.Equal(When.Value, DTime.FromTimeUID(DTime.ToTimeUID(When)).Value);
        Assert.Equal("20240307090503", DTime.ToSortUID(When));
        Assert.Equal(When.Value, DTime.FromSortUID("20240307090503").Value);
        Assert.Equal("01:05 PM", DTime.ToPM_AM_Time(new TimeSpan(13, 5, 0)));
        // Lowercase "pm" is accepted; 12 PM stays 12:15 and 12 AM becomes 00:15.
        Assert.Equal(new TimeSpan(19, 30, 0), DTime.PM_AMTimeFrom("7:30 pm"));
        Assert.Equal(new TimeSpan(12, 15, 0), DTime.PM_AMTimeFrom("12:15 PM"));
        Assert.Equal(new TimeSpan(0, 15, 0), DTime.PM_AMTimeFrom("12:15 AM"));
        Assert.Equal("03/07/2024 - 03/08/2024", DTime.IntervalText(When, new DTime(new DateTime(2024, 3, 8))));
        // A range within one day prints just that date.
        Assert.Equal("03/07/2024", DTime.IntervalTextEx(new DateTime(2024, 3, 7, 9, 0, 0), new DateTime(2024, 3, 7, 17, 0, 0)));
    }

    [Fact]
    public void ReadersRejectBadText()
    {
        Assert.Null(DTime.FromTimeUID("0307"));
        // Month 13 makes the text invalid, so null is returned.
        Assert.Null(DTime.FromSortUID("20241307000000"));
        Assert.Null(DTime.fromMMddyyyy("", "/"));
        // Text that does not parse gives TimeSpan.Zero.
        Assert.Equal(TimeSpan.Zero, DTime.PM_AMTimeFrom("noon"));
        // With no end, only the start date is printed.
        Assert.Equal("03/07/2024", DTime.IntervalText(When, null));
    }

    [Fact]
    public void TimesCountTotalHoursAndSign()
    {
        // Hours are counted in total, 26 rather than one day and 2 hours, and a negative span
        // keeps its minus sign.
        Assert.Equal("26:05", DTime.ToTime(new TimeSpan(26, 5, 0)));
        Assert.Equal("-01:30", DTime.ToTime(new TimeSpan(-1, -30, 0)));
        Assert.Equal(new TimeSpan(1, 30, 0), DTime.FromTime("01:30"));
        Assert.Equal(new TimeSpan(-1, -30, 0), DTime.FromTime("-01:30"));
    }

    [Fact]
    public void AgesCountOnlyPassedBirthdays()
    {
        var birthday = new DTime(new DateTime(2014, 5, 20));
        // The 2024 birthday on 20 May has not come by 10 March, so the age is 9; AgeMonths adds 9
        // months counted from 20 May to 20 February.
        Assert.Equal(9, DTime.AgeOn(new DateTime(2024, 3, 10), birthday));
        Assert.Equal(new[] { 9, 9 }, DTime.AgeMonths(new DateTime(2024, 3, 10), birthday));
        Assert.Equal(10, DTime.AgeOn(new DateTime(2024, 5, 20), (DateTime?)birthday.Value));
        // A 29 February birthday counts as passed on 1 March of a non-leap year.
        Assert.Equal(0, DTime.AgeOn(new DateTime(2001, 2, 28), new DateTime(2000, 2, 29)));
        Assert.Equal(1, DTime.AgeOn(new DateTime(2001, 3, 1), new DateTime(2000, 2, 29)));
        // A null birthday gives 0.
        Assert.Equal(0, DTime.AgeOn(DateTime.Now, (DTime)null));
    }

    [Fact]
    public void BetweenAndIntersectionTreatNullAsOpen()
    {
        // A null start is open, and the end day itself is included.
        Assert.True(DTime.IsBetween(new DateTime(2024, 1, 5), null, Day(5)));
        // Day(5) is midnight, so 10:00 on 5 January falls after it.
        Assert.False(DTime.IsBetween(new DateTime(2024, 1, 5, 10, 0, 0), Day(1), Day(5)));
        Assert.False(DTime.IsBetween(new DateTime(2024, 1, 1), Day(2), null));
        // Ranges that only touch at Day(5) count as intersecting.
        Assert.True(DTime.HasIntersection(Day(1), Day(5), Day(5), Day(9)));
        Assert.False(DTime.HasIntersection(Day(1), Day(4), Day(5), Day(9)));
        // An open start ending on 4 January and an open end from 5 January do not meet.
        Assert.False(DTime.HasIntersection(null, Day(4), Day(5), null));
        // Open ends are unbounded, so both ranges reach 6 January.
        Assert.True(DTime.HasIntersection(Day(6), null, null, Day(6)));
        Assert.True(DTime.HasIntersection(null, Day(1), null, Day(9)));
        // The DateTime overload: the second range ends on 31 December, before the first one
        // starts.
        Assert.False(DTime.HasIntersection(new DateTime(2024, 1, 1), new DateTime(2024, 1, 4), null, new DTime(new DateTime(2023, 12, 31))));
    }

    [Fact]
    public void TimeSpansUseZeroAsOpen()
    {
        TimeSpan h(int hours) { return new TimeSpan(hours, 0, 0); }
        // For TimeSpans, ranges touching at 10:00 intersect.
        Assert.True(DTime.HasIntersection(h(9), h(10), h(10), h(11)));
        Assert.False(DTime.HasIntersection(h(9), h(10), h(11), h(12)));
        // Zero stands for an open start or end, and 10:00 still falls before 11:00.
        Assert.False(DTime.HasIntersection(TimeSpan.Zero, h(10), h(11), TimeSpan.Zero));
        // An open end takes 23:00 as being after 22:00.
        Assert.True(DTime.IsBetween(h(23), h(22), TimeSpan.Zero));
        // 9:01 rounds up to 10:00, while a whole hour stays as it is.
        Assert.Equal(h(10), DTime.TimeRoundHourUp(new TimeSpan(9, 1, 0)));
        Assert.Equal(h(9), DTime.TimeRoundHourUp(h(9)));
        Assert.Equal(h(9), DTime.TimeRoundHourDown(new TimeSpan(9, 59, 0)));
    }
}

public class KeyItemTests
{
    enum Colour { Red = 1, Green = 2, Blue = 3 }

    [Fact]
    public void BuildsListsAndFindsById()
    {
        // The trailing 3 has no name, so only two items are made.
        var items = KeyItem.FromArray(1, "A", 2, "B", 3);
        Assert.Equal(new[] { "A", "B" }, items.Select(x => x.Name));
        var list = items.ToList();
        // The uint overload returns the position, or -1 when the id is missing.
        Assert.Equal(1, KeyItem.IndexOf(2u, list));
        Assert.Equal(-1, KeyItem.IndexOf(9u, list));
        // The same instance is returned, not a copy.
        Assert.Same(items[1], KeyItem.FindById(2, list));
        Assert.Null(KeyItem.FindById(9, items.Cast<object>().ToList()));
        var combo = new ComboBox();
        combo.Items.AddRange(items);
        // The ComboBox overload searches the combo's items.
        Assert.Equal(1, KeyItem.IndexOf(2, combo));
    }

    [Fact]
    public void FromEnumRenamesAndLimitsToTheValues()
    {
        // With a null limit every enum value is kept; the later rename for Green wins.
        var all = KeyItem.FromEnum(typeof(Colour), null, Colour.Green, "Verde", Colour.Green, "Grün");
        Assert.Equal(new[] { "Red", "Grün", "Blue" }, all.Select(x => x.Name));
        var some = KeyItem.FromEnum(typeof(Colour), new[] { Colour.Blue, Colour.Red });
        // With a limit, the items follow the limit array's order, Blue then Red.
        Assert.Equal(new[] { 3, 1 }, some.Select(x => x.Id));
    }
}

public class RecordTests
{
    class Person : Record
    {
        public Record Address = new Record("city", "Oslo");
        /// <summary>
        /// Resolves the first part of a dotted member name to a nested record.
        /// </summary>
        public override IRecord getIRecord(string member) { return member == "address" ? Address : null; }
    }

    [Fact]
    public void TypedGettersConvertOrFallBack()
    {
        var r = new Record("n", "7", "f", 2.5, "b", 1, "d", new DTime(new DateTime(2024, 1, 2)));
        // The string "7" is converted to a number.
        Assert.Equal(7, r.getInt("n"));
        Assert.Equal(5, r.getInt("missing", 5));
        Assert.Equal(7u, r.getUInt("n"));
        Assert.Equal(2.5f, r.getFloat("f"));
        Assert.Equal(1.5, r.getDouble("missing", 1.5));
        // 1 reads as true; a missing key reads as false, and as "" for strings.
        Assert.True(r.getBool("b"));
        Assert.False(r.getBool("missing"));
        Assert.Equal("", r.getString("missing"));
        Assert.Equal(new DateTime(2024, 1, 2), r.getDate("d").Value);
        // A missing key counts as equal to null.
        Assert.True(r.equals("missing", null));
    }

    [Fact]
    public void DottedMembersReachNestedRecords()
    {
        var p = new Person();
        Assert.Equal("Oslo", p.get("address.city"));
        // An unknown first part gives null rather than an error.
        Assert.Null(p.get("other.city"));
    }

    [Fact]
    public void CheckListStringsGrowAndRead()
    {
        var r = new Record("c", "10");
        // Setting position 4 pads "10" with zeros to "10001".
        r.setCheckListValue("c", 4, true);
        Assert.Equal("10001", r.getString("c"));
        Assert.True(r.getCheckListValue("c", 4));
        // A position past the end reads as false.
        Assert.False(r.getCheckListValue("c", 9));
        // A negative position gives null.
        Assert.Null(Record.addCheckListValue("1", -1, true));
    }

    [Fact]
    public void CopyKeepsOnlyTheChosenKeys()
    {
        var from = new Record("a", 1, "b", 2, "c", 3);
        var to = new Record("z", 0);
        // forSkip copies every key but b, and z disappears from the target.
        Record.copy(from, to, forSkip: new[] { "b" });
        Assert.Equal(new[] { "a", "c" }, to.keys().OrderBy(k => k));
        // forCopy copies only b, and a and c are gone, so the target is reset on each copy.
        Record.copy(from, to, forCopy: new[] { "b" });
        Assert.Equal(new[] { "b" }, to.keys());
    }

    [Fact]
    public void FieldsEqualComparesTheNamedFields()
    {
        var equal = new FieldsEqual<Record>("a", "b");
        // Only a and b are compared, so the differing c is ignored.
        Assert.True(equal.IsEqual(new Record("a", 1, "b", "x", "c", 1), new Record("a", 1, "b", "x", "c", 2)));
        Assert.False(equal.IsEqual(new Record("a", 1, "b", "x"), new Record("a", 1, "b", "y")));
        // Two nulls are equal; a record and null are not.
        Assert.True(equal.IsEqual(null, null));
        Assert.False(equal.IsEqual(new Record("a", 1, "b", "x"), null));
        // Null fields equal null fields, but not a value.
        Assert.True(equal.IsEqual(new Record("a", null, "b", "x"), new Record("a", null, "b", "x")));
        Assert.False(equal.IsEqual(new Record("a", null, "b", "x"), new Record("a", 1, "b", "x")));
    }
}

public class PackTests
{
    [Fact]
    public void BytesSurviveGZipAndEncryption()
    {
        // A thousand repeated characters shrink well under gzip.
        var data = Encoding.UTF8.GetBytes(new string('x', 1000) + "end");
        var packed = Pack.GZipCompress(data);
        Assert.True(packed.Length < data.Length);
        Assert.Equal(data, Pack.GZipDecompress(packed));
        // The same pair of key strings must be given to Decrypt.
        var secret = Pack.Encrypt(data, "0123456789abcdef", "0123456789abcdef0123456789abcdef");
        // Only the first data.Length bytes are compared, as the cipher text may be longer.
        Assert.NotEqual(data, secret.Take(data.Length));
        Assert.Equal(data, Pack.Decrypt(secret, "0123456789abcdef", "0123456789abcdef0123456789abcdef"));
        // Null input gives null.
        Assert.Null(Pack.GZipCompress(null));
    }

    [Fact]
    public void TextEncodings()
    {
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Pack.MD5("abc"));
        // The round trip goes through the text's bytes; null decodes to an empty string.
        Assert.Equal("w6Zi", Pack.ToBase64("æb"));
        Assert.Equal("æb", Pack.FromBase64("w6Zi"));
        Assert.Equal("", Pack.FromBase64(null));
    }

    [Fact]
    public void TypedObjectsComeBackWithTheirTypes()
    {
        var values = new object[] { 5, 6u, 7L, 8ul, "text", 1.5f, 2.5, true, new byte[] { 1, 2 }, null, new DateTime(2024, 3, 7) };
        var back = Pack.UnpackTypeObjectList(Pack.PackTypeObjectList(values));
        // The first ten values, null included, come back equal and with their types; a DateTime
        // comes back as a DTime.
        Assert.Equal(values.Take(10), back.Take(10));
        Assert.Equal(new DateTime(2024, 3, 7), ((DTime)back[10]).Value);
        // decimal has no packed form and throws a plain Exception.
        Assert.Throws<Exception>(() => Pack.PackTypedObject(1.5m));
    }

    [Fact]
    public void RecordsAndRecordListsRoundTrip()
    {
        var rec = new Record("name", "Ann", "age", 30);
        var back = new Record();
        // Only the listed key, "name", is packed.
        Assert.True(Pack.UnpackRecord(back, Pack.PackRecord(rec, "name")));
        Assert.Equal(new[] { "name" }, back.keys());
        // A malformed byte array makes UnpackRecord return false.
        Assert.False(Pack.UnpackRecord(back, new byte[] { (byte)System.Data.DbType.Int32, 8, 1 }));

        var list = Pack.UnpackRecordList<Record>(Pack.PackRecordList(new[] { rec, new Record("name", "Zoë", "age", 40) }));
        Assert.Equal(new[] { "Ann", "Zoë" }, list.Select(r => r.getString("name")));
        Assert.Equal(40, list[1].getInt("age"));
        // Bob lacks "age", and records with different keys cannot share a packed list.
        Assert.Throws<Exception>(() => Pack.PackRecordList(new[] { rec, new Record("name", "Bob") }));
    }

    [Fact]
    public void Crypto3DESRoundTripsTexts()
    {
        var des = new Crypto3DES("8bytekey");
        var secret = des.Encrypt3DES("sixteen chars ok");
        Assert.NotEqual("sixteen chars ok", secret);
        Assert.Equal("sixteen chars ok", des.Decrypt3DES(secret));
        // Text shorter than one cipher block still round-trips.
        Assert.Equal("short", des.Decrypt3DES(des.Encrypt3DES("short")));
        // Under ISO-8859-1, "Schlüss1" is 8 bytes, one per character.
        var latin = new Crypto3DES("Schlüss1") { Encoding = Encoding.GetEncoding("ISO-8859-1") };
        Assert.Equal("sixteen chars ok", latin.Decrypt3DES(latin.Encrypt3DES("sixteen chars ok")));
    }
}

public class TextTests
{
    [Fact]
    public void PadsAndSpellsNumbers()
    {
        Assert.Equal("007", text.NumberZeroLeft(7, 3));
        Assert.Equal("ab..", text.CharSpaceRight("ab", 4, '.'));
        // Text longer than the width is left unchanged.
        Assert.Equal("abc", text.CharSpaceLeft("abc", 2, '.'));
        Assert.Equal("One Thousand Two Hundred Thirty Four", text.NumberToText(1234));
        Assert.Equal("Fifteen", text.NumberToText(15));
        Assert.Equal("Twenty One Dollars Five cents", text.MoneyToText(21.05f));
        // The singular "Dollar" is used, and zero cents are left out.
        Assert.Equal("One Dollar", text.MoneyToText(1f));
    }

    [Fact]
    public void ChecksNumbersAndSSNs()
    {
        // A comma is read as the decimal separator.
        Assert.Equal(1.5f, text.ToSingle("1,5"));
        Assert.True(text.IsNumeric("0123"));
        Assert.False(text.IsNumeric("12a"));
        // Empty text is not numeric.
        Assert.False(text.IsNumeric(""));
        Assert.True(text.IsSSNFormat("123-45-6789"));
        // The dashes are required, and only digits may sit between them.
        Assert.False(text.IsSSNFormat("123456789"));
        Assert.False(text.IsSSNFormat("12a-45-6789"));
    }

    [Fact]
    public void PasswordEncodersHashTheText()
    {
        // A fixed expected digest, so any change to the hashing or encoding shows.
        Assert.Equal("unqTe93Cu+fGVDVoSs8bG4UBXgOMY4mlpDW/QfQCFu6=", text.EncodeUserPasswordBase64("abc"));
        Assert.Equal(16, text.EncodeUserPasswordUnicode("abc").Length);
        Assert.NotEqual(text.EncodeUserPasswordUnicode("abc"), text.EncodeUserPasswordUnicode("abd"));
    }

    [Fact]
    public void BoolArraysAreBinaryDigits()
    {
        Assert.Equal(new[] { true, false, true }, Bool.IntToBoolArray(5));
        // The first element is the highest bit: true, true, false is binary 110, which is 6.
        Assert.Equal(6, Bool.BoolArrayToInt(new[] { true, true, false }));
    }

    [Fact]
    public void XmlNodeReaderTakesAttributesAndBody()
    {
        var node = new XMLNodeReader();
        var reader = new XmlTextReader(new StringReader("<user id=\"7\" name=\"Ann\">hello</user>"));
        // The reader must be on the element before Parse.
        reader.MoveToContent();
        Assert.True(node.Parse(reader, "user"));
        Assert.Equal("7", node["id"]);
        Assert.Equal("hello", node.Body);

        var broken = new XmlTextReader(new StringReader("<user>hello</usr>"));
        broken.MoveToContent();
        // A mismatched end tag makes Parse return false.
        Assert.False(new XMLNodeReader().Parse(broken, "user"));
    }
}

public class LoggerTests : IDisposable
{
    readonly List<string> lines = new List<string>();
    /// <summary>
    /// A unique folder per test, deleted in Dispose.
    /// </summary>
    readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "log.txt");

    /// <summary>
    /// Every line Logger writes is also handed to this list.
    /// </summary>
    public LoggerTests() { Logger.func = lines.Add; }

    public void Dispose()
    {
        Logger.func = null;
        // Path takes no null; the test's file log is switched off behind it.
        typeof(Logger).GetField("path_", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        // Level, flags and MultiThread are static, so they are put back for later tests.
        Logger.Level = 0;
        Logger.Flags.Clear();
        Logger.MultiThread = false;
        Directory.Delete(Path.GetDirectoryName(path), true);
    }

    [Fact]
    public void LevelsAndFlagsChooseWhatIsWritten()
    {
        Logger.Path = path;
        // Log is always written; Trace is dropped at level 0.
        Logger.Log("plain");
        Logger.Trace("dropped");
        Logger.Level = 100;
        Logger.Trace("traced");
        Logger.Trace("off", 3);
        Logger.Flags[3] = true;
        // A flagged trace is written only once level and flag both allow it.
        Logger.Trace("on", 3);
        Assert.Equal(new[] { "plain", "traced", "on" }, lines);
        var file = File.ReadAllLines(path);
        Assert.Equal(3, file.Length);
        // Each file line carries a prefix ending in a tab before the message.
        Assert.EndsWith("\tplain", file[0]);

        var trace = new StringWriter();
        var listener = new System.Diagnostics.TextWriterTraceListener(trace);
        System.Diagnostics.Trace.Listeners.Add(listener);
        LoadOrders();
        System.Diagnostics.Trace.Listeners.Remove(listener);
        // FuncStart names the calling test method, and FuncEnd marks the end, both through
        // Diagnostics.Trace.
        Assert.Equal(new[] { "LoadOrders called by LevelsAndFlagsChooseWhatIsWritten", "End of LoadOrders" }, trace.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));

        // A write that fails leaves the other threads free to log.
        Logger.MultiThread = true;
        Logger.Path = Path.GetDirectoryName(path);
        // A folder cannot be opened as a log file, so the write throws.
        Assert.ThrowsAny<Exception>(() => Logger.Log("to a folder"));
        Logger.Path = path;
        // The other thread's log must finish within 5 seconds, showing the failed write left no
        // lock held.
        Assert.True(System.Threading.Tasks.Task.Run(() => Logger.Log("other thread")).Wait(5000));
        Assert.EndsWith("\tother thread", File.ReadAllLines(path).Last());
    }

    static void LoadOrders()
    {
        Logger.FuncStart();
        Logger.FuncEnd();
    }
}
