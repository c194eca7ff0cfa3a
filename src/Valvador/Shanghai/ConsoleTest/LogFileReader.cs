/*
 * Reads a log file into entries. A line whose text before the first "] [" parses as a float starts
 * a new entry, and any other line is appended to the entry before it. Callers Load a path, read
 * LogCount, then ask by entry index for the first line or for all lines joined and capped at
 * MaxStringCount characters. An out-of-range index, or a call before any successful Load, returns
 * an empty string.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Valvador.Shanghai.ConsoleTest
{
    public class LogFileReader
    {
        /// <summary>
        /// Character cap for GetAlllines. When a line is cut, the result ends with "..." and is
        /// exactly this long: with 19990 characters built and a 20-character line, 7 characters are
        /// kept and then "..." is added.
        /// </summary>
        const int MaxStringCount = 20000;

        class LogEntity
        {
            List<string> lines;

            public LogEntity()
            {
                lines = new List<string>();
            }

            public void AddLine(string l)
            {
                lines.Add(l);
            }

            public string GetFirstLine()
            {
                return lines.Count > 0 ? lines[0] : string.Empty;
            }

            public string GetAlllines()
            {
                StringBuilder sb = new StringBuilder();
                foreach (var item in lines)
                {
                    // The check counts the text built so far plus the next line, without its line
                    // break; earlier lines keep their breaks, and the cut line gets none.
                    if (sb.Length + item.Length >= MaxStringCount)
                    {
                        var cutLength = MaxStringCount - (sb.Length + 3);
                        sb.Append(item.Substring(0, cutLength));
                        sb.Append("...");
                        break;
                    }
                    else
                    {
                        sb.AppendLine(item);
                    }
                }

                return sb.ToString();
            }
        }

        List<LogEntity> logEntities;

        public LogFileReader()
        {
            
        }

        public int LogCount
        {
            get { return logEntities != null ? logEntities.Count : 0; }
        }

        /// <summary>
        /// A missing file returns false and leaves earlier entries in place; otherwise all earlier
        /// entries are replaced. FileShare.ReadWrite lets the file be read while another writer
        /// still has it open.
        /// </summary>
        public bool Load(string filePath)
        {
            if (File.Exists(filePath) == false)
            {
                return false;
            }

            logEntities = new List<LogEntity>();
            FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            using (StreamReader reader = new StreamReader(stream))
            {
                while (true)
                {
                    string log = reader.ReadLine();
                    if (log == null)
                    {
                        break;
                    }

                    bool makeLogEntity = false;
                    var logHeadPos = log.IndexOf("] [");
                    // Requiring a position above zero means at least one character must precede
                    // the bracket: "3.25] [Log] started" opens an entry, while "] [x" and "text]
                    // [Log]" do not.
                    if (logHeadPos > 0)
                    {
                        string timeString = log.Substring(0, logHeadPos);
                        float dummy = 0;
                        if (float.TryParse(timeString, out dummy))
                        {
                            makeLogEntity = true;
                        }
                    }

                    LogEntity logEntity = null;

                    // A continuation line with no entry before it still opens one, so the file's
                    // first line always starts an entry.
                    if (makeLogEntity || logEntities.Count == 0)
                    {
                        logEntity = new LogEntity();
                        logEntities.Add(logEntity);
                    }
                    else
                    {
                        logEntity = logEntities[logEntities.Count - 1];
                    }

                    logEntity.AddLine(log);
                }
            }

            return true;
        }

        LogEntity FindLog(int logIndex)
        {
            return logEntities != null && logIndex >= 0 && logIndex < logEntities.Count ? logEntities[logIndex] : null;
        }

        public string GetLogFirstLine(int lineIndex)
        {
            var log = FindLog(lineIndex);
            return log != null ? log.GetFirstLine() : string.Empty;
        }

        public string GetLogAllLine(int lineIndex)
        {
            var log = FindLog(lineIndex);
            return log != null ? log.GetAlllines() : string.Empty;
        }
    }
}
