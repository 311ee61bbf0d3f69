using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace telnevel
{
    /// <summary>
    /// Listens on all interfaces and serves each accepted connection with an HttpProcessor on a
    /// thread of its own, until close.
    /// </summary>
    public abstract class HttpServer
    {
        private TcpListener listener;
        private volatile bool is_active = true;

        /// <summary>
        /// Opens the port at once, so a port that cannot be had throws to the caller.
        /// </summary>
        public HttpServer(int port)
        {
            listener = new TcpListener(IPAddress.Any, port);
            listener.Start();
        }

        public void listen()
        {
            while (is_active)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    break;
                }
                catch (System.ObjectDisposedException)
                {
                    break;
                }
                HttpProcessor processor = new HttpProcessor(client, this);
                Thread thread = new Thread(new ThreadStart(processor.process));
                thread.IsBackground = true;
                thread.Start();
            }
        }

        public void close()
        {
            is_active = false;
            listener.Stop();
        }

        public abstract void handleGETRequest(HttpProcessor p);

        public abstract void handlePOSTRequest(HttpProcessor p, StreamReader inputData);
    }
}
