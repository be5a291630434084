/*
 * Yields the messages of .NET Runtime error entries in the Windows Application event log that were
 * generated at or after the last recorded crash time and name a watched executable. The watched
 * names are the custom names from GarmeNixManager plus, if enabled, the current process name with
 * ".exe" added. Results come lazily, as the caller enumerates them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;

namespace AlreRa
{
    internal class CrashDataCollect
    {
        public IEnumerable<string> GetCrashData()
        {
            // Without a last crash time the sequence is empty and the event log is never opened.
            if (!GarmeNixExtensions.TryGetLastCrashTime(out var lastCrashTime))
            {
                yield break;
            }

            var exeNames = GetCollectCrashProgramNames().ToList();
            var eventLog = new EventLog("Application");
            foreach (EventLogEntry entry in eventLog.Entries)
            {
                if (entry.EntryType != EventLogEntryType.Error)
                {
                    continue;
                }
                if (entry.Source != ".NET Runtime")
                {
                    continue;
                }

                var generateTime = entry.TimeGenerated;
                // Entries stamped exactly at the last crash time are kept.
                if (generateTime < lastCrashTime)
                {
                    continue;
                }
                var message = entry.Message;
                // Singleline lets the lazy capture cross newlines, so it takes the text up to the
                // first newline that is followed by "Framework", such as "Foo.exe".
                var match = Regex.Match(message, "^应用程序:\\s(?<exeName>.*?)\\nFramework", RegexOptions.Singleline);
                if (!match.Success)
                {
                    continue;
                }
                var exeName = match.Groups["exeName"].Value;
                // string.Equals is ordinal and case-sensitive, so "foo.exe" does not match
                // "Foo.exe".
                if (exeNames.Any(processName => string.Equals(exeName, processName)))
                {
                    yield return message;
                }
            }
        }

        private IEnumerable<string> GetCollectCrashProgramNames()
        {
            // The set drops duplicate names.
            var exeNames = new HashSet<string>();

            // custom
            foreach (var exeName in GarmeNixManager.CustomCollectCrashProgramName)
            {
                exeNames.Add(exeName);
            }
            if (GarmeNixManager.IsCollectCurrentProcessCrashData)
            {
                var processName = Process.GetCurrentProcess().ProcessName;
                // ProcessName has no extension, so ".exe" is appended to match the name written in
                // log messages.
                exeNames.Add($"{processName}.exe");
            }

            return exeNames;
        }
    }
}
