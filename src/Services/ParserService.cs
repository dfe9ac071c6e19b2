/*
 * Downloads a feed address as text with a new HttpClient and passes it to the toolkit's RssParser.
 * ParseString turns download or parse failures into an empty list, while IsValideFeedUrl turns any
 * such failure into false. Each call builds its own client and parser, so the class keeps no state
 * between calls.
 */
using Microsoft.Toolkit.Parsers.Rss;
using NewsChannels.Models;
using System.Collections.Generic;
using NewsChannels.Services.Interfaces;
using MonkeyCache;
using System.Threading.Tasks;
using System.Net.Http;
using Xamarin.Essentials;
using System;

namespace NewsChannels.Services
{
    public class ParserService : IParserService
    {
        public async Task<IEnumerable<RssSchema>> ParseString(string url)
        {
            string feed = null;
            IEnumerable<RssSchema> rssSchemas = new List<RssSchema>();
            RssParser parser = new RssParser();
            using (var client = new HttpClient())
            {
                try
                {
                    feed = await client.GetStringAsync(url);
                }
                catch (Exception) { }
            }
            // A download that threw leaves feed null, so the caller gets an empty list instead of
            // an exception.
            if (feed == null) { return new List<RssSchema>(); }

            try
            {
                rssSchemas = parser.Parse(feed);
            }
            catch (Exception) { }
            // If Parse threw, this is still the empty list created at the start.
            return rssSchemas;
        }

        public async Task<bool> IsValideFeedUrl(string url)
        {
            string feed = null;
            RssParser parser = new RssParser();
            using (var client = new HttpClient())
            {
                try
                {
                    feed = await client.GetStringAsync(url);
                }
                catch (Exception) { return false; }
            }
            if (feed == null) { return false; }

            try
            {
                 // The parsed items are discarded; only whether Parse throws decides the result.
                 parser.Parse(feed);
            }
            catch (Exception) { return false; }
            return true;
        }
    }
}
