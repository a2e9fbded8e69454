/*
 * Test fixture that runs an FTP server and an SMTP server as python3 child processes on loopback
 * ports. Each is wrapped in timeout, so it ends after 300 seconds even if Dispose never runs. The
 * constructor creates a unique folder tree under /tmp and picks free ports. Then start launches
 * each server and polls its port until it accepts a TCP connection. Tests read the exposed ports
 * and folders, and ReceivedMails reads the files that the SMTP server writes to the Maildir new
 * folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Kipicam.Tests
{
    /// <summary>
    /// Real FTP (pyftpdlib) and SMTP (aiosmtpd, Maildir) servers on 127.0.0.1, on free ports, stopped at Dispose
    /// (and by themselves after five minutes), and a folder under /tmp standing for a LAN share (\\tmp\...).
    /// </summary>
    public sealed class TransfertServers : IDisposable
    {
        public const string FtpUsername = "kipicam";
        public const string FtpPassword = "secret";

        private readonly Process _ftpServer;
        private readonly Process _smtpServer;

        public TransfertServers()
        {
            // A GUID in N format (32 hex digits, no dashes) keeps each fixture's folder tree apart
            // from those of other runs.
            string root = Path.Combine("/tmp", "kipicam-" + Guid.NewGuid().ToString("N"));
            this.FtpFolder = Directory.CreateDirectory(Path.Combine(root, "ftp")).FullName;
            this.MailFolder = Path.Combine(root, "mail");
            // The share name is the root folder's own name, so \\tmp\<name>\lan maps onto
            // LanFolder.
            this.LanShareName = Path.GetFileName(root);
            this.LanFolder = Directory.CreateDirectory(Path.Combine(root, "lan")).FullName;
            this.FtpPort = GetFreePort();
            // GetFreePort releases each port as soon as it has read it, so a port is known to be
            // free only at the moment it is picked, not when the server later binds it.
            this.SmtpPort = GetFreePort();
            this._ftpServer = start(string.Format("-m pyftpdlib -i 127.0.0.1 -p {0} -w -d {1} -u {2} -P {3}", this.FtpPort, this.FtpFolder, FtpUsername, FtpPassword), this.FtpPort);
            this._smtpServer = start(string.Format("-m aiosmtpd -n -l 127.0.0.1:{0} -c aiosmtpd.handlers.Mailbox {1}", this.SmtpPort, this.MailFolder), this.SmtpPort);
        }

        public int FtpPort { get; private set; }
        public int SmtpPort { get; private set; }
        public string FtpFolder { get; private set; }
        public string MailFolder { get; private set; }
        public string LanFolder { get; private set; }

        /// <summary>LanDirectory of the share: \\tmp\[LanShareName]\lan is LanFolder</summary>
        public string LanShareName { get; private set; }

        public string[] ReceivedMails()
        {
            string newMails = Path.Combine(this.MailFolder, "new");
            // Returns an empty array while the new folder does not exist, for example before any
            // mail has been delivered.
            return Directory.Exists(newMails) ? Directory.GetFiles(newMails).Select(File.ReadAllText).ToArray() : new string[0];
        }

        public void Dispose()
        {
            Stop(this._ftpServer);
            Stop(this._smtpServer);
        }

        /// <summary>Stops a server started under timeout (timeout hands the signal on to the server)</summary>
        public static void Stop(Process server)
        {
            if (!server.HasExited)
            {
                // Sends kill's default TERM signal to the timeout process and waits for kill
                // itself to finish, not for the server to exit.
                Process.Start("kill", server.Id.ToString()).WaitForExit();
            }
        }

        /// <summary>A port of 127.0.0.1 that nothing listens on</summary>
        public static int GetFreePort()
        {
            // Binding port 0 lets the system choose an unused port; the listener is stopped at
            // once so that a server can bind the same number.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static Process start(string arguments, int port)
        {
            // The command runs python3 under timeout 300, so the returned Process is the timeout
            // process, and its Id is the one Stop later signals.
            Process server = Process.Start(new ProcessStartInfo("timeout", "300 /usr/bin/python3 " + arguments) { UseShellExecute = false });
            // Tries up to 100 times with 100 ms pauses, about ten seconds plus connection time,
            // before throwing; a refused connection raises SocketException, which leads to another
            // try.
            for (int attempt = 0; attempt < 100; attempt++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                    {
                        return server;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new TimeoutException("Server not started: " + arguments);
        }
    }
}
