// Stand-in services' reader of multipart/form-data bodies: the form fields and the one file part.
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Services
{
    public class MultipartForm
    {
        public Dictionary<string, string> Fields { get; } = new Dictionary<string, string>();

        /// <summary>
        /// The content of the part that has a filename (Facebook's has no name).
        /// </summary>
        public byte[] File { get; private set; }

        public string FileType { get; private set; }

        public string Field(string name)
        {
            return Fields.GetValueOrDefault(name, string.Empty);
        }

        public static MultipartForm Read(HttpListenerRequest request)
        {
            var form = new MultipartForm();
            var boundary = Regex.Match(request.ContentType ?? string.Empty, "boundary=\"?([^\";]+)").Groups[1].Value;
            var body = new MemoryStream();
            body.Write(Encoding.ASCII.GetBytes("\r\n"));
            request.InputStream.CopyTo(body);
            var bytes = body.ToArray();

            // Each part follows CRLF--boundary CRLF and runs to the next CRLF--boundary; the
            // last boundary ends with "--".
            var marker = Encoding.ASCII.GetBytes("\r\n--" + boundary);
            int at = bytes.AsSpan().IndexOf(marker);
            while (at >= 0)
            {
                int start = at + marker.Length;
                int next = bytes.AsSpan(start).IndexOf(marker);
                if (next < 0 || bytes.AsSpan(start).StartsWith("--"u8))
                {
                    break;
                }
                next += start;
                var part = bytes.AsSpan(start + 2, next - start - 2);
                int headersEnd = part.IndexOf("\r\n\r\n"u8);
                var headers = Encoding.UTF8.GetString(part.Slice(0, headersEnd));
                var content = part.Slice(headersEnd + 4);
                var name = Regex.Match(headers, "[; ]name=\"?([^\";\r\n]*)").Groups[1].Value;
                if (headers.Contains("filename="))
                {
                    form.File = content.ToArray();
                    form.FileType = Regex.Match(headers, "Content-Type: *([^\r\n]*)", RegexOptions.IgnoreCase).Groups[1].Value.Trim();
                }
                else
                {
                    form.Fields[name] = Encoding.UTF8.GetString(content);
                }
                at = next;
            }
            return form;
        }
    }
}
