namespace KivaCore.Model
{
    /// <summary>
    /// The site values last entered, offered as defaults for a new project.
    /// </summary>
    public interface IDefaultValueService
    {
        double? LastLatitude { get; set; }
        double? LastLongitude { get; set; }
        double? LastElevation { get; set; }
        double? LastTilt { get; set; }
        double? LastAzimuth { get; set; }

        /// <summary>
        /// Keeps the values for the next run.
        /// </summary>
        void Save();
    }
}
