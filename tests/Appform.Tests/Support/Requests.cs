/*
 * Builds in-process ASP.NET requests: Upload assembles a multipart/form-data body, and Worker is
 * the SimpleWorkerRequest that feeds a path, a query and that body to the runtime and captures the
 * reply. Worker reports the full path as both file path and URI path with empty path info. It
 * becomes a POST only when an upload is given, and then supplies the content type and length.
 * Output and Headers are static and reset by every constructor, so they hold only the latest
 * request's reply, and requests must not run at the same time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web.Hosting;

namespace Appform.Tests
{
    /// <summary>
    /// A form posted with fields and files (multipart/form-data).
    /// </summary>
    public class Upload
    {
        /// <summary>
        /// The boundary is fixed and nothing escapes it, so it must not occur inside field values
        /// or file data.
        /// </summary>
        public readonly string Boundary = "----appformtests";
        public readonly MemoryStream Body = new MemoryStream();

        public Upload Field(string name, string value)
        {
            // Each part opens with the boundary line and its headers, and a blank line separates
            // the headers from the value.
            Write("--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + name + "\"\r\n\r\n" + value + "\r\n");
            return this;
        }

        public Upload File(string name, string fileName, byte[] data)
        {
            Write("--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + name + "\"; filename=\"" + fileName
                + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
            Body.Write(data, 0, data.Length);
            Write("\r\n");
            return this;
        }

        public byte[] Bytes()
        {
            // Every call appends the closing delimiter, so it must come once, after all parts;
            // Worker's constructor makes that call.
            Write("--" + Boundary + "--\r\n");
            return Body.ToArray();
        }

        private void Write(string s)
        {
            byte[] b = Encoding.UTF8.GetBytes(s);
            Body.Write(b, 0, b.Length);
        }
    }

    /// <summary>
    /// The request for the page's path (Mono's SimpleWorkerRequest would take all after the first folder as path info),
    /// a POST when an upload is given; what the page sends back is kept in Output and Headers.
    /// </summary>
    public class Worker : SimpleWorkerRequest
    {
        private readonly string path;
        private readonly byte[] body;
        private readonly string contentType;
        public static MemoryStream Output;
        public static List<string> Headers;

        /// <summary>
        /// The base class gets the path without its leading slash while this.path keeps one, for
        /// example Appform/Default.aspx and /Appform/Default.aspx. The base writer is never read,
        /// because the overrides below capture the output.
        /// </summary>
        public Worker(string path, string query, Upload upload) : base(path.TrimStart('/'), query, new StringWriter())
        {
            this.path = "/" + path.TrimStart('/');
            if (upload != null)
            {
                body = upload.Bytes();
                contentType = "multipart/form-data; boundary=" + upload.Boundary;
            }
            Output = new MemoryStream();
            Headers = new List<string>();
        }

        public override string GetFilePath() { return path; }
        public override string GetUriPath() { return path; }
        public override string GetPathInfo() { return ""; }
        public override string GetHttpVerbName() { return body == null ? "GET" : "POST"; }
        public override byte[] GetPreloadedEntityBody() { return body; }
        public override int GetPreloadedEntityBodyLength() { return body == null ? 0 : body.Length; }
        /// <summary>
        /// The whole body is handed over at once through GetPreloadedEntityBody, so the runtime has
        /// nothing further to read.
        /// </summary>
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }

        public override string GetKnownRequestHeader(int index)
        {
            // Content-Type carries the boundary that the parser uses to split the parts; both
            // headers are supplied only for a POST, and every other header comes from the base
            // class.
            if (body != null && index == HeaderContentType)
            {
                return contentType;
            }
            if (body != null && index == HeaderContentLength)
            {
                return body.Length.ToString();
            }
            return base.GetKnownRequestHeader(index);
        }

        public override void SendResponseFromMemory(byte[] data, int length)
        {
            Output.Write(data, 0, length);
        }

        public override void SendResponseFromMemory(IntPtr data, int length)
        {
            // Bytes at a native pointer are copied into a managed array before being appended to
            // Output.
            byte[] b = new byte[length];
            System.Runtime.InteropServices.Marshal.Copy(data, b, 0, length);
            Output.Write(b, 0, length);
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            // Headers are stored as "Name: value" lines in the order the runtime sends them.
            Headers.Add(GetKnownResponseHeaderName(index) + ": " + value);
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            Headers.Add(name + ": " + value);
        }
    }
}
