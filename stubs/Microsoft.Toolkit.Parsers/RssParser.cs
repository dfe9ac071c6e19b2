// Stand-in for the Microsoft.Toolkit.Parsers package, which the registry does not serve: reads
// the items of an RSS 2.0 feed and the entries of an Atom feed with System.Xml.Linq.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Microsoft.Toolkit.Parsers.Rss
{
    public class RssSchema
    {
        public string Title { get; set; }

        public DateTime PublishDate { get; set; }

        /// <summary>
        /// The item's own link.
        /// </summary>
        public string FeedUrl { get; set; }

        /// <summary>
        /// The item's guid, or its id in Atom.
        /// </summary>
        public string InternalID { get; set; }

        public string Author { get; set; }

        public string ImageUrl { get; set; }

        public string Summary { get; set; }
    }

    public class RssParser
    {
        private static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";
        private static readonly XNamespace Media = "http://search.yahoo.com/mrss/";
        private static readonly XNamespace Dc = "http://purl.org/dc/elements/1.1/";
        private static readonly XNamespace Content = "http://purl.org/rss/1.0/modules/content/";

        /// <summary>
        /// Throws when the text is not an RSS 2.0 or Atom feed.
        /// </summary>
        public IEnumerable<RssSchema> Parse(string data)
        {
            var root = XDocument.Parse(data).Root;
            if (root.Name.LocalName == "rss")
            {
                return root.Elements("channel").Elements("item").Select(ReadItem).ToList();
            }

            if (root.Name == Atom + "feed")
            {
                return root.Elements(Atom + "entry").Select(ReadEntry).ToList();
            }

            throw new FormatException("The text is neither an RSS nor an Atom feed.");
        }

        private static RssSchema ReadItem(XElement item)
        {
            var link = Text(item.Element("link"));
            return new RssSchema
            {
                Title = Text(item.Element("title")),
                FeedUrl = link,
                InternalID = Text(item.Element("guid")) ?? link,
                Author = Text(item.Element("author")) ?? Text(item.Element(Dc + "creator")),
                PublishDate = ParseDate(Text(item.Element("pubDate")) ?? Text(item.Element(Dc + "date"))),
                Summary = Text(item.Element("description")) ?? Text(item.Element(Content + "encoded")),
                ImageUrl = ImageOf(item)
            };
        }

        private static RssSchema ReadEntry(XElement entry)
        {
            var link = entry.Elements(Atom + "link").FirstOrDefault(l => (string)l.Attribute("rel") is null or "alternate");
            return new RssSchema
            {
                Title = Text(entry.Element(Atom + "title")),
                FeedUrl = (string)link?.Attribute("href"),
                InternalID = Text(entry.Element(Atom + "id")),
                Author = Text(entry.Element(Atom + "author")?.Element(Atom + "name")),
                PublishDate = ParseDate(Text(entry.Element(Atom + "published")) ?? Text(entry.Element(Atom + "updated"))),
                Summary = Text(entry.Element(Atom + "summary")) ?? Text(entry.Element(Atom + "content")),
                ImageUrl = ImageOf(entry)
            };
        }

        /// <summary>
        /// The first of media:content (an image), media:thumbnail or an image enclosure, wherever
        /// it stands in the item.
        /// </summary>
        private static string ImageOf(XElement item)
        {
            var candidates = item.Descendants(Media + "content")
                .Where(c => (string)c.Attribute("medium") == "image" || ((string)c.Attribute("type") ?? "").StartsWith("image/"))
                .Concat(item.Descendants(Media + "thumbnail"))
                .Concat(item.Elements("enclosure").Where(e => ((string)e.Attribute("type") ?? "").StartsWith("image/")));
            return candidates.Select(c => (string)c.Attribute("url")).FirstOrDefault(u => !string.IsNullOrWhiteSpace(u));
        }

        private static string Text(XElement element) => element is null ? null : element.Value.Trim();

        /// <summary>
        /// RFC 822 dates (RSS) and ISO 8601 dates (Atom), in local time; an unreadable date gives
        /// DateTime.MinValue.
        /// </summary>
        private static DateTime ParseDate(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return DateTime.MinValue;
            }

            // RFC 822: an optional day name, then named zones and +hhmm offsets in the form .NET reads.
            var rfc822 = Regex.Replace(text, @"^[A-Za-z]{3},\s*", "");
            rfc822 = Regex.Replace(rfc822, @"\s(GMT|UTC?|Z)$", " +00:00");
            foreach (var (zone, offset) in new[] { ("EST", "-05:00"), ("EDT", "-04:00"), ("CST", "-06:00"), ("CDT", "-05:00"), ("MST", "-07:00"), ("MDT", "-06:00"), ("PST", "-08:00"), ("PDT", "-07:00") })
            {
                rfc822 = Regex.Replace(rfc822, @"\s" + zone + "$", " " + offset);
            }

            rfc822 = Regex.Replace(rfc822, @"\s([+-]\d\d)(\d\d)$", " $1:$2");
            var formats = new[] { "d MMM yyyy HH:mm:ss zzz", "d MMM yyyy HH:mm zzz", "d MMM yy HH:mm:ss zzz" };
            if (DateTimeOffset.TryParseExact(rfc822, formats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out var date)
                || DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out date))
            {
                return date.LocalDateTime;
            }

            return DateTime.MinValue;
        }
    }
}
