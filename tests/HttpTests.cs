/*
 * Tests the Http helper against a local HttpListener that echoes each request's method, content
 * type and body and appends "ø", so each reply checks both the headers sent and the UTF-8
 * decoding. The constructor picks a free loopback port, starts the listener and runs Serve on a
 * background task. Dispose closes the listener, which makes the blocked GetContext throw and ends
 * the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Utils;
using Xunit;

public class HttpTests : IDisposable
{
    readonly HttpListener server = new HttpListener();
    readonly string url;

    public HttpTests()
    {
        url = "http://127.0.0.1:" + FreePort() + "/";
        server.Prefixes.Add(url);
        server.Start();
        Task.Run(() => Serve());
    }

    /// <summary>
    /// Binding to port 0 lets the system choose an unused loopback port. Stopping the probe
    /// releases that port for the listener or a test to use.
    /// </summary>
    static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    // Answers every request with its method, content type and body, in UTF-8, keeping the
    // connection open as a server that sends the length does.
    void Serve()
    {
        while (server.IsListening)
        {
            HttpListenerContext context;
            // These are the exceptions GetContext throws once Dispose has closed the listener, so
            // the loop returns quietly.
            try { context = server.GetContext(); } catch (HttpListenerException) { return; } catch (ObjectDisposedException) { return; }
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            var reply = Encoding.UTF8.GetBytes(context.Request.HttpMethod + " " + context.Request.ContentType + " " + body + " ø");
            // A path ending in "bad" gets an unknown charset, which gives the test a reply its
            // caller can't decode.
            context.Response.ContentType = "text/plain; charset=" + (context.Request.RawUrl.EndsWith("bad") ? "bad" : "utf-8");
            context.Response.ContentLength64 = reply.Length;
            context.Response.OutputStream.Write(reply, 0, reply.Length);
            context.Response.Close();
        }
    }

    public void Dispose() { server.Close(); }

    [Fact]
    public void PostsAndGetsText()
    {
        string resp = null;
        // The expected body shows that '+', '&', '=' and '%' in values are percent-encoded; for
        // example, "1+1" arrives as "1%2B1".
        Assert.True(Http.postForm(url, ref resp, new Dictionary<string, string> { { "a", "1+1" }, { "b", "x&y=1%" } }));
        Assert.Equal("POST application/x-www-form-urlencoded a=1%2B1&b=x%26y%3D1%25 ø", resp);
        // The assertion expects an empty body when the name and value arguments come in an odd
        // count.
        Assert.True(Http.postForm(url, ref resp, "k", "v", "odd"));
        Assert.Equal("POST application/x-www-form-urlencoded  ø", resp);
        Assert.True(Http.postJSon(url, ref resp, "{\"n\":1}", 3));
        Assert.Equal("POST application/json {\"n\":1} ø", resp);
        Assert.True(Http.postXML(url, "<a/>", ref resp));
        Assert.Equal("POST text/xml; charset=utf-8 <a/> ø", resp);
        // A reply that can't be read still frees its connection for the next request.
        for (int i = 0; i < 3; i++) Assert.False(Http.postXML(url + "bad", "<a/>", ref resp));
        Assert.True(Http.getRequest(url + "x", ref resp));
        // A GET has no content type and no body, so the three parts joined by spaces give "GET",
        // two empty strings and then "ø".
        Assert.Equal("GET   ø", resp);
    }

    [Fact]
    public void PostWithNothingListeningGivesFalseAndTheMessage()
    {
        string resp = null;
        // Nobody listens on a fresh free port. postForm reports false and leaves the error text in
        // resp, while getRequest lets the WebException escape.
        Assert.False(Http.postForm("http://127.0.0.1:" + FreePort() + "/", ref resp, "k", "v"));
        Assert.False(string.IsNullOrEmpty(resp));
        Assert.Throws<WebException>(() => Http.getRequest("http://127.0.0.1:" + FreePort() + "/", ref resp));
    }
}
