/*
 * Picks which item of one region's playlist plays next, steps backwards, or finds an item by
 * Art-Net input, shortcut or GUID. The playlist is reloaded from ConfigManager at the start of
 * most calls. Two cursors persist between calls. The frequency cursor is used only by the timed
 * pass of GetNextItem. The sequential cursor is shared by the second pass of GetNextItem and by
 * GetPriorItem, GetByArtnet and GetByShortcut, so each of these continues from wherever the last
 * one stopped. GetAfterItem only reads that cursor, to preview what would follow.
 */
using System;
using System.Linq;

using IxriTo.XmlTypes;
using IxriTo.Enums;
using MibeFen.Config;

namespace CalraRa.Playlist
{
    class PlaylistManager
    {
        /// <summary>
        /// Region and playlist numbers are the key for every ConfigManager lookup in this class.
        /// </summary>
        int region;
        int playlist;
        /// <summary>
        /// Cached playlist, replaced on most calls. GetAfterItem and IsLastItem use whatever copy
        /// the last call left here.
        /// </summary>
        PlaylistData playlistData;
        /// <summary>
        /// Shared sequential cursor. It starts at -1 so the first forward step lands on index 0.
        /// </summary>
        int position;
        /// <summary>
        /// Separate cursor for the timed pass, so that pass rotates independently of normal
        /// sequential play.
        /// </summary>
        int positionPlaybackFrequency;

        public int Playlist { get => playlist; }
        public int Region { get => region; }
        public string FilesPath { get => playlistData.FilesPath; }

        public PlaylistManager(int region, int playlist)
        {
            this.region = region;
            this.playlist = playlist;
            this.playlistData = ConfigManager.Instance.GetPlaylistData (region, playlist, true);
            this.position = -1;
            this.positionPlaybackFrequency = -1;
        }

        /// <summary>
        /// Returns true when no active item follows the given one. A null item gives index -1, so
        /// the whole list is scanned. For example, with 5 items and the item at index 2, only
        /// indexes 3 and 4 are checked.
        /// </summary>
        public bool IsLastItem (PlaylistItem item, bool onlyInteractiveAutoPlay)
        {
            int i = -1;
            if (item != null)
            {
                i = this.playlistData.ItemIndex(item.GuidId);
            }
            for (int n = i+1; n < this.playlistData.Items.Count; n++)
            {
                if (this.playlistData.Items[n].IsNowActive (onlyInteractiveAutoPlay, false))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Two passes, each visiting every index at most once. The first returns a timed item
        /// (PlaybackFrequency &gt; 0) other than currGuid whose last play is old enough. Otherwise
        /// the second pass plays sequentially. Returns null when nothing is active.
        /// </summary>
        public PlaylistItem GetNextItem(string currGuid, bool onlyInteractiveAutoPlay = false)
        {
            this.playlistData = ConfigManager.Instance.GetPlaylistData(this.region, this.playlist, false);
            // When the region auto-adds files, items whose files are gone are dropped and new
            // directory files are added before choosing.
            if (ConfigManager.Instance.GetRegionData(this.Region).AutoAddFilesFromDirToPlaylist)
            {
                this.playlistData.RemoveNotExistedFilesFromPlaylist();
                this.playlistData.GetNewFilesFromDirectory();
            }

            if (this.playlistData.Items.Count == 0)
                return null;

            for (int i = 0; i < this.playlistData.Items.Count; i++)
            {
                this.positionPlaybackFrequency++;
                // Wraps the cursor. With 3 items, a cursor at 2 steps to 3, which is past the last
                // index, so it becomes 0.
                if (this.positionPlaybackFrequency > this.playlistData.Items.Count - 1)
                {
                    this.positionPlaybackFrequency = 0;
                }
                PlaylistItem item = this.playlistData.Items[this.positionPlaybackFrequency];
                if (!MibeFen.Utils.StringUtils.AreEqual(currGuid, item.GuidId))
                {
                    if (item.PlaybackFrequency > 0)
                    {
                        DateTime d = MibeFen.SQLite.SqlLite.Instance.GetDateOfLastPlay(item.GuidId);
                        // PlaybackFrequency is a minimum gap in seconds. With 600 and a last play
                        // 700 s ago, 700 >= 600, so the item is eligible.
                        if (DateTime.Now.Subtract(d).TotalSeconds >= item.PlaybackFrequency)
                        {
                            // The play count is loaded from SQLite just before the activity check.
                            item.numberOfPlays = MibeFen.SQLite.SqlLite.Instance.GetNumbersOfPlays(item.GuidId);
                            if (item.IsNowActive(onlyInteractiveAutoPlay, false))
                                return item;
                        }
                    }
                }
            }

            // If any untimed item exists, the sequential pass considers only untimed items. If
            // every item is timed, all items are considered, and the pass no longer skips
            // currGuid.
            bool withoutFreq = IsItemWithoutPlaybackFrequency();
            for (int i = 0; i < this.playlistData.Items.Count; i++)
            {
                this.position++;
                if (this.position > this.playlistData.Items.Count - 1)
                {
                    this.position = 0;
                }

                PlaylistItem item = this.playlistData.Items[this.position];
                if (item.PlaybackFrequency == 0 || !withoutFreq)
                {
                    item.numberOfPlays = MibeFen.SQLite.SqlLite.Instance.GetNumbersOfPlays(item.GuidId);
                    if (item.IsNowActive(onlyInteractiveAutoPlay, false))
                        return item;
                }
            }

            return null;
        }

        private bool IsItemWithoutPlaybackFrequency ()
        {
            for (int i = 0; i < this.playlistData.Items.Count; i++)
            {
                if (this.playlistData.Items[i].PlaybackFrequency == 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Steps the shared position backwards, wrapping to the last index (also when the list
        /// shrank below the position), and returns the first active item. The empty check sits
        /// inside the loop, which never runs on an empty list anyway.
        /// </summary>
        public PlaylistItem GetPriorItem(bool onlyInteractiveAutoPlay = false)
        {
            // Reloads the playlist and applies the same auto-add directory sync as GetNextItem
            // before stepping backwards.
            this.playlistData = ConfigManager.Instance.GetPlaylistData(this.region, this.playlist, false);
            if (ConfigManager.Instance.GetRegionData(this.Region).AutoAddFilesFromDirToPlaylist)
            {
                this.playlistData.RemoveNotExistedFilesFromPlaylist();
                this.playlistData.GetNewFilesFromDirectory();
            }

            for (int i = 0; i < this.playlistData.Items.Count; i++)
            {
                this.position--;
                if (this.position < 0 || this.position > this.playlistData.Items.Count - 1)
                {
                    this.position = this.playlistData.Items.Count-1;
                }

                if (this.playlistData.Items.Count == 0)
                    return null;

                PlaylistItem item = this.playlistData.Items[this.position];
                if (item.IsNowActive(onlyInteractiveAutoPlay, false))
                    return item;
            }
            return null;
        }

        /// <summary>
        /// Returns the next StartWhenReceivingPackage item whose universe matches and whose channel
        /// value is above 100. Channels are 1-based, so channel 1 reads DmxData[0], and channels outside 1..Length
        /// are ignored.
        /// </summary>
        public PlaylistItem GetByArtnet(MibeFen.ArtNet.DmxInPacket dmxin)
        {
            if (dmxin == null)
                return null;

            if (dmxin.DmxData == null)
                return null;

            // No directory sync here. It only reloads and scans, advancing the shared cursor.
            this.playlistData = ConfigManager.Instance.GetPlaylistData(this.region, this.playlist, false);

            for (int i = 0; i < this.playlistData.Items.Count; i++)
            {
                this.position++;
                if (this.position > this.playlistData.Items.Count - 1)
                {
                    this.position = 0;
                }

                if (this.playlistData.Items.Count == 0)
                    return null;

                PlaylistItem item = this.playlistData.Items[this.position];
                if (item.ArtnetSynchronizationType == ItemSynchronizationType.StartWhenReceivingPackage)
                {
                    // A channel of 5 reads DmxData[4]. A value of 101 triggers the item and 100
                    // does not.
                    if (item.ArtnetChannel > 0 && item.ArtnetChannel <= dmxin.DmxData.Length)
                    {
                        if (item.ArtnetUniverse == dmxin.Universe)
                        {
                            if (dmxin.DmxData[item.ArtnetChannel-1] > 100)
                            {
                                return item;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Matching trims and lowercases both sides, so " Ab " matches "ab". Eligibility uses
        /// IsNowActiveOrOnDemand rather than IsNowActive.
        /// </summary>
        public PlaylistItem GetByShortcut(string shortcut)
        {
            if (string.IsNullOrEmpty (shortcut))
                return null;

            this.playlistData = ConfigManager.Instance.GetPlaylistData(this.region, this.playlist, false);

            for (int i = 0; i < this.playlistData.Items.Count; i++)
            {
                this.position++;
                if (this.position > this.playlistData.Items.Count - 1)
                {
                    this.position = 0;
                }

                if (this.playlistData.Items.Count == 0)
                    return null;

                PlaylistItem item = this.playlistData.Items[this.position];
                if (item.IsNowActiveOrOnDemand())
                {
                    if (!string.IsNullOrEmpty(item.Shortcut))
                    {
                        if (item.Shortcut.Trim().ToLower().Equals(shortcut.Trim().ToLower()))
                            return item;
                    }
                }
            }
            return null;
        }



        /// <summary>
        /// Returns the first active item from index 0. Neither cursor is used or moved.
        /// </summary>
        public PlaylistItem GetMainItem()
        {
            this.playlistData = ConfigManager.Instance.GetPlaylistData(this.region, this.playlist, false);

            for (int i = 0; i < this.playlistData.Items.Count; i++)
            {
                if (this.playlistData.Items[i].IsNowActive (false, false))
                    return this.playlistData.Items[i];
            }
            return null;
        }

        public PlaylistItem GetItemByGuid (string guid)
        {
            this.playlistData = ConfigManager.Instance.GetPlaylistData(this.region, this.playlist, false);
            // Exact == comparison on the GUID, and null when absent. Other lookups use
            // StringUtils.AreEqual.
            return this.playlistData.Items.Where(n => n.GuidId == guid).FirstOrDefault();
        }

        /// <summary>
        /// An unknown GUID gives false. A known one is judged by IsNowActiveOrOnDemand.
        /// </summary>
        public bool IsNowActive (string guid)
        {
            this.playlistData = ConfigManager.Instance.GetPlaylistData(this.region, this.playlist, false);
            var item = this.playlistData.Items.Where(n => n.GuidId == guid).FirstOrDefault();
            if (item != null)
            {
                return item.IsNowActiveOrOnDemand();
            }
            return false;
        }

        /// <summary>
        /// Preview of the next active item. It steps a local copy of the cursor, so the shared
        /// position is unchanged. It reads the cached playlist without reloading.
        /// </summary>
        public PlaylistItem GetAfterItem()
        {
            int position = this.position;
            for (int i = 0; i < this.playlistData.Items.Count; i++)
            {
                position++;
                if (position > this.playlistData.Items.Count - 1)
                {
                    position = 0;
                }

                if (this.playlistData.Items.Count == 0)
                    return null;

                PlaylistItem item = this.playlistData.Items[position];
                if (item.IsNowActive(false, false))
                    return item;
            }
            return null;
        }
    }
}
