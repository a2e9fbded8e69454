/*
 * Class fixture that writes a one-entry black list to an XML file and starts the Python web
 * services script under a 300-second timeout. It waits for the script's startup line before
 * pointing the program's Settings at it. A background reader collects output lines into a shared
 * list, and WaitForOutput polls that list under a lock. Tests use it both to wait for startup and
 * to read values the server prints. Because Settings.Default is changed in place, any code that
 * reads those settings during the tests gets the local addresses.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using BusinessEntities.TransverseEntities;
using Home.Properties;

namespace Kipicam.Tests
{
    /// <summary>
    /// The web services stand-in (stubs/webservices/server.py) on 127.0.0.1, on a free port, serving a black list that
    /// blocks the webcam module of BlockedUserId; the program's Settings point at it and at a test data folder.
    /// Stopped at Dispose, and by itself after five minutes.
    /// </summary>
    public sealed class WebServicesStandIn : IDisposable
    {
        /// <summary>
        /// Static, so every test in the process sees the same id; a fresh GUID for each run means
        /// no other user matches the blocking entry.
        /// </summary>
        public static readonly Guid BlockedUserId = Guid.NewGuid();

        private readonly Process _server;
        private readonly List<string> _output = new List<string>();

        public WebServicesStandIn()
        {
            // The black list is serialized as a List of UserBlackListed with XmlSerializer, and
            // the server is given the file path on its command line.
            string blackListFile = Path.Combine(Path.GetTempPath(), "kipicam-blacklist-" + Guid.NewGuid().ToString("N") + ".xml");
            using (StreamWriter file = new StreamWriter(blackListFile))
            {
                new XmlSerializer(typeof(List<UserBlackListed>)).Serialize(file, new List<UserBlackListed>
                {
                    new UserBlackListed { Id = 1, AppId = BlockedUserId, Fonctionality = BlackListFunctionality.WEBCAM_MODULE, Type = BlackListType.BLOCKING, Message = "Module webcam bloqué" }
                });
            }

            this.Port = TransfertServers.GetFreePort();

            string serverPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "server.py");
            this._server = new Process
            {
                StartInfo = new ProcessStartInfo("timeout", string.Format("300 /usr/bin/python3 {0} --port {1} --blacklist {2}", serverPath, this.Port, blackListFile))
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true
                }
            };
            // OutputDataReceived runs on a thread-pool thread and fires with null Data when the
            // stream ends, so the list is filled under a lock and WaitForOutput skips null lines.
            this._server.OutputDataReceived += (sender, e) => { lock (this._output) { this._output.Add(e.Data); } };
            this._server.Start();
            // BeginOutputReadLine must come after Start; the handler is attached before Start, so
            // no early line is missed.
            this._server.BeginOutputReadLine();
            // Settings are changed only after the server prints its startup text, so a server that
            // fails to start makes this throw before any setting is touched.
            this.WaitForOutput("stand-in on");

            string baseUri = string.Format("http://127.0.0.1:{0}/", this.Port);
            // A fresh folder name under KipicamTests keeps the user data saved in these tests
            // apart from other runs.
            Settings.Default["AppDataFolderName"] = Path.Combine("KipicamTests", Guid.NewGuid().ToString("N"));
            Settings.Default["SmtpDefaultAccountWebServiceUri"] = baseUri + "smtp-default-account";
            Settings.Default["ApplicationActivationCheckingUri"] = baseUri + "activation/check";
            Settings.Default["RegistrationSendCheckingCodeWebServiceUri"] = baseUri + "registration/send-code";
            Settings.Default["RegistrationValidateCheckingCodeWebServiceUri"] = baseUri + "registration/validate-code";
            Settings.Default["UsersBlackListWebServiceUri"] = baseUri + "blacklist";
        }

        public int Port { get; private set; }

        /// <summary>The first line of the server's output that holds the text</summary>
        public string WaitForOutput(string text)
        {
            // Up to 100 polls 100 ms apart, about ten seconds; the lock is released during each
            // sleep so that the reader thread can add lines.
            for (int attempt = 0; attempt < 100; attempt++)
            {
                lock (this._output)
                {
                    // Takes the earliest matching line, so a text printed more than once gives its
                    // first occurrence.
                    string line = this._output.FirstOrDefault(l => l != null && l.Contains(text));
                    if (line != null)
                    {
                        return line;
                    }
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException("No output: " + text);
        }

        public void Dispose()
        {
            TransfertServers.Stop(this._server);
        }
    }
}
