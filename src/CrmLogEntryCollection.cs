namespace Ralviro.Crm.Tools
{
    using System;
    using System.IO;
    using System.Text;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;

    /// <summary>
    /// The entries of one CRM trace file, read when created and extended by Update with what the
    /// server has appended since. The '#' lines of the file's header come before the first entry
    /// and are passed over.
    /// </summary>
    public class CrmLogEntryCollection
    {
        private static readonly Regex EntryStart = new Regex(@"^\[(?<time>[^\]]*)\](?<parts>\s*Process:.*)$");

        private readonly List<CrmLogEntry> _entries = new List<CrmLogEntry>();
        private long _position;
        private Encoding _encoding;

        public CrmLogEntryCollection(string filename)
        {
            this.Filename = filename;
            this.Update();
        }

        public string Filename { get; private set; }

        public int Count
        {
            get { return _entries.Count; }
        }

        /// <summary>
        /// Reads what was appended to the file since the last read. The server keeps the file
        /// open for writing, so it is opened with write sharing.
        /// </summary>
        public void Update()
        {
            using (FileStream stream = new FileStream(this.Filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.Position = _position;
                StreamReader reader = (_encoding == null)
                    ? new StreamReader(stream, Encoding.UTF8, true)
                    : new StreamReader(stream, _encoding, false);

                CrmLogEntry entry = (_entries.Count > 0) ? _entries[_entries.Count - 1] : null;
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    Match match = EntryStart.Match(line);
                    if (match.Success)
                    {
                        entry = new CrmLogEntry(match.Groups["time"].Value, match.Groups["parts"].Value.Split('|'), line);
                        _entries.Add(entry);
                    }
                    else if (entry != null)
                    {
                        entry.AddLine(line);
                    }
                }

                _encoding = reader.CurrentEncoding;
                _position = stream.Position;
            }
        }

        public CrmLogEntry[] Filter(CrmLogLevel level, Guid? userId)
        {
            return this.Filter(level, userId, 0);
        }

        /// <summary>
        /// The entries from startIndex on at or above the level and, when userId has a value, of
        /// that user only.
        /// </summary>
        public CrmLogEntry[] Filter(CrmLogLevel level, Guid? userId, int startIndex)
        {
            List<CrmLogEntry> result = new List<CrmLogEntry>();
            for (int i = startIndex; i < _entries.Count; i++)
            {
                CrmLogEntry entry = _entries[i];
                if (entry.LogLevel >= level && (!userId.HasValue || entry.UserId == userId))
                {
                    result.Add(entry);
                }
            }

            return result.ToArray();
        }
    }
}
