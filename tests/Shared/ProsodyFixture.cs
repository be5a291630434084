// Test fixture: runs Debian's prosody on loopback as the IM server, with its config, data and log in a temp folder.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace TestShared
{
    /// <summary>
    /// Starts prosody with a config of its own on 127.0.0.1 and a free c2s port, a muc component
    /// conference.&lt;Host&gt;, plain authentication without encryption; stops it on Dispose.
    /// Subclass it (xunit class fixtures need a parameterless constructor) to load modules or add config.
    /// </summary>
    public class ProsodyFixture : IDisposable
    {
        /// <summary>
        /// The prosody child process, owned by this fixture and killed in Dispose.
        /// </summary>
        private readonly Process _process;

        /// <summary>
        /// A parameterless constructor gives xunit a usable fixture with the host "localhost" and
        /// no extra modules or config.
        /// </summary>
        public ProsodyFixture() : this("localhost")
        {
        }

        /// <param name="host">The VirtualHost (XMPP domain).</param>
        /// <param name="modules">Extra names for modules_enabled.</param>
        /// <param name="pluginPaths">Folders prosody loads further modules from.</param>
        /// <param name="extraGlobal">Lua lines added to the global section.</param>
        /// <param name="extraHost">Lua lines added under the VirtualHost.</param>
        /// <param name="extraMuc">Lua lines added under the muc Component.</param>
        public ProsodyFixture(string host, IEnumerable<string> modules = null, IEnumerable<string> pluginPaths = null,
            string extraGlobal = null, string extraHost = null, string extraMuc = null)
        {
            Host = host;
            // Each instance gets its own folder for config, data, pid and log, so two fixtures
            // never share server state.
            Folder = Path.Combine(Path.GetTempPath(), "prosody-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Folder, "data"));
            // The chosen port is written into c2s_ports by Config, so it must be set before the
            // config file is written.
            Port = FreePort();
            ConfigPath = Path.Combine(Folder, "prosody.cfg.lua");
            File.WriteAllText(ConfigPath, Config(modules, pluginPaths, extraGlobal, extraHost, extraMuc));

            _process = Process.Start(new ProcessStartInfo("prosody", "--config " + ConfigPath)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
                WorkingDirectory = Folder
            });
            // Empty handlers plus BeginOutputReadLine and BeginErrorReadLine keep the redirected
            // pipes drained; otherwise a full pipe buffer could stall prosody.
            _process.OutputDataReceived += (s, e) => { };
            _process.ErrorDataReceived += (s, e) => { };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            // The constructor returns only after the c2s port accepts a connection. It throws if
            // prosody exits or 30 s pass first.
            WaitForPort(TimeSpan.FromSeconds(30));
        }

        public string Host { get; }

        /// <summary>The muc component's domain.</summary>
        public string MucHost
        {
            get { return "conference." + Host; }
        }

        /// <summary>The c2s port on 127.0.0.1.</summary>
        public int Port { get; }

        public string Folder { get; }

        public string ConfigPath { get; }

        public string LogPath
        {
            get { return Path.Combine(Folder, "prosody.log"); }
        }

        /// <summary>Adds an account through prosodyctl.</summary>
        public void RegisterUser(string user, string password)
        {
            // prosodyctl takes the user, the host and the password as separate words, and it reads
            // the same config so it writes into this instance's data folder.
            using (var p = Process.Start(new ProcessStartInfo("prosodyctl",
                       "--config " + ConfigPath + " register " + user + " " + Host + " " + password)
                   {
                       UseShellExecute = false,
                       RedirectStandardOutput = true,
                       RedirectStandardError = true,
                       RedirectStandardInput = true,
                       WorkingDirectory = Folder
                   }))
            {
                // Both streams are read asynchronously before the wait, because a child blocked on
                // a full pipe would never exit. The text is used only in the failure message.
                var output = p.StandardOutput.ReadToEndAsync();
                var error = p.StandardError.ReadToEndAsync();
                // After 30 s the registration is killed and reported as a timeout, rather than
                // leaving the test hanging.
                if (!p.WaitForExit(30000))
                {
                    p.Kill();
                    throw new TimeoutException("prosodyctl register " + user + " did not finish");
                }
                if (p.ExitCode != 0)
                {
                    throw new InvalidOperationException("prosodyctl register " + user + " failed: " + output.Result + error.Result);
                }
            }
        }

        public void Dispose()
        {
            try
            {
                // HasExited and Kill can throw InvalidOperationException when the process is
                // already gone; that case is ignored.
                if (!_process.HasExited)
                {
                    _process.Kill();
                    // Waits up to 10 s so prosody releases its files before the folder is deleted
                    // below.
                    _process.WaitForExit(10000);
                }
            }
            catch (InvalidOperationException)
            {
            }
            _process.Dispose();
            try
            {
                // Cleanup failures are swallowed, so a locked file does not turn a passing test
                // into an error.
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        private string Config(IEnumerable<string> modules, IEnumerable<string> pluginPaths, string extraGlobal, string extraHost, string extraMuc)
        {
            // roster, saslauth, disco and ping are always enabled, and the caller's modules are
            // appended; null adds none.
            var enabled = new[] { "roster", "saslauth", "disco", "ping" }.Concat(modules ?? Enumerable.Empty<string>());
            var sb = new StringBuilder();
            sb.AppendLine("run_as_root = true");
            // daemonize = false keeps prosody as the started child, so _process.Kill reaches the
            // real server.
            sb.AppendLine("daemonize = false");
            sb.AppendLine("pidfile = " + Lua(Path.Combine(Folder, "prosody.pid")));
            sb.AppendLine("data_path = " + Lua(Path.Combine(Folder, "data")));
            // Only c2s listens, on loopback; every other listener's port list is emptied so
            // nothing else opens ports.
            sb.AppendLine("interfaces = { \"127.0.0.1\" }");
            sb.AppendLine("c2s_ports = { " + Port + " }");
            sb.AppendLine("c2s_direct_tls_ports = { }");
            sb.AppendLine("legacy_ssl_ports = { }");
            sb.AppendLine("s2s_ports = { }");
            sb.AppendLine("component_ports = { }");
            sb.AppendLine("http_ports = { }");
            sb.AppendLine("https_ports = { }");
            // These lines allow PLAIN authentication on an unencrypted stream with passwords
            // stored as given, and together with disabling tls they let clients log in without
            // TLS.
            sb.AppendLine("c2s_require_encryption = false");
            sb.AppendLine("s2s_require_encryption = false");
            sb.AppendLine("allow_unencrypted_plain_auth = true");
            sb.AppendLine("authentication = \"internal_plain\"");
            // The log file is what ReadLog returns in startup error messages.
            sb.AppendLine("log = { { levels = { min = \"info\" }, to = \"file\", filename = " + Lua(LogPath) + " } }");
            sb.AppendLine("modules_enabled = { " + string.Join(", ", enabled.Select(Lua)) + " }");
            sb.AppendLine("modules_disabled = { \"s2s\", \"tls\" }");
            if (pluginPaths != null && pluginPaths.Any())
            {
                // Plugin paths are made absolute because prosody runs with Folder as its working
                // directory.
                sb.AppendLine("plugin_paths = { " + string.Join(", ", pluginPaths.Select(Path.GetFullPath).Select(Lua)) + " }");
            }
            if (extraGlobal != null)
            {
                sb.AppendLine(extraGlobal);
            }
            // In the prosody config, lines after VirtualHost belong to that host and lines after
            // Component belong to the component. extraGlobal must therefore come before this line,
            // and extraHost and extraMuc after their headers.
            sb.AppendLine("VirtualHost " + Lua(Host));
            if (extraHost != null)
            {
                sb.AppendLine(extraHost);
            }
            sb.AppendLine("Component " + Lua(MucHost) + " \"muc\"");
            if (extraMuc != null)
            {
                sb.AppendLine(extraMuc);
            }
            return sb.ToString();
        }

        private void WaitForPort(TimeSpan timeout)
        {
            var until = DateTime.UtcNow + timeout;
            while (DateTime.UtcNow < until)
            {
                // A prosody that has already exited (for example on a config error) fails at once
                // with its exit code and log, instead of waiting out the timeout.
                if (_process.HasExited)
                {
                    throw new InvalidOperationException("prosody exited with " + _process.ExitCode + ": " + ReadLog());
                }
                try
                {
                    using (var c = new TcpClient())
                    {
                        // A successful connect means the port is open; the client is disposed on
                        // return.
                        c.Connect(IPAddress.Loopback, Port);
                        return;
                    }
                }
                catch (SocketException)
                {
                    // Connection refused means the port is not open yet, so the loop retries every
                    // 100 ms.
                    Thread.Sleep(100);
                }
            }
            // The constructor is about to throw, so the caller never gets an object to dispose;
            // the process and folder are cleaned up here.
            Dispose();
            throw new TimeoutException("prosody did not open port " + Port + ": " + ReadLog());
        }

        private string ReadLog()
        {
            return File.Exists(LogPath) ? File.ReadAllText(LogPath) : string.Empty;
        }

        private static int FreePort()
        {
            // Binding port 0 makes the OS assign a free loopback port, which is read back and
            // released for prosody to use.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private static string Lua(string s)
        {
            // Backslashes are escaped before quotes, so the backslashes added for quotes are not
            // doubled; for example, C:\a"b becomes "C:\\a\"b".
            return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }
    }

    /// <summary>prosody with the IM server's module, stubs/prosody/mod_jalneza.lua (and its data).</summary>
    public class ModuleProsodyFixture : ProsodyFixture
    {
        /// <summary>
        /// A parameterless constructor for xunit that enables the jalneza module from the folder
        /// ModuleFolder finds.
        /// </summary>
        public ModuleProsodyFixture() : base("localhost", new[] { "jalneza" }, new[] { ModuleFolder() })
        {
        }

        private static string ModuleFolder()
        {
            // Walks up from the test assembly's directory toward the root, stopping at the first
            // stubs/prosody that holds mod_jalneza.lua. It throws if no ancestor has one.
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string folder = Path.Combine(dir.FullName, "stubs", "prosody");
                if (File.Exists(Path.Combine(folder, "mod_jalneza.lua")))
                {
                    return folder;
                }
            }
            throw new DirectoryNotFoundException("stubs/prosody not found");
        }
    }
}
