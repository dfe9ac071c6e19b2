/*
 * Keeps lists of feed URLs and groups in a MonkeyCache barrel under string keys, and each write
 * sets a 30-day expiry. Default groups live under FeedGRoups and user-added feeds under
 * CustomFeedGroup. GetFeedGroups reseeds the defaults through ResetUrlsGroups when that entry is
 * missing or empty, then returns the defaults followed by the custom groups. AddFeed checks a URL
 * through the parser service before storing it, and UpdateGroup flips one entry's IsNotAdded flag
 * and writes the changed list back. No list is kept in fields, so each read and change goes
 * through the barrel.
 */
using MonkeyCache;
using Newtonsoft.Json;
using NewsChannels.Models;
using NewsChannels.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace NewsChannels.Services
{
    public class RssUrlsService : IRssUrlsService
    {
        /// <summary>
        /// Holds every list; each key below is read and written through it.
        /// </summary>
        private readonly IBarrel barrel;
        /// <summary>
        /// Used only by AddFeed, to validate a URL before it is stored.
        /// </summary>
        private readonly IParserService parserService;

        public RssUrlsService(IBarrel barrel, IParserService parserService)
        {
            this.barrel = barrel;
            this.parserService = parserService;
        }

        /// <summary>
        /// Stores a URL as a custom feed if the parser service accepts it, and returns that
        /// verdict. The first accepted URL creates a single expanded group named My feeds. Later
        /// ones are appended to the first stored group, so two accepted calls give one group with
        /// two entries. There is no duplicate check: adding the same URL twice stores it twice.
        /// </summary>
        public async Task<bool> AddFeed(string url, string sectionName)
        {
            // A missing entry becomes an empty list, so the Count test and the final write still
            // work on first use.
            var existingList = barrel.Get<List<UrlFeedGroupModel>>("CustomFeedGroup") ?? new List<UrlFeedGroupModel>();
            bool isValidated = await parserService.IsValideFeedUrl(url);

            if (isValidated)
            {
                // A new group is created only for an empty list. Otherwise the list holds at least
                // one group, so FirstOrDefault below does not return null.
                if (existingList.Count == 0)
                {
                    existingList.Add(
                        new UrlFeedGroupModel
                        {
                            Expanded = true,
                            GroupName = "My feeds",
                            RssUrlModels = new List<RssUrlModel>()
                            {
                                new RssUrlModel
                                {
                                    SectionName = sectionName,
                                    IsNotAdded = false,
                                    Url = url
                                }
                            }
                        }
                    );
                }
                else
                {
                    existingList.FirstOrDefault().RssUrlModels.Add(
                         new RssUrlModel
                         {
                             SectionName = sectionName,
                             IsNotAdded = false,
                             Url = url
                         });
                }
            }

            // This write runs whether or not the URL was valid. For an invalid URL it stores the
            // unchanged list (empty on first use) and restarts its 30-day expiry.
            barrel.Add<List<UrlFeedGroupModel>>("CustomFeedGroup", existingList, TimeSpan.FromDays(30));
            return isValidated;
        }

        /// <summary>
        /// Builds six fixed entries on every call, then appends the list stored under CustomFeed.
        /// The fixed entries keep IsNotAdded true and ItemsCount 0, and changes to the returned
        /// models are not saved.
        /// </summary>
        public IEnumerable<RssUrlModel> GetsUrls()
        {
            var rssFeeds = new List<RssUrlModel>
            {
                new RssUrlModel
                {
                    Url = "https://news.yahoo.com/rss",
                    SectionName = "News",
                    ImagePath = "newsIcon.png"
                },

                new RssUrlModel
                {
                    Url = "https://sports.yahoo.com/rss",
                    SectionName = "Sports",
                    ImagePath = "sportsIcon.png"
                },

                new RssUrlModel
                {
                    Url = "https://finance.yahoo.com/rss/",
                    SectionName = "Finance",
                    ImagePath = "financeIcon.png"
                },

                new RssUrlModel
                {
                    Url = "https://www.yahoo.com/movies/rss/",
                    SectionName = "Movies",
                    ImagePath = "moviesIcon.png"
                },

                new RssUrlModel
                {
                    Url = "https://www.yahoo.com/style/rss/",
                    SectionName = "Life Style",
                    ImagePath = "styleIcon.png"
                },

                new RssUrlModel
                {
                    Url = "https://www.yahoo.com/entertainment/rss/",
                    SectionName = "Entertainment",
                    ImagePath = "entertainmentIcon.png"
                }
            };

            // Null when nothing is stored under that key, and then the six fixed entries are
            // returned alone.
            var existingCustomLists = barrel.Get<List<RssUrlModel>>("CustomFeed") ?? new List<RssUrlModel>();
            rssFeeds.AddRange(existingCustomLists);
            return rssFeeds;
        }

        /// <summary>
        /// Empties both group keys, then stores five seeded groups under FeedGRoups. Custom groups
        /// are gone afterwards unless the caller saved and restores them, as GetFeedGroups does.
        /// </summary>
        public void ResetUrlsGroups()
        {
            // Both keys are cleared before the new write, so no earlier custom group survives a
            // reset.
            barrel.Empty("FeedGRoups");
            barrel.Empty("CustomFeedGroup");

            //adding feed groups with sample feeds
            var groups = new List<UrlFeedGroupModel>
            {
                new UrlFeedGroupModel
                {
                    // All five groups start expanded. Only this first group leaves LogoIcon unset;
                    // the other four share one icon name.
                    GroupName = "News",
                    Expanded = true,
                    RssUrlModels = new List<RssUrlModel>
                    {
                        new RssUrlModel
                        {
                            // Three of these four entries set IsNotAdded false and one keeps the
                            // default true, so seeded entries start in mixed states that
                            // UpdateGroup later flips.
                            Url = "https://news.yahoo.com/rss",
                            SectionName = "Yahoo News",
                            ImagePath = "newsIcon.png",
                            IsNotAdded = false,
                        },

                        new RssUrlModel
                        {
                            Url = "http://rss.cnn.com/rss/edition.rss",
                            SectionName = "CNN",
                            ImagePath = "",
                            IsNotAdded = false,
                        },

                        new RssUrlModel
                        {
                            Url = "http://rss.cnn.com/rss/edition_world.rss",
                            SectionName = "CNN World",
                            ImagePath = "",
                        },

                        new RssUrlModel
                        {
                            Url = "https://rss.nytimes.com/services/xml/rss/nyt/World.xml",
                            SectionName = "NY Times World",
                            ImagePath = "",
                            IsNotAdded = false,
                        },
                    }
                 },

                new UrlFeedGroupModel
                {
                    GroupName = "Sports",
                    LogoIcon = "cnnIcon.png",
                    Expanded = true,
                    RssUrlModels = new List<RssUrlModel>
                    {
                          new RssUrlModel
                        {
                            // Seven entries: the first three set IsNotAdded false and the last
                            // four keep the default true.
                            Url = "https://sports.yahoo.com/rss",
                            SectionName = "Yahoo Sports",
                            ImagePath = "sportsIcon.png",
                            IsNotAdded = false,
                        },

                         new RssUrlModel
                        {
                            Url = "http://rss.cnn.com/rss/edition_sport.rss",
                            SectionName = "CNN Sport",
                            ImagePath = "",
                            IsNotAdded = false,
                        },

                          new RssUrlModel
                        {
                            Url = "http://rss.cnn.com/rss/edition_football.rss",
                            SectionName = "CNN Football",
                            ImagePath = "",
                            IsNotAdded = false,
                        },
                           new RssUrlModel
                        {
                            Url = "http://rss.cnn.com/rss/edition_motorsport.rss",
                            SectionName = "CNN Moto",
                            ImagePath = ""
                        },
                         new RssUrlModel
                        {
                            Url = "http://feeds.bbci.co.uk/sport/football/rss.xml",
                            SectionName = "BBC Sports",
                            ImagePath = ""
                        },
                          new RssUrlModel
                        {
                            Url = "http://www.sportingnews.com/us/rss",
                            SectionName = "Sporting News",
                            ImagePath = ""
                        },
                            new RssUrlModel
                        {
                            Url = "https://www.skysports.com/rss/12040",
                            SectionName = "Skysports",
                            ImagePath = ""
                        }
                    }

                },

                new UrlFeedGroupModel
                {
                   GroupName = "Movies",
                    LogoIcon = "cnnIcon.png",
                    Expanded = true,
                    RssUrlModels = new List<RssUrlModel>
                    {
                        new RssUrlModel
                        {
                            // Four entries: the first three set IsNotAdded false and the last
                            // keeps true.
                            Url = "https://feeds.feedburner.com/cinemablendallthing",
                            SectionName = "Feedburner",
                            ImagePath = "",
                            IsNotAdded = false,
                        },
                        new RssUrlModel
                        {
                            Url = "https://www.comingsoon.net/feed",
                            SectionName = "Comingsoon",
                            ImagePath = "",
                            IsNotAdded = false,
                        },

                        new RssUrlModel
                        {
                            Url = "https://www.joblo.com/newsfeeds/rss.xml",
                            SectionName = "Joblo",
                            ImagePath = "",
                            IsNotAdded = false,
                        },
                        new RssUrlModel
                        {
                            Url = "https://www.yahoo.com/movies/rss/",
                            SectionName = "Yahoo movies",
                            ImagePath = "moviesIcon.png"
                        },
                    }

                },
                   new UrlFeedGroupModel
                {
                    GroupName = "Technologies",
                    LogoIcon = "cnnIcon.png",
                    Expanded = true,
                    RssUrlModels = new List<RssUrlModel>
                    {
                        new RssUrlModel
                        {
                            // All five entries keep IsNotAdded true. One SectionName ends with a
                            // space, and UpdateGroup must be given that exact string to match it.
                            Url = "http://feeds.arstechnica.com/arstechnica/technology-lab",
                            SectionName = "Arstechnica",
                            ImagePath = "",
                        },
                          new RssUrlModel
                        {
                            Url = "http://feeds.bbci.co.uk/news/technology/rss.xml",
                            SectionName = "BBC ",
                            ImagePath = "",
                        },

                            new RssUrlModel
                        {
                            Url = "https://rss.nytimes.com/services/xml/rss/nyt/Technology.xml",
                            SectionName = "NY Times",
                            ImagePath = "",
                        },

                              new RssUrlModel
                        {
                            Url = "http://feeds.washingtonpost.com/rss/business/technology",
                            SectionName = "Washington Post",
                            ImagePath = "",
                        },
                               new RssUrlModel
                        {
                            Url = "https://news.microsoft.com/feed/",
                            SectionName = "Microsoft News",
                            ImagePath = "",
                        },

                    }

                },

                    new UrlFeedGroupModel
                {
                   GroupName = "Life Style",
                    LogoIcon = "cnnIcon.png",
                    Expanded = true,
                    RssUrlModels = new List<RssUrlModel>
                    {
                        new RssUrlModel
                        {
                            // All four entries keep IsNotAdded true; one SectionName here also
                            // ends with a space.
                            Url = "https://www.pouted.com/feed/",
                            SectionName = "Pouted",
                            ImagePath = "",
                        },
                          new RssUrlModel
                        {
                            Url = "https://discover.luxury/feed/",
                            SectionName = "Discover ",
                            ImagePath = "",
                        },

                            new RssUrlModel
                        {
                            Url = "https://www.elle.com/rss/all.xml/",
                            SectionName = "Elle",
                            ImagePath = "",
                        },

                              new RssUrlModel
                        {
                            Url = "https://www.gq.com/feed/style/rss",
                            SectionName = "GQ",
                            ImagePath = "",
                        },
                    }

                }
            };

            // Stored with a 30-day expiry; the custom key stays empty after this call.
            barrel.Add("FeedGRoups", groups, TimeSpan.FromDays(30));
        }

        /// <summary>
        /// Returns the default groups followed by the custom groups. On first run, or after the
        /// cache has expired, the defaults are rebuilt first, and the custom groups are kept.
        /// </summary>
        public List<UrlFeedGroupModel> GetFeedGroups()
        {
            // Both lists are read before any reseed, because ResetUrlsGroups empties the custom
            // entry and the list read here is then the only copy.
            var existingUrls = barrel.Get<List<UrlFeedGroupModel>>("FeedGRoups") ?? new List<UrlFeedGroupModel>();
            var customGroups = barrel.Get<List<UrlFeedGroupModel>>("CustomFeedGroup") ?? new List<UrlFeedGroupModel>();
            // On first launch both reads give empty lists. The reseed then writes five groups, the
            // empty custom list is written back, and five groups are returned.
            if (existingUrls.Count == 0)
            {
                ResetUrlsGroups();
                // The reseed empties the custom groups too, so they are written back.
                barrel.Add("CustomFeedGroup", customGroups, TimeSpan.FromDays(30));
                // Read again so the returned list is the one just stored.
                existingUrls = barrel.Get<List<UrlFeedGroupModel>>("FeedGRoups");
            }
            // Custom groups are appended to the returned list only; the stored default entry is
            // not rewritten with them here.
            existingUrls.AddRange(customGroups);

            return existingUrls;
        }

        /// <summary>
        /// for check and uncheck the group children changed event
        /// </summary>
        public void UpdateGroup(string sectionName)
        {
            // Only the list holding the match is written back, except that the default list is
            // also written when no custom entry matches.
            var existingUrls = barrel.Get<List<UrlFeedGroupModel>>("FeedGRoups") ?? new List<UrlFeedGroupModel>();
            var customGroups = barrel.Get<List<UrlFeedGroupModel>>("CustomFeedGroup") ?? new List<UrlFeedGroupModel>();

            // check the value in custom urls first
            foreach (var singleCustomGroup in customGroups)
            {
                // Matching uses exact, case-sensitive SectionName equality and changes only the
                // first match. Custom groups are searched first, so a custom feed that shares a
                // name with a default entry shadows it.
                var ite = singleCustomGroup.RssUrlModels.FirstOrDefault(x => x.SectionName == sectionName);
                if (ite != null)
                {
                    // This toggles rather than sets, so two calls with the same name restore the
                    // original state.
                    ite.IsNotAdded = !ite.IsNotAdded;
                    barrel.Add("CustomFeedGroup", customGroups, TimeSpan.FromDays(30));
                    // Stops at the first custom match and leaves the defaults untouched.
                    return;
                }
            }

            foreach (var singleGroup in existingUrls)
            {
                var item = singleGroup.RssUrlModels.FirstOrDefault(x => x.SectionName == sectionName);
                if (item != null)
                {
                    item.IsNotAdded = !item.IsNotAdded;
                    // Stops after one change even if a later group holds the same name.
                    break;
                }
            }
            // Runs whether or not a match was found, so it also restarts the 30-day expiry. If
            // nothing was stored under FeedGRoups, an empty list is written.
            barrel.Add("FeedGRoups", existingUrls, TimeSpan.FromDays(30));
        }
    }
}
