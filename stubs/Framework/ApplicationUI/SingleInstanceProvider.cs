// Replacement for the launcher framework's single instance handling. Mono has no cross-process
// named mutex, so the instance is reserved by binding a loopback TCP port derived from the key;
// a refused start sends its arguments there.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Nokia.CareSuite.ApplicationUI
{
    /// <summary>
    /// Keeps one running instance of the application and passes the arguments of later starts to it.
    /// </summary>
    public static class SingleInstanceProvider
    {
        private static TcpListener s_Listener;
        private static Mainframe s_Mainframe;

        /// <summary>
        /// Gets the loopback port that the key reserves.
        /// </summary>
        internal static int GetPort(string key)
        {
            uint hash = 2166136261;
            foreach (char c in key)
            {
                hash = (hash ^ c) * 16777619;
            }
            // Below 32768, where Linux hands out the local ports of outgoing connections.
            return 20000 + (int)(hash % 12000);
        }

        /// <summary>
        /// Reserves the instance for the key. When another process holds it, that process gets
        /// this process's arguments and false is returned.
        /// </summary>
        public static bool ReserveApplicationInstance(string key)
        {
            int port = GetPort(key);
            // A running instance answers on the port before this one tries to bind it.
            if (SendArguments(port))
            {
                return false;
            }
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.ExclusiveAddressUse = true;
            try
            {
                listener.Start();
            }
            catch (SocketException)
            {
                SendArguments(port);
                return false;
            }
            s_Listener = listener;
            new Thread(Listen) { IsBackground = true, Name = "SingleInstanceListener" }.Start(listener);
            return true;
        }

        /// <summary>
        /// Makes the mainframe receive the messages of later starts.
        /// </summary>
        public static void InitializeInstanceSwitching(Mainframe mainframe)
        {
            s_Mainframe = mainframe;
        }

        /// <summary>
        /// Frees the reservation.
        /// </summary>
        public static void ReleaseApplicationInstance()
        {
            TcpListener listener = s_Listener;
            s_Listener = null;
            s_Mainframe = null;
            if (listener != null)
            {
                listener.Stop();
            }
        }

        /// <summary>
        /// Sends this process's arguments to the instance on the port.
        /// </summary>
        /// <returns>Whether an instance took them.</returns>
        private static bool SendArguments(int port)
        {
            string[] args = Environment.GetCommandLineArgs();
            string message = string.Join(" ", args, 1, args.Length - 1);
            try
            {
                using (var client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, port);
                    using (var writer = new StreamWriter(client.GetStream(), Encoding.UTF8))
                    {
                        writer.Write(message);
                    }
                }
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        private static void Listen(object state)
        {
            var listener = (TcpListener)state;
            while (true)
            {
                string message;
                try
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    using (var reader = new StreamReader(client.GetStream(), Encoding.UTF8))
                    {
                        message = reader.ReadToEnd();
                    }
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (IOException)
                {
                    continue;
                }
                Mainframe mainframe = s_Mainframe;
                if (mainframe != null && mainframe.IsHandleCreated)
                {
                    mainframe.BeginInvoke((MethodInvoker)(() => mainframe.ReceiveInProcessMessage(message)));
                }
            }
        }
    }
}
