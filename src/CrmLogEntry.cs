/*
 * Models a single trace entry built from a header line that has already been split. The
 * constructor reads the named parts into properties and keeps the last part as the method. It
 * stores the header line as the first line of the details. Later lines are added through AddLine,
 * and Details joins all stored lines back into one text. Part names that are not recognised are
 * ignored, so only the known fields are filled.
 */
namespace Ralviro.Crm.Tools
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// One entry of a CRM trace file: its first line holds the time and the "Name: value" parts,
    /// the lines after it up to the next entry belong to its details.
    /// </summary>
    public class CrmLogEntry
    {
        /// <summary>
        /// Raw lines in the order they were read, with the header line at index 0. Details rebuilds
        /// the text from this list.
        /// </summary>
        private readonly List<string> _lines = new List<string>();

        public CrmLogEntry(string time, string[] parts, string firstLine)
        {
            this.Time = time;
            // Verbose is the lowest level, so an entry with no Level part, or with text that is
            // not a level name, still passes a Verbose filter.
            this.LogLevel = CrmLogLevel.Verbose;

            // every part but the last is "Name: value"; the last is the executed method
            for (int i = 0; i < parts.Length - 1; i++)
            {
                // A part such as " Thread: 12" has its colon at index 7, which gives the name
                // "Thread" and the value "12". A part without a colon is skipped.
                int colon = parts[i].IndexOf(':');
                if (colon < 0)
                {
                    continue;
                }

                string value = parts[i].Substring(colon + 1).Trim();
                switch (parts[i].Substring(0, colon).Trim())
                {
                    case "Process":
                        this.ProcessName = value;
                        break;
                    case "Thread":
                        int threadId;
                        // If the value is not a number, the parse fails and ThreadId stays 0.
                        int.TryParse(value, out threadId);
                        this.ThreadId = threadId;
                        break;
                    case "Category":
                        this.Category = value;
                        break;
                    case "User":
                        Guid userId;
                        // A value that is not a GUID becomes null, and such an entry then never
                        // matches a filter for a given user.
                        this.UserId = Guid.TryParse(value, out userId) ? userId : (Guid?)null;
                        break;
                    case "Level":
                        this.LogLevelText = value;
                        // IsDefined matches only the exact, case-sensitive member names. Any other
                        // text is kept in LogLevelText while LogLevel stays Verbose.
                        if (Enum.IsDefined(typeof(CrmLogLevel), value))
                        {
                            this.LogLevel = (CrmLogLevel)Enum.Parse(typeof(CrmLogLevel), value);
                        }
                        break;
                }
            }

            // Split always returns at least one element, so this index is valid even when the
            // header holds no '|'. In that case the whole parts text becomes the method.
            this.ExecutedMethod = parts[parts.Length - 1].Trim();
            this.AddLine(firstLine);
        }

        public string Time { get; private set; }

        public string ProcessName { get; private set; }

        public int ThreadId { get; private set; }

        public string Category { get; private set; }

        public Guid? UserId { get; private set; }

        public CrmLogLevel LogLevel { get; private set; }

        public string LogLevelText { get; private set; }

        public string ExecutedMethod { get; private set; }

        public string Details
        {
            // Lines are joined with "\r\n" and include the header line, so Details is never empty.
            get { return string.Join("\r\n", _lines.ToArray()); }
        }

        internal void AddLine(string line)
        {
            _lines.Add(line);
        }
    }
}
