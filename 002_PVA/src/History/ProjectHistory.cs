using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using PVA.Properties;

namespace PVA.History
{
    /// <summary>
    /// A recently opened project, as the history list shows it.
    /// </summary>
    public class ProjectHistoryItem
    {
        public ProjectHistoryItem(string filePath, DateTime openDate)
        {
            FilePath = filePath;
            OpenDate = openDate;
        }

        public string Name
        {
            get { return Path.GetFileNameWithoutExtension(FilePath); }
        }

        /// <summary>
        /// The instrument the project was measured with; every project of this program is one of
        /// the PV analyzer (PVA).
        /// </summary>
        public string GetGaugeType
        {
            get { return "PVA"; }
        }

        public DateTime OpenDate { get; private set; }

        public string FilePath { get; private set; }
    }

    /// <summary>
    /// The recently opened projects, newest first, kept in the user setting RecentProjects as
    /// "&lt;open date&gt;|&lt;path&gt;" lines.
    /// </summary>
    public static class ProjectHistory
    {
        /// <summary>
        /// Raised after a project was added to the history.
        /// </summary>
        public static event EventHandler Changed;

        public static List<ProjectHistoryItem> Items
        {
            get
            {
                if (Settings.Default.RecentProjects == null)
                    return new List<ProjectHistoryItem>();
                return Settings.Default.RecentProjects.Cast<string>().Select(x => x.Split(new[] { '|' }, 2))
                    .Select(x => new ProjectHistoryItem(x[1], DateTime.Parse(x[0], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)))
                    .ToList();
            }
        }

        /// <summary>
        /// Puts the project first, opened now, and saves the settings.
        /// </summary>
        public static void Add(string filePath)
        {
            string fullPath = Path.GetFullPath(filePath);
            var recentProjects = new StringCollection();
            recentProjects.Add(DateTime.Now.ToString("o", CultureInfo.InvariantCulture) + "|" + fullPath);
            recentProjects.AddRange(Items.Where(x => !string.Equals(x.FilePath, fullPath, StringComparison.OrdinalIgnoreCase))
                .Select(x => x.OpenDate.ToString("o", CultureInfo.InvariantCulture) + "|" + x.FilePath).ToArray());
            Settings.Default.RecentProjects = recentProjects;
            Settings.Default.Save();

            EventHandler handler = Changed;
            if (handler != null)
                handler(null, EventArgs.Empty);
        }
    }
}
