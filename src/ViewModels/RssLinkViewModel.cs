/*
 * Represents one group in a grouped list. The collection itself holds the rows currently shown,
 * while RssUrlModels holds all feeds of the group. Setting Expanded to true copies RssUrlModels
 * into the collection and false empties it, so a collapsed header shows no rows. The header
 * properties raise their change notifications through the collection's own PropertyChanged event.
 */
using NewsChannels.Models;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace NewsChannels.ViewModels
{
    public class RssLinkViewModel : ObservableCollection<RssUrlModel>, INotifyPropertyChanged
    {

        private string groupName;

        public string GroupName
        {
            get
            {
                return groupName;
            }
            set
            {
                groupName = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(GroupName)));
            }
        }


        private string logoIcon;

        public string LogoIcon
        {
            get
            {
                return logoIcon;
            }
            set
            {
                logoIcon = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LogoIcon)));
            }
        }


        private bool isExpanded;

        public bool Expanded
        {
            get
            {
                return isExpanded;
            }
            set
            {
                isExpanded = value;

                // Collapsing removes every visible row but keeps RssUrlModels, so expanding again
                // restores them.
                if (!isExpanded)
                {
                    this.ClearItems();
                }
                else
                {
                    // Cleared before refilling so repeated expands do not duplicate rows; a group
                    // of 3 feeds expanded twice shows 3 rows, not 6.
                    this.ClearItems();
                    // With no RssUrlModels an expanded group simply shows no rows.
                    if (RssUrlModels != null)
                    {
                        foreach (var item in RssUrlModels)
                        {
                            this.Add(item);
                        }
                    }


                }
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Expanded)));
            }
        }

        private ObservableCollection<RssUrlModel> rssUrlModels;

        /// <summary>
        /// Setting this alone does not change the visible rows; Expanded must be set afterwards, as
        /// the object initializers in the page view models do, or UpdateItems used instead.
        /// </summary>
        public ObservableCollection<RssUrlModel> RssUrlModels
        {
            get
            {
                return rssUrlModels;
            }

            set
            {
                rssUrlModels = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RssUrlModels)));
                // Raised so bindings reread ItemsCount, although this setter does not change its
                // value.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ItemsCount)));
            }
        }


        private int itemsCount;

        public int ItemsCount
        {
            get
            {
                return itemsCount;
            }

            set
            {
                itemsCount = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ItemsCount)));
            }
        }

        /// <summary>
        /// Replaces the visible items whatever the value of Expanded, and RssUrlModels with them,
        /// so that expanding the group again shows the same feeds. Count then reflects the new
        /// items.
        /// </summary>
        public void UpdateItems(ObservableCollection<RssUrlModel> rssUrlModels)
        {
            this.RssUrlModels = rssUrlModels;
            this.ClearItems();
            foreach (var item in rssUrlModels)
            {
                this.Add(item);
            }
        }

    }
}
