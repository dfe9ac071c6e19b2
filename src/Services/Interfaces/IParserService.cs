/*
 * Contract for parsing a feed URL into items, and for checking whether a URL serves a valid feed.
 */
using Microsoft.Toolkit.Parsers.Rss;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NewsChannels.Services.Interfaces
{
    public interface IParserService
    {
        Task<IEnumerable<RssSchema>> ParseString(string url);

        Task<bool> IsValideFeedUrl(string url);
    }
}
