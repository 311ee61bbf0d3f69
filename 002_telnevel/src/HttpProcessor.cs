/*
 * Serves one HTTP connection: process parses the request line and headers, then hands GET or POST
 * to the owning HttpServer. Handlers reply by filling outputHeaders, calling WriteHeaders and
 * writing the body to outputStream. Any exception is only logged to the console; the output is
 * then flushed and the socket closed, so one processor handles a single request.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using System.Text;
using System.IO;
using System.Threading;

namespace telnevel
{
    public class HttpProcessor
    {
        public TcpClient socket;
        public HttpServer srv;

        private Stream inputStream;

        public BufferedStream outputStream;

        public String http_method;
        public String http_url;
        public String http_protocol_versionstring;
        /// <summary>
        /// Request header names are looked up without regard to case, so Content-Length and
        /// content-length find the same entry; a repeated header keeps its last value.
        /// </summary>
        public Hashtable httpHeaders = new Hashtable(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Headers for the reply, written in Hashtable order by WriteHeaders, which also sets
        /// Connection to close.
        /// </summary>
        public Hashtable outputHeaders = new Hashtable();

        private const int BUF_SIZE = 4096;
        static int MAX_POST_SIZE = 10 * 1024 * 1024; // 10MB

        /// <summary>
        /// Initialize an HTTPProcessor
        /// </summary>
        /// <param name="s"> The TCP stream </param>
        /// <param name="srv"> The HttpServer </param>
        public HttpProcessor(TcpClient s, HttpServer srv)
        {
            this.socket = s;
            this.srv = srv;
        }

        /// <summary>
        /// Read a line using the stream
        /// </summary>
        /// <param name="inputStream"> The InputStream </param>
        private string streamReadLine(Stream inputStream)
        {
            // Reads one byte at a time until LF and drops every CR, so both CRLF and bare LF end a
            // line; each byte becomes one char, so multi-byte UTF-8 is not decoded. After 4096
            // characters, the next non-newline byte throws.
            int next_char;
            string data = "";
            while (true)
            {
                next_char = inputStream.ReadByte();
                if (next_char == 10) { break; }
                if (next_char == 13) { continue; }
                // End of stream before a newline means the client closed; the exception ends
                // process without a reply.
                if (next_char == -1) { throw new Exception("client disconnected during request"); }
                if (data.Length >= BUF_SIZE)
                {
                    throw new Exception("http request line too long");
                }
                data += Convert.ToChar(next_char);
            }
            return data;
        }

        /// <summary>
        /// Process a message received
        /// </summary>
        public void process()
        {
            // Both wrappers sit on the same network stream; because the output is buffered,
            // nothing reaches the client until the Flush in process.
            inputStream = new BufferedStream(socket.GetStream());
            outputStream = new BufferedStream(socket.GetStream());

            try
            {
                parseRequest();
                readHeaders();
                // Only GET and POST are dispatched; any other method gets no reply before the
                // socket is closed.
                if (http_method.Equals("GET"))
                {
                    handleGETRequest();
                }
                else if (http_method.Equals("POST"))
                {
                    handlePOSTRequest();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception: " + e.ToString());
            }

            // Flush errors, such as a client that already closed, are swallowed so the socket is
            // still closed.
            try
            {
                outputStream.Flush();
            }
            catch { }
            inputStream = null; outputStream = null;
            socket.Close();
        }

        /// <summary>
        /// Parse the request
        /// </summary>
        public void parseRequest()
        {
            String request = streamReadLine(inputStream);
            // A valid request line has exactly three space-separated parts, e.g. "GET /a HTTP/1.1"
            // gives method GET, url /a and version HTTP/1.1; a URL containing a raw space fails
            // this check.
            string[] tokens = request.Split(' ');
            if (tokens.Length != 3)
            {
                throw new Exception("invalid http request line");
            }
            http_method = tokens[0].ToUpper();
            http_url = tokens[1];
            http_protocol_versionstring = tokens[2];

            Console.WriteLine("starting: " + request);
        }

        /// <summary>
        /// Read the Headers
        /// </summary>
        public void readHeaders()
        {
            Console.WriteLine("readHeaders()");
            String line;
            while ((line = streamReadLine(inputStream)) != null)
            {
                // An empty line ends the header block; the body, if any, follows on the same
                // stream.
                if (line.Equals(""))
                {
                    Console.WriteLine("got headers");
                    return;
                }

                int separator = line.IndexOf(':');
                if (separator == -1)
                {
                    throw new Exception("invalid http header line: " + line);
                }
                String name = line.Substring(0, separator);
                int pos = separator + 1;
                // Only spaces right after the colon are skipped, e.g. "Host:   x" gives name Host
                // and value x; spaces before the colon and trailing spaces are kept.
                while ((pos < line.Length) && (line[pos] == ' '))
                {
                    pos++; // strip any spaces
                }

                String value = line.Substring(pos, line.Length - pos);
                Console.WriteLine("header: {0}:{1}", name, value);
                httpHeaders[name] = value;
            }
        }

        public void handleGETRequest()
        {
            srv.handleGETRequest(this);
        }

        /// <summary>
        /// Handle the Post request
        /// </summary>
        public void handlePOSTRequest()
        {
            Console.WriteLine("get post data start");
            int content_len = 0;
            MemoryStream ms = new MemoryStream();
            // Header names compare ignoring case, so any spelling of Content-Length is found.
            if (httpHeaders.ContainsKey("Content-Length"))
            {
                // A non-numeric value makes Convert.ToInt32 throw, ending the request without a
                // reply; a negative length skips the read loop and yields an empty body.
                content_len = Convert.ToInt32(httpHeaders["Content-Length"]);
                if (content_len > MAX_POST_SIZE)
                {
                    throw new Exception(
                        String.Format("POST Content-Length({0}) too big for this simple server",
                          content_len));
                }
                byte[] buf = new byte[BUF_SIZE];
                int to_read = content_len;
                // Reads at most 4096 bytes per call until the declared length is in memory; e.g.
                // 10000 bytes take reads of 4096, 4096 and 1808 when each read fills its request.
                while (to_read > 0)
                {
                    Console.WriteLine("starting Read, to_read={0}", to_read);

                    int numread = this.inputStream.Read(buf, 0, Math.Min(BUF_SIZE, to_read));
                    Console.WriteLine("read finished, numread={0}", numread);
                    if (numread == 0)
                    {
                        if (to_read == 0)
                        {
                            break;
                        }
                        else
                        {
                            throw new Exception("client disconnected during post");
                        }
                    }
                    to_read -= numread;
                    ms.Write(buf, 0, numread);
                }
                // Rewinds so the StreamReader passed on starts at the first body byte; without
                // Content-Length the body is an empty stream.
                ms.Seek(0, SeekOrigin.Begin);
            }
            Console.WriteLine("get post data end");
            srv.handlePOSTRequest(this, new StreamReader(ms));

        }

        /// <summary>
        /// Write the Headers
        /// </summary>
        public void WriteHeaders(int StatusCode)
        {
            // Codes other than 200 and 404 are sent with the description OK.
            String StatusDesc = "OK";
            switch (StatusCode)
            {
                case 200:
                    StatusDesc = "OK"; break;
                case 404:
                    StatusDesc = " File not found"; break;
            }
            WriteString(outputStream, "HTTP/1.0 " + StatusCode.ToString() + " " + StatusDesc + "\r\n");

            outputHeaders["Connection"] = "close";

            foreach (DictionaryEntry de in outputHeaders)
            {
                WriteString(outputStream, de.Key.ToString() + ": " + de.Value + "\r\n");
            }

            WriteString(outputStream, "\r\n");
        }

        /// <summary>
        /// Write out string
        /// </summary>
        private BufferedStream WriteString(BufferedStream s, String str)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(str);
            s.Write(bytes, 0, bytes.Length);
            return s;
        }
    }
}
