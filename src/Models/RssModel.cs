/*
 * Holds one article returned by the feed service. PubDateString keeps only the short time of
 * PubDate in the current culture, dropping the date.
 */
using System;

namespace NewsChannels.Models
{
    public class RssModel
    {
        public string Title { get; set; }

        public DateTime PubDate { get; set; }

        public string Link { get; set; }

        public string Guid { get; set; }

        public string Author { get; set; }

        public string Thumbnail { get; set; }

        public string Description { get; set; }

        public string PubDateString
        {
            get { return PubDate.ToShortTimeString(); }
        }
    }
}
