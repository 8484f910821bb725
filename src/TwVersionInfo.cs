/*
 * Describes one release entry as a bag of properties (channel, file, hash, links, dates, size and
 * version), with DisplayName attributes giving the captions that UI components reading
 * System.ComponentModel metadata show instead of property names.
 */
using System;
using System.ComponentModel;
using System.Net.Http;
using System.Net.Http.Headers;

namespace jalvoLor
{
    /// <summary>
    /// Setters are internal, so only code in this assembly fills an instance; code outside it can
    /// only read the values.
    /// </summary>
    public class TWVersionInfo
    {
        [DisplayName("Channel")]
        public string Channel { get; internal set; }

        /// <summary>
        /// Nullable dates and flags stay null when no value was set, which keeps them distinct from
        /// a default date or false.
        /// </summary>
        [DisplayName("Created At (UTC)")]
        public DateTime? CreatedAtUtc { get; internal set; }

        [DisplayName("Enabled")]
        public bool? Enabled { get; internal set; }

        [DisplayName("Environment")]
        public string Environment { get; internal set; }

        [DisplayName("EULA Link")]
        public string EulaLink { get; internal set; }

        [DisplayName("File Name")]
        public string FileName { get; internal set; }

        [DisplayName("MD5 Hash")]
        public string HashMd5 { get; internal set; }

        [DisplayName("License ID")]
        public double? Id { get; internal set; }

        [DisplayName("Link to File")]
        public string LinkToFile { get; internal set; }

        [DisplayName("Product ID")]
        public double? ProductId { get; internal set; }

        [DisplayName("Release Date")]
        public DateTime? ReleaseDate { get; internal set; }

        [DisplayName("Release Notes Link")]
        public string ReleaseNotesLink { get; internal set; }

        [DisplayName("Requires Version")]
        public string RequiresVersion { get; internal set; }

        /// <summary>
        /// Size is kept as text, so this class gives callers no numeric form of it.
        /// </summary>
        [DisplayName("Size")]
        public string Size { get; internal set; }

        [DisplayName("Updated At (UTC)")]
        public DateTime? UpdatedAtUtc { get; internal set; }

        [DisplayName("Version")]
        public string Version { get; internal set; }
    }

}
