using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using GameServer;

namespace Slingo.Tests
{
    /// <summary>
    /// Runs the program as a person would: the game server in this process, the game (example/) in its own process,
    /// fed commands on standard input (tap, key, wait, screen, send...). A session keeps its player's data folder, so
    /// a second Play is the same player coming back.
    /// </summary>
    public sealed class ProgramRun : IDisposable
    {
        public readonly GameServerHost Server;
        public readonly string DataPath = Path.Combine(Path.GetTempPath(), "slingo-run-" + Guid.NewGuid().ToString("N"));

        readonly int port;
        /// <summary>The Facebook stand-in's settings file for the program (SLINGO_FACEBOOK), when a test changes them.</summary>
        public string FacebookSettings;

        /// <summary>hostServer: the program starts its own game server, as a person's run does (its host commands reach it; Server is null).</summary>
        public ProgramRun(bool hostServer = false)
        {
            // Port 0 lets the system pick a free loopback port. The listener is stopped at once so
            // the in-process server or the program's own server can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            if (!hostServer) Server = GameServerHost.Start(port);
        }

        /// <summary>The first player the server made (ids start at 1001).</summary>
        public PlayerState Player { get { return Server.GetPlayer("1001"); } }

        /// <summary>Runs the program with these commands, then quits; returns all it printed.</summary>
        public string Play(params string[] commands)
        {
            // The test assembly sits in bin/<config>/net10.0. The parent folder's name gives the
            // build configuration, so the game is run from the same configuration.
            string dir = Path.GetDirectoryName(typeof(ProgramRun).Assembly.Location);
            string config = new DirectoryInfo(dir).Parent.Name;
            string root = dir;
            while (!File.Exists(Path.Combine(root, "Slingo.sln"))) root = Path.GetDirectoryName(root);
            // --no-server is passed only when this process hosts the server, so the program uses
            // that server instead of starting its own.
            var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(root, "example", "bin", config, "net10.0", "Slingo.Example.dll") + "\"" + (Server != null ? " --no-server" : ""))
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
            };
            start.Environment["SLINGO_SERVER_PORT"] = port.ToString();
            start.Environment["SLINGO_DATA_PATH"] = DataPath;
            if (FacebookSettings != null) start.Environment["SLINGO_FACEBOOK"] = FacebookSettings;
            using (Process game = Process.Start(start))
            {
                // Both streams are read asynchronously before any input is written, so a full
                // output pipe cannot stall the game while commands are still being fed.
                var error = game.StandardError.ReadToEndAsync();
                var output = game.StandardOutput.ReadToEndAsync();
                foreach (string command in commands) game.StandardInput.WriteLine(command);
                // Closing standard input after "quit" ends the command stream even if the game
                // ignores "quit".
                game.StandardInput.WriteLine("quit");
                game.StandardInput.Close();
                // After 3 minutes (180,000 ms) the game and its child processes are killed, and
                // whatever was printed up to then is returned.
                if (!game.WaitForExit(180000)) game.Kill(true);
                return output.Result + error.Result;
            }
        }

        public void Dispose()
        {
            if (Server != null) Server.Dispose();
        }
    }
}
