using System;
using System.Collections.Generic;
using System.Linq;
using IxriTo.Enums;
using IxriTo.XmlTypes;

namespace CalraRa.Surface.Helpers
    {
    /// <summary>
    /// Back history of shown playlist items, used as a stack with the newest entry last.
    /// </summary>
    public class BackPlaylistItems
        {
        private List<PlaylistItem> backPlaylistItems = new List<PlaylistItem>();

        public int Count()
            {
            return backPlaylistItems.Count();
            }

        public bool HasItems()
            {
            return backPlaylistItems.Count() > 0;
            }

        public void Add(PlaylistItem playlistItem)
            {
            // Null items are dropped, so GetLast never returns a stored null.
            if (playlistItem != null)
                {
                backPlaylistItems.Add(playlistItem);
                }
            }

        public void Clear()
            {
            backPlaylistItems.Clear();
            }

        public bool IsLastSame(PlaylistItem playlistItem)
            {
            // Compares by reference, so an equal but separate item does not count as the same.
            return backPlaylistItems.Count() > 0 && backPlaylistItems[backPlaylistItems.Count() - 1] == playlistItem;
            }

        public PlaylistItem GetLast()
            {
            return backPlaylistItems.Count() > 0 ? backPlaylistItems[backPlaylistItems.Count() - 1] : null;
            }

        public void RemoveLast()
            {
            if (backPlaylistItems.Count() > 0) backPlaylistItems.RemoveAt(backPlaylistItems.Count() - 1);
            }

        /// <summary>
        /// Returns the next MENU_BUTTON after the current item when the last history entry is a
        /// carousel menu. Returns null with an empty history, with one button or fewer, or when the
        /// current item is not among its MENU_BUTTON buttons.
        /// </summary>
        public InteractiveButtonData GetNextIfCarousel(PlaylistItem currentPlaylistItem)
            {
            PlaylistItem backPlaylistItem = GetLast();

            if (backPlaylistItem == null) return null;

            // Carousel and CarouselLoop are the two carousel kinds; IsLastCarousel checks the same pair.
            if (backPlaylistItem.PlaylistItemType == PlaylistItemType.InteractiveMenu)
                {
                if (backPlaylistItem.PlaylistItemTypeParam == (int)ParamInteractiveMenu.Carousel || backPlaylistItem.PlaylistItemTypeParam == (int)ParamInteractiveMenu.CarouselLoop)
                    {
                    // Needs more than one button in total, though fewer than two MENU_BUTTON buttons may
                    // still be left after filtering.
                    if (backPlaylistItem.interactiveButtons != null && backPlaylistItem.interactiveButtons.Count() > 1)
                        {
                        var ib = backPlaylistItem.interactiveButtons.Where(n => n.ButtonType == IxriTo.Enums.InteractiveButtonType.MENU_BUTTON).ToList();

                        int idx = ib.FindIndex(n => n.PlaylistItemGuid == currentPlaylistItem.GuidId);
                        if (idx == -1) return null;

                        if (idx < ib.Count() - 1)
                            {
                            idx++;
                            }
                        else
                            {
                            // At the end of the list, Carousel stops and returns null, while
                            // CarouselLoop wraps back to the first MENU_BUTTON.
                            if (backPlaylistItem.PlaylistItemTypeParam == (int)ParamInteractiveMenu.Carousel) return null;

                            idx = 0;
                            }

                        return ib[idx];
                        }
                    }
                }

            return null;
            }

        public bool IsLastCarousel()
            {
            PlaylistItem backPlaylistItem = GetLast();

            if (backPlaylistItem != null)
                {
                if (backPlaylistItem.PlaylistItemType == PlaylistItemType.InteractiveMenu)
                    {
                    if (backPlaylistItem.PlaylistItemTypeParam == (int)ParamInteractiveMenu.Carousel || backPlaylistItem.PlaylistItemTypeParam == (int)ParamInteractiveMenu.CarouselLoop)
                        {
                        return true;
                        }
                    }
                }

            return false;
            }        
        }
    }
