using System;

namespace SolteNix
{
    /// <summary>
    /// The version check's answer: NewVersion is compared with this assembly's version.
    /// </summary>
    public class AppUpgradeInfo
    {
        public Version NewVersion { get; set; }
        public string NewVersionStr { get; set; }
    }
}
