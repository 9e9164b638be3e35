/*
 * Parses a multipart/form-data body held entirely in memory and returns only its first part as a
 * file name, a content type and raw bytes. ExtractBoundary pulls the boundary token out of a
 * Content-Type header value. ParseFirstFile then finds the first and second boundary delimiters
 * with a byte-level search, decodes the header block between them as UTF-8, and copies the payload
 * bytes. A body that doesn't match the expected layout gives null instead of an exception.
 */
using System;

namespace Ixdelia.BendMaster.Module.Production.Components
{
    /// <summary>
    /// 纯托管 multipart/form-data 单文件解析。
    /// </summary>
    public static class MultipartFormDataParser
    {
        /// <summary>
        /// contentType must not be null, because Split is called on it directly. Returns null when
        /// there is no boundary parameter. Example: multipart/form-data; boundary="ab" yields ab
        /// with the quotes stripped.
        /// </summary>
        public static string ExtractBoundary(string contentType)
        {
            var parts = contentType.Split(';');
            foreach (var p in parts)
            {
                string t = p.Trim();
                if (t.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase))
                {
                    string b = t.Substring("boundary=".Length).Trim();
                    if (b.StartsWith("\"") && b.EndsWith("\""))
                        b = b.Substring(1, b.Length - 2);
                    return b;
                }
            }
            return null;
        }

        public static FilePart ParseFirstFile(byte[] body, string boundary)
        {
            byte[] boundaryBytes = System.Text.Encoding.ASCII.GetBytes("--" + boundary);
            int pos = IndexOf(body, boundaryBytes, 0);
            if (pos < 0) return null;
            // The two bytes after the delimiter are assumed to be CRLF and are not checked. For
            // boundary abc the delimiter --abc is 5 bytes long, so a body that starts with it
            // leaves pos at 7.
            pos += boundaryBytes.Length + 2; // after boundary + CRLF

            // The header block ends at the first blank line (CRLF CRLF), and the payload starts 4
            // bytes later.
            int headerEnd = IndexOf(body, new byte[] { 13, 10, 13, 10 }, pos);
            if (headerEnd < 0) return null;
            string headers = System.Text.Encoding.UTF8.GetString(body, pos, headerEnd - pos);
            pos = headerEnd + 4;

            int next = IndexOf(body, boundaryBytes, pos);
            if (next < 0) return null;
            // The payload stops two bytes before the next delimiter, which drops the CRLF in front
            // of it. Example: headers followed by CRLF CRLF, then HI CRLF --abc, give a length of
            // 2, so Data is HI. A negative length is rejected just below.
            int dataEnd = next - 2; // strip \r\n before boundary
            if (dataEnd < pos) return null;
            byte[] fileData = new byte[dataEnd - pos];
            System.Buffer.BlockCopy(body, pos, fileData, 0, fileData.Length);

            string fileName = null;
            string contentType = null;
            // Only the first part is read, whether or not it carries a filename. FileName stays
            // null when none is found.
            foreach (string line in headers.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                string L = line.Trim();
                if (L.StartsWith("Content-Disposition", StringComparison.OrdinalIgnoreCase))
                {
                    int fn = L.IndexOf("filename=", StringComparison.OrdinalIgnoreCase);
                    if (fn >= 0)
                    {
                        string name = L.Substring(fn + "filename=".Length).Trim();
                        // A quoted name runs up to the next quote, and empty quotes (endq == 1)
                        // leave FileName null. An unquoted name runs up to the first semicolon or
                        // to the end of the line.
                        if (name.StartsWith("\"") && name.Length > 1)
                        {
                            int endq = name.IndexOf('"', 1);
                            if (endq > 1) fileName = name.Substring(1, endq - 1);
                        }
                        else
                        {
                            int semi = name.IndexOf(';');
                            fileName = semi > 0 ? name.Substring(0, semi) : name;
                        }
                    }
                }
                else if (L.StartsWith("Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    int c = L.IndexOf(':');
                    // The value is everything after the first colon, trimmed.
                    if (c >= 0) contentType = L.Substring(c + 1).Trim();
                }
            }

            return new FilePart
            {
                FileName = fileName,
                ContentType = contentType,
                Data = fileData
            };
        }

        /// <summary>
        /// A naive forward scan costing source length times pattern length. It returns -1 for a
        /// null or empty pattern, or when start leaves too little room for a match.
        /// </summary>
        private static int IndexOf(byte[] src, byte[] pattern, int start)
        {
            if (pattern == null || pattern.Length == 0) return -1;
            for (int i = start; i <= src.Length - pattern.Length; i++)
            {
                bool ok = true;
                for (int j = 0; j < pattern.Length; j++)
                {
                    if (src[i + j] != pattern[j]) { ok = false; break; }
                }
                if (ok) return i;
            }
            return -1;
        }

        /// <summary>
        /// Plain field holder. Data is a fresh copy, not a view into the request body.
        /// </summary>
        public class FilePart
        {
            public string FileName;
            public string ContentType;
            public byte[] Data;
        }
    }
}
