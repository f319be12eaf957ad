/*
 * Holds two helpers. Http sends form, JSON, XML or GET requests through HttpWebRequest and returns
 * the body text with a success flag. Logger writes messages to a callback and an optional log
 * file, filtered by a level and by numbered flags. A failure while reading a response body in
 * blocks is logged through Logger.Log before it is rethrown. Logger's path, mutex, level, flags
 * and callback are static, so all callers in the process share them.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading;
using DBMapper;

namespace Utils
{
    public static class Http
    {

        private const string ctForm = @"application/x-www-form-urlencoded";

        private const string ctXML = @"text/xml; charset=utf-8";

        private const string ctJSon = @"application/json";

        //возвращает http-тело
        static string FormToString(Dictionary<string, string> form)
        {
            // A null form gives an empty body; e.g. {"a b": "1&2"} encodes to a+b=1%262.
            var list = new List<string>();

            if (form != null)
            {
                foreach (var key in form.Keys)
                {
                    // Keys and values are URL-encoded and joined as key=value pairs with '&'.
                    list.Add(System.Net.WebUtility.UrlEncode(key) + '=' + System.Net.WebUtility.UrlEncode(form[key]));
                }
            }

            return string.Join("&", list);
        }

        /// <summary>
        /// Sets response and returns true only for status 200; any other status that reaches here
        /// leaves response untouched and returns false, and statuses that GetResponse throws for
        /// propagate out. A chunk above zero reads the body in blocks of that many chars, while
        /// zero or less reads it in one call. The response is closed in every case.
        /// </summary>
        static bool response(System.Net.HttpWebRequest req, ref string response, int chunk = 0)
        {
            bool ok = false;

            //отправка запроса и получение ответа
            var resp = (System.Net.HttpWebResponse)req.GetResponse();

            try
            {
                string result = "";

                //чтение тела ответа
                var dataStream = resp.GetResponseStream();
                // Decodes the body with the charset named by the response.
                var responseReader = new System.IO.StreamReader(dataStream, Encoding.GetEncoding(resp.CharacterSet));
                if (chunk <= 0)
                {
                    result = responseReader.ReadToEnd();
                }
                else
                {
                    result = "";

                    char[] ret = new char[chunk];

                    var cnt = responseReader.ReadBlock(ret, 0, chunk);

                    // A failure mid-read is logged with the number of chars already read, then
                    // thrown on, so a partial body is never taken for the reply.
                    try
                    {
                        while (cnt > 0)
                        {
                            result += new string(ret, 0, cnt);
                            ret = new char[chunk];
                            cnt = responseReader.ReadBlock(ret, 0, chunk);
                        }
                    }
                    catch (Exception ex)
                    {
                        string s = result.Length.ToString() + "-";
                        s += String.Format("Exception: {0}", ex.Message);
                        Logger.Log(s);
                        throw;
                    }
                }
            

                if (resp.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    ok = true;

                    response = result;
                }
            }
            finally
            {
                resp.Close();
            }

            return ok;
        }

        /// <summary>
        /// Sends the body as UTF-8, with ContentLength set to its byte count. Any exception,
        /// including error statuses thrown by GetResponse, is caught and its message is put in resp
        /// with false returned, so only the return value tells an error text from a body.
        /// </summary>
        static bool post(string url, string contentType, string data, ref string resp, int chunk = 0)
        {
            bool ok = false;

            var req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);

            req.Method = "POST";

            req.ContentType = contentType;

            try
            {
                var sbytes = Encoding.UTF8.GetBytes(data);

                req.ContentLength = sbytes.Length;

                //запись тела запроса
                var dataStream = req.GetRequestStream();

                dataStream.Write(sbytes, 0, sbytes.Length);

                dataStream.Close();

                ok = response(req, ref resp, chunk);
            }
            catch (Exception ex)
            {
                resp = ex.Message;

                ok = false;
            }

            return ok;
        }
        
        static System.Net.CookieContainer  cookies = new System.Net.CookieContainer();

        public static bool postForm(string url, ref string resp, Dictionary<string, string> form, int chunk = 0)
        {
            return post(url, ctForm, FormToString(form), ref resp, chunk);
        }

        public static bool postJSon(string url, ref string resp, string json, int chunk = 0)
        {
            return post(url, ctJSon, json, ref resp, chunk);
        }

        /// <summary>
        /// Arguments are read as alternating name and value pairs, e.g. ("user", "x", "id", "7")
        /// gives user=x&amp;id=7; an odd count sends an empty form, and a repeated name keeps its
        /// last value. This overload reads the whole body in one call.
        /// </summary>
        public static bool postForm(string url, ref string resp, params string[] pp)
        {
            var form = new Dictionary<string, string>();

            if (pp.Length != 0 && pp.Length % 2 == 0)
            {
                for (int i = 0; i < pp.Length; i += 2)
                    form[pp[i]] = pp[i + 1];
            }

            return post(url, ctForm, FormToString(form), ref resp);
        }

        public static bool postXML(string url, string xml, ref string resp, int chunk = 0)
        {
            return post(url, ctXML, xml, ref resp, chunk);
        }

        /// <summary>
        /// Unlike post, exceptions are not caught here, so network and HTTP errors reach the
        /// caller.
        /// </summary>
        public static bool getRequest(string url, ref string resp, int chunk = 0)
        {
            var req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
            req.Method = "GET";
            return response(req, ref resp, chunk);
        }

    }

    public class Logger
    {
        /// <summary>
        /// A static counter changed through instance methods; it is separate from the Trace indent
        /// that FuncStart and FuncEnd use.
        /// </summary>
        static uint indent_ = 0;
        public void ClearIndent()
        {
            indent_ = 0;
        }
        public void Indent(int step = 1)
        {
            indent_ += (uint)step;
        }
        public void Unindent(int step = 1)
        {
            indent_ -= (uint)step;
        }

        // MethodName and CallerName are read from FuncStart and FuncEnd: they name the method that
        // called the one that reads them, and that method's caller.
        public static string MethodName
        {
            get
            {
                StackFrame stackFrame = new StackFrame(2);
                System.Reflection.MethodBase mb = stackFrame.GetMethod();
                return mb.Name;
            }
        }
        public static string CallerName
        {
            get
            {
                StackTrace stackTrace = new StackTrace();
                StackFrame stackFrame = stackTrace.GetFrame(3);
                System.Reflection.MethodBase mb = stackFrame.GetMethod();
                return mb.Name;
            }
        }
        /// <summary>
        /// Pairs with FuncEnd: Trace output between them is indented, so nested calls appear
        /// stepped, and each FuncStart needs a matching FuncEnd or later output stays indented.
        /// </summary>
        public static void FuncStart()
        {
            Output(MethodName + " called by " + CallerName);
            System.Diagnostics.Trace.Indent();
        }
        public static void FuncEnd()
        {
            System.Diagnostics.Trace.Unindent();
            Output("End of " + MethodName);
        }

        /// <summary>
        /// Goes only to System.Diagnostics.Trace listeners, not to the log file or the callback.
        /// </summary>
        public static void Output(string s, string category = null)
        {
            System.Diagnostics.Trace.WriteLine(s, category);
        }


        public bool TraceOn = false;

        /// <summary>
        /// Switches for Trace(s, filter): a non-negative filter logs only when its number is
        /// present here with true.
        /// </summary>
        public static Dictionary<int, bool> Flags = new Dictionary<int, bool>();

        public static Dictionary<int, bool> Filter = new Dictionary<int, bool>();

        //---------------------------------------------------

        private static string path_ = null;
        
        private static Mutex mut_ = null;


        //---------------------------------------------------

        public static string Path
        {
            // The file itself is not created here; File.AppendAllText creates it on the first
            // write.
            set
            {
                if (!File.Exists(value))
                { 
                    //если его нет, то нужно создать весь путь до него, иначе будет исключение (директория не найдена)
                    var fi = new FileInfo(value);
                    Directory.CreateDirectory(fi.DirectoryName);
                }

                path_ = value;
            }

            get
            {
                return path_;
            }
        }

        /// <summary>
        /// Setting true creates an unnamed Mutex that FileLog holds around each append, serialising
        /// writes from threads of this process; setting false drops it.
        /// </summary>
        public static bool MultiThread 
        { 
            get 
            { 
                return mut_ != null; 
            } 

            set 
            {
                if (value)
                { 
                    mut_ = new Mutex();
                }
                else
                {
                    mut_ = null;
                }
            } 
        }

        public delegate void LogFunc(string s);

        public static LogFunc func = null;
        
        /// <summary>
        /// Threshold for Log: a message is written only when its level is at most this value.
        /// Log(s) uses 0 and Trace uses 100, so traces appear only once Level is 100 or more.
        /// </summary>
        public static int Level = 0;

        /// <summary>
        /// Each line is date, time, a tab and the message, ended by CRLF, with the date and time
        /// text from DTime; the mutex is released in finally so a failed write does not block later
        /// callers.
        /// </summary>
        public static void FileLog(string s, string path)
        {
            if (mut_ != null) mut_.WaitOne();

            try
            {
                string ss = String.Format("{0} {1}\t{2}\r\n", DTime.ToMMddyyyy(DateTime.Now.Date, "/"), DTime.ToPM_AM_Time(DateTime.Now.TimeOfDay), s);

                File.AppendAllText(path, ss);
            }
            finally
            {
                if (mut_ != null) mut_.ReleaseMutex();
            }
        }

        public static void Trace(string s)
        {
            Trace(s, -1);
        }

        /// <summary>
        /// A negative filter logs unconditionally at level 100; otherwise the flag must exist and
        /// be true.
        /// </summary>
        public static void Trace(string s, int filter)
        {
            if (filter < 0) Log(s, 100);
            else
            {
                if (Flags.ContainsKey(filter) && Flags[filter]) Log(s, 100);
            }
        }

        public static void Log(string s)
        {
            Log(s, 0);
        }

        /// <summary>
        /// Sends to the callback first and then to the file; either can be absent.
        /// </summary>
        public static void Log(string s, int level)
        {
            if (level <= Logger.Level)
            {
                if (func != null) func(s);
                //лог в файл
                if (Path != null) FileLog(s, Path);
            }
        }
    }
}
