/*
 * Parses a changelog XML stream into versions, each holding its number, date and trimmed change
 * texts, and renders them back as plain text. Versions is set only by Load, and ToString walks
 * that list directly.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace WP7.Cydemex.UI
{
    /// <summary>
    /// What changed in each version, read from the changelog file:
    /// &lt;changelog&gt;&lt;version number="1.1" date="2011-10-01"&gt;&lt;change&gt;text&lt;/change&gt;...&lt;/version&gt;...&lt;/changelog&gt;
    /// </summary>
    public class Changelog
    {
        public class Version
        {
            public string Number { get; set; }
            public string Date { get; set; }
            public List<string> Changes { get; set; }
        }

        public List<Version> Versions { get; private set; }

        public static Changelog Load(Stream stream)
        {
            XDocument document = XDocument.Load(stream);

            // Casting an attribute to string gives null when it is absent rather than throwing;
            // versions keep document order.
            return new Changelog
            {
                Versions = document.Root.Elements("version").Select(v => new Version
                {
                    Number = (string)v.Attribute("number"),
                    Date = (string)v.Attribute("date"),
                    Changes = v.Elements("change").Select(c => c.Value.Trim()).ToList()
                }).ToList()
            };
        }

        /// <summary>
        /// One block per version: its number and date, then a line per change.
        /// </summary>
        public override string ToString()
        {
            var text = new StringBuilder();

            foreach (Version version in Versions)
            {
                // A missing date prints as empty parentheses, e.g. "1.1 ()".
                text.AppendFormat("{0} ({1})\n", version.Number, version.Date);
                version.Changes.ForEach(change => text.AppendFormat("- {0}\n", change));
                text.Append('\n');
            }

            // TrimEnd drops the blank line after the last block; an empty list gives an empty
            // string.
            return text.ToString().TrimEnd();
        }
    }
}
