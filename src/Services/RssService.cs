/*
 * Keeps, for each section name, a cached list of articles in a MonkeyCache barrel and merges fresh
 * feed items into it. UpdateRssFeed reads the cached list first. Only when both hasNetworkAccess
 * and fromLocal are true does it fetch through IParserService. It then adds unseen items,
 * refreshes newer ones, sorts, trims to the article limit and writes the list back. In every other
 * case the list is returned without being saved.
 */
using MonkeyCache;
using NewsChannels.Models;
using NewsChannels.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace NewsChannels.Services
{
    public class RssService : IRssService
    {
        private readonly IParserService parserService;
        private readonly IBarrel barrel;

        public RssService(IParserService parserService, IBarrel barrel)
        {
            this.parserService = parserService;
            this.barrel = barrel;
        }

        public async Task<IEnumerable<RssModel>> UpdateRssFeed(string url, string sectionName, bool hasNetworkAccess, bool fromLocal)
        {
            // A section with no cache entry starts from an empty list, so the method never returns
            // null.
            List<RssModel> existingList = barrel.Get<List<RssModel>>(sectionName) ?? new List<RssModel>();
            // The maximum kept per section comes from the "articleLimite" preference, defaulting
            // to 60.
            int listLength = Preferences.Get("articleLimite", 60);

            if (hasNetworkAccess == true && fromLocal == true)
            {
                try
                {
                    var parsedList = await parserService.ParseString(url);
                    foreach (var rssSchema in parsedList)
                    {
                        // Items are matched by the cached Guid against the parser's InternalID, so
                        // an item whose id is already stored is never added twice.
                        RssModel exist = existingList.FirstOrDefault(e => e.Guid == rssSchema.InternalID);
                        if (exist == null)
                        {
                            existingList.Add(new RssModel()
                            {
                                Title = rssSchema.Title,
                                PubDate = rssSchema.PublishDate,
                                Link = rssSchema.FeedUrl,
                                Guid = rssSchema.InternalID,
                                Author = rssSchema.Author,
                                Thumbnail = string.IsNullOrWhiteSpace(rssSchema.ImageUrl) ? "noImageIcon.png" : rssSchema.ImageUrl,
                                Description = rssSchema.Summary
                            });
                        }
                        // Refresh happens only when the incoming date is strictly later; an equal
                        // or older date leaves the cached entry as it is.
                        if (exist != null && exist.PubDate < rssSchema.PublishDate)
                        {
                            exist.Title = rssSchema.Title;
                            exist.PubDate = rssSchema.PublishDate;
                            exist.Link = rssSchema.FeedUrl;
                            exist.Guid = rssSchema.InternalID;
                            exist.Author = rssSchema.Author;
                            // A blank image address falls back to the bundled "noImageIcon.png".
                            exist.Thumbnail = string.IsNullOrWhiteSpace(rssSchema.ImageUrl) ? "noImageIcon.png" : rssSchema.ImageUrl;
                            exist.Description = rssSchema.Summary;
                        }
                    }
                    // Sorting newest first means the trimming below drops the oldest articles.
                    existingList = existingList.OrderByDescending(e => e.PubDate).ToList();
                    if (existingList.Count > listLength)
                    {
                        // Removing from the end keeps the remaining indexes valid; with 65 items
                        // and a limit of 60, i runs from 64 down to 60, removing five and leaving
                        // indexes 0 to 59.
                        for (int i = existingList.Count - 1; i > listLength - 1; i--)
                        {
                            existingList.RemoveAt(i);
                        }
                    }
                    // The merged list is stored under the section name and expires after 30 days.
                    barrel.Add(sectionName, existingList, TimeSpan.FromDays(30));
                    return existingList;
                }
                catch (Exception) { }
            }
            // Reached when either flag is false or the update threw. In the second case any
            // changes already made in memory are returned but not written to the barrel.
            return existingList;
        }
    }
}
