/*
 * Serves GET requests for an HttpServer: a URL containing App.IdCode goes to the HandleRequest
 * subscribers, and every other URL, or any URL when nobody has subscribed, gets a fixed HTML page.
 * POST bodies are read and discarded.
 */
using telnevel;
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace telnevel
{
    public class NoteHttpServer : HttpServer
    {
        public delegate void RequestHandler(NoteHttpServer server, HttpProcessor processor);

        private event RequestHandler m_handle_request;

        /// <summary>
        /// Wraps a private event so subscribers can be added and removed while only this class can
        /// raise it.
        /// </summary>
        public event RequestHandler HandleRequest
        {
            add
            {
                m_handle_request += value;
            }

            remove
            {
                m_handle_request -= value;
            }
        }

        public NoteHttpServer(int port) : base(port)
        {
        }

        public override void handleGETRequest(HttpProcessor p)
        {
            // A substring match, so the code may appear anywhere in the path or query.
            if (p.http_url.IndexOf(App.IdCode) >= 0 && m_handle_request != null)
            {
                m_handle_request(this, p);
            }
            else
            {
                string viewportMeta = "<meta name=\"viewport\" content=\"width=device-width"
                    + ",target-densitydpi=high-dpi,initial-scale=0.5, minimum-scale=0.5"
                    + ", maximum-scale=4.0, user-scalable=yes\"/>";

                Byte[] bContent = Encoding.UTF8.GetBytes("<html><head>"
                    + "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />"
                    + viewportMeta
                     + "<title>" + Lang.t("Kaka") + "</title></head><body "
                    + "style=\"margin:0 0 0 0; background-color:#222; text-align: center;\">"
                    + "<div id='top_div'></div>"
                    + "<span style=\"color: white;font-size: 48px;\">"
                    + Lang.t("ShareExpired") + "</span></body></html>");
                // Hashtable.Add throws if a header of the same name was already set on this
                // processor; Content-Length is the UTF-8 byte count, not the string length.
                p.outputHeaders.Add("Content-Type", "text/html");
                p.outputHeaders.Add("Content-Length", bContent.Length.ToString());
                p.WriteHeaders(200);
                p.outputStream.Write(bContent, 0, bContent.Length);
            }
        }

        public override void handlePOSTRequest(HttpProcessor p, StreamReader inputData)
        {
            Console.WriteLine("POST request: {0}", p.http_url);
            // Reads the body to its end without using it; no reply is written.
            inputData.ReadToEnd();
        }
    }
}
