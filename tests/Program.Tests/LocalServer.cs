using System.Diagnostics;
using System.Net.Sockets;

namespace LODR.Tests
{
    /// <summary>
    /// Starts a stand-in server the tests need on a loopback port and waits until it listens.
    /// </summary>
    public static class LocalServer
    {
        public static Process Start(string fileName, string arguments, int port)
        {
            Process server = Process.Start(new ProcessStartInfo(fileName, arguments) { RedirectStandardOutput = true });
            for (int i = 0; i < 100 && !Listening(port); i++)
            {
                Thread.Sleep(100);
            }
            return server;
        }

        public static bool Listening(int port)
        {
            try
            {
                using (new TcpClient("127.0.0.1", port))
                {
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }
}
