/*
 * Runs playback for one screen region. A 250 ms DispatcherTimer polls the player surface, decides
 * whether the current playlist item has ended, and picks the next one from the region's
 * PlaylistManager. Every item change goes through ShowPlaylistItem: it logs the previous item's
 * play time, starts the new item, preloads the one after it and rebuilds the interactive menu and
 * position buttons. Interactive regions add home/back/carousel navigation and a screensaver loop
 * driven by the mouse, and keyboard shortcuts and Art-Net DMX packets can jump to chosen items.
 * The shared lastPlayTC tick drives static display time, screensaver idle time, microphone muting
 * and history durations.
 */
using FluentFTP;
using MibeFen.ArtNet;
using MibeFen.Config;
using MibeFen.Logging;
using MibeFen.SQLite;
using MibeFen.Utils;
using IxriTo.Enums;
using IxriTo.Utils;
using IxriTo.XmlTypes;
using IxriTo.XmlTypes.Layout;
using CalraRa.Playlist;
using CalraRa.Surface.Helpers;
using CalraRa.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace CalraRa.Surface
{
	public class SurfaceManager
	{
		/// <summary>
		/// Milliseconds since system start as a 64-bit value. Every time comparison in this class
		/// uses this clock.
		/// </summary>
		[DllImport("kernel32", EntryPoint = "GetTickCount64")]
		private static extern ulong GetTickCount64();

		/// <summary>
		/// Replaced from ConfigManager by RefreshRegionConfig and by every CheckPlaylistChanged
		/// call, so config edits reach the timer loop within one tick.
		/// </summary>
		private RegionData regionData;

		private PlaylistManager playlistManager;

		private PlaylistItem currentPlaylistItem;

		/// <summary>
		/// Navigation stack for interactive regions. It is cleared when the main item is shown and
		/// when looping starts an item.
		/// </summary>
		private BackPlaylistItems backPlaylistItems;

		private DispatcherTimer dispatcherTimer;

		private int region;

		/// <summary>
		/// Created only for region 1, and CheckMuting also checks for region 1, so other regions
		/// never touch the microphone.
		/// </summary>
		private MicrophoneUtils2 microphoneUtils;

		private SurfaceUC playerSurfaceUC;

		private InteractiveMenuHelper interactiveHelper;

		/// <summary>
		/// Holds the shortcut currently held down so that key repeat looks up the item only once.
		/// ShortcutKeyUp resets it.
		/// </summary>
		private string lastShortCut = "";

		private string DEBUG_MSG_NAME = "SurfaceManager";

		/// <summary>
		/// Set by UpdateInteractiveMenuShowing. It decides whether prev, next, like and dislike
		/// buttons are built.
		/// </summary>
		private bool menuIsShowed;

		/// <summary>
		/// Tick of the last item start or the last mouse movement. Static display time, screensaver
		/// idle, muting and history duration are all measured from it.
		/// </summary>
		private ulong lastPlayTC;

		/// <summary>
		/// Becomes true when idle looping starts an item. ShowPlaylistItem clears it, and a mouse
		/// click while it is set returns to the home screen.
		/// </summary>
		private bool screenSaverMode;

		/// <summary>
		/// Toggled by the Space shortcut. Only the static-item timing in IsFinished reads it, so
		/// items with a duration still end on their own.
		/// </summary>
		private bool LoopPause;

		/// <summary>
		/// Set by a power-mode change. The next SaveHistory call then skips one history entry and
		/// resets it.
		/// </summary>
		private bool DoNotSaveHistory;

		public SurfaceManager(int region, SurfaceUC playerSurfaceUC)
		{
			this.region = region;
			this.playerSurfaceUC = playerSurfaceUC;
			interactiveHelper = new InteractiveMenuHelper();
			backPlaylistItems = new BackPlaylistItems();
			HistoryManager.Instance.SetRegionPlayerStatus(region);
			if (region == 1)
			{
				microphoneUtils = new MicrophoneUtils2();
			}
			// Must come before GetRegionForPlaylist and the DefaultPlaylist read below, because
			// regionData is null until this call loads it.
			RefreshRegionConfig();
			RefreshSurfaceLayout();
			playlistManager = new PlaylistManager(GetRegionForPlaylist(), regionData.DefaultPlaylist);
			if (regionData.IsMainRegion())
			{
				// The main region publishes its playlist config. Other regions read
				// ConfigManager.GetMainRegionPlaylistForRegion in GetActivePlaylist.
				ConfigManager.Instance.SetMainRegionPlaylistConfigData(regionData.GetPlaylistsByNo(regionData.DefaultPlaylist));
			}
			playerSurfaceUC.MouseMove += MouseMove;
			playerSurfaceUC.MouseDown += MouseDown;
			// SystemEvents is static, so this subscription keeps a reference to this instance for
			// as long as it stays attached.
			Microsoft.Win32.SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
		}

		public bool Enabled()
		{
			return playerSurfaceUC.Visibility == Visibility.Visible;
		}

		public void RefreshRegionConfig()
		{
			regionData = ConfigManager.Instance.GetRegionData(region);
			playerSurfaceUC.RefreshRegionConfig();
			// The surface grid has a top menu row (0), a content row (1) and a bottom menu row
			// (2). The menu goes into one of the menu rows and the other is collapsed to zero
			// height.
			if (regionData.InteractiveMenuBottom)
			{
				Grid.SetRow(playerSurfaceUC.InteractiveMenu, 2);
				playerSurfaceUC.menuRowTop.Height = new GridLength(0.0);
			}
			else
			{
				Grid.SetRow(playerSurfaceUC.InteractiveMenu, 0);
				playerSurfaceUC.menuRowBottom.Height = new GridLength(0.0);
			}
			// With the menu on top, the canvas spans all three rows so the menu overlays the
			// content. Otherwise the canvas fills only the middle row.
			if (regionData.InteractiveMenuOnTop)
			{
				Grid.SetRow(playerSurfaceUC.canvas, 0);
				Grid.SetRowSpan(playerSurfaceUC.canvas, 3);
			}
			else
			{
				Grid.SetRow(playerSurfaceUC.canvas, 1);
				Grid.SetRowSpan(playerSurfaceUC.canvas, 1);
			}
			// Row heights are recomputed here because the new regionData may change the menu side,
			// visibility or button height.
			UpdateInteractiveMenuShowing();
		}

		private void UpdateInteractiveMenuShowing()
		{
			menuIsShowed = false;
			// Only interactive screens get a menu row. Every other region type collapses both menu
			// rows.
			switch (regionData.RegionType)
			{
				case RegionType.INTERACTIVE_SCREEN:
					{
						RowDefinition rowDefinition = playerSurfaceUC.menuRowTop;
						if (regionData.InteractiveMenuBottom)
						{
							rowDefinition = playerSurfaceUC.menuRowBottom;
							playerSurfaceUC.menuRowTop.Height = new GridLength(0.0);
						}
						else
						{
							playerSurfaceUC.menuRowBottom.Height = new GridLength(0.0);
						}
						TextSurfaceLayoutData textSurfaceLayoutData = ConfigManager.Instance.GetTextSurfaceLayoutData(region);
						// A region menu layout marked UseThisInsteadDefaults replaces the general
						// text layout. That matters here because its ButtonHeight sets the row
						// height.
						if (regionData.menuSurfaceLayoutData != null && regionData.menuSurfaceLayoutData.UseThisInsteadDefaults)
						{
							textSurfaceLayoutData = regionData.menuSurfaceLayoutData;
						}
						// An item's InteractiveMenuHide overrides the region's
						// InteractiveMenuShow. When it applies, menuIsShowed stays false.
						if (currentPlaylistItem != null && currentPlaylistItem.InteractiveMenuHide)
						{
							rowDefinition.Height = new GridLength(0.0);
						}
						else if (regionData.InteractiveMenuShow)
						{
							// The row is 10 px taller than a button. For example, ButtonHeight 60
							// gives a 70 px menu row.
							rowDefinition.Height = new GridLength(textSurfaceLayoutData.ButtonHeight + 10, GridUnitType.Pixel);
							menuIsShowed = true;
						}
						else
						{
							rowDefinition.Height = new GridLength(0.0);
						}
						break;
					}
				default:
					playerSurfaceUC.menuRowTop.Height = new GridLength(0.0);
					playerSurfaceUC.menuRowBottom.Height = new GridLength(0.0);
					break;
			}
		}

		/// <summary>
		/// A non-zero CommonSettingsRegion lets this region play another region's playlists. For
		/// example, region 3 with CommonSettingsRegion 1 returns 1. The null check covers calls
		/// made before any config is loaded.
		/// </summary>
		private int GetRegionForPlaylist()
		{
			if (regionData == null)
			{
				return region;
			}
			if (regionData.CommonSettingsRegion != 0)
			{
				return regionData.CommonSettingsRegion;
			}
			return region;
		}

		private bool CheckPlaylistChanged(bool currItemFinished)
		{
			// Reloading here on every tick is what brings config changes into the playback loop.
			regionData = ConfigManager.Instance.GetRegionData(region);
			bool isLastItem = playlistManager != null && playlistManager.IsLastItem(currentPlaylistItem, regionData.RegionType == RegionType.INTERACTIVE_SCREEN);
			int currPlaylistNo = ((playlistManager != null) ? playlistManager.Playlist : (-1));
			int activePlaylist = GetActivePlaylist(currItemFinished, isLastItem, currPlaylistNo);
			// The manager is rebuilt when the playlist source region or the active playlist
			// changes. IsFinished may treat a true result as the end of the current item.
			if (playlistManager == null || GetRegionForPlaylist() != playlistManager.Region || activePlaylist != playlistManager.Playlist)
			{
				playlistManager = new PlaylistManager(GetRegionForPlaylist(), activePlaylist);
				if (regionData.IsMainRegion())
				{
					ConfigManager.Instance.SetMainRegionPlaylistConfigData(regionData.GetPlaylistsByNo(activePlaylist));
				}
				LogWriter.Instance.Msg(region, DEBUG_MSG_NAME, "Playlist changed to: " + playlistManager.Playlist);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Picks the playlist to play from the candidates. It keeps the current one unless its last
		/// item just finished, then rotates to the next candidate that has active items. It falls
		/// back to the first candidate, and when there are none, to DefaultPlaylist.
		/// </summary>
		private int GetActivePlaylist(bool currItemFinished, bool isLastItemInCurrPlaylist, int currPlaylistNo)
		{
			int mainRegionPlaylist = 0;
			// A non-main region follows the main region when ConfigManager reports a playlist of 1
			// or more. Otherwise it uses its own currently active playlists.
			if (!regionData.IsMainRegion())
			{
				mainRegionPlaylist = ConfigManager.Instance.GetMainRegionPlaylistForRegion(regionData.Region);
			}
			List<int> list = new List<int>();
			if (mainRegionPlaylist < 1)
			{
				list = regionData.GetNowActivePlaylists();
			}
			else
			{
				list.Add(mainRegionPlaylist);
			}
			if ((!currItemFinished || !isLastItemInCurrPlaylist) && list.Any((int x) => x == currPlaylistNo))
			{
				return currPlaylistNo;
			}
			if (currItemFinished && isLastItemInCurrPlaylist && list.Any((int x) => x == currPlaylistNo))
			{
				// Example: list [2,5,7], current 5. The index steps 2→7, then wraps 0→2, then 1→5,
				// so the current playlist is tried last. If none has active items, list[0] = 2 is
				// returned.
				int index = list.FindIndex((int x) => x == currPlaylistNo);
				for (int i = 0; i < list.Count; i++)
				{
					index++;
					if (index > list.Count - 1)
					{
						index = 0;
					}
					int playlistNo = list[index];
					if (ConfigManager.Instance.GetPlaylistData(GetRegionForPlaylist(), playlistNo, true).HasActiveItems(regionData.RegionType == RegionType.INTERACTIVE_SCREEN))
					{
						return playlistNo;
					}
				}
			}
			if (list.Count > 0)
			{
				return list[0];
			}
			return regionData.DefaultPlaylist;
		}

		public void Screenshot()
		{
			try
			{
				string contentPath = ConfigManager.Instance.GetContentPath();
				// Files go into the content folder as screenshot{region}.png and
				// screenshot_cam{region}.png. Any exception is swallowed, and if the first capture
				// throws, the camera snapshot is not attempted.
				string fileName = FtpExtensions.EnsurePostfix(contentPath, "\\") + "screenshot" + region + ".png";
				GraphicUtils.ScreenshotToPng(playerSurfaceUC, fileName, (int)playerSurfaceUC.ActualWidth, (int)playerSurfaceUC.ActualHeight, 0);
				string cameraFileName = FtpExtensions.EnsurePostfix(contentPath, "\\") + "screenshot_cam" + region + ".png";
				playerSurfaceUC.CameraSnapshot(cameraFileName);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Applies the region's part of the current layout (colour, margins, menu); an item with its
		/// own layout keeps it.
		/// </summary>
		public void RefreshSurfaceLayout()
		{
			playerSurfaceUC.RefreshRegionLayout();
			if (currentPlaylistItem != null && currentPlaylistItem.textSurfaceLayoutData.UseThisInsteadDefaults)
			{
				playerSurfaceUC.RefreshRegionLayout(currentPlaylistItem.textSurfaceLayoutData);
			}
		}

		public void Start()
		{
			LogWriter.Instance.Msg(region, DEBUG_MSG_NAME, "Start");
			// The timer is created once and reused, so calling Start again only resumes it.
			// DispatcherTimer ticks on the UI thread, which lets the handlers touch the surface
			// directly.
			if (dispatcherTimer == null)
			{
				dispatcherTimer = new DispatcherTimer();
				dispatcherTimer.Tick += dispatcherTimer_Tick;
				dispatcherTimer.Interval = TimeSpan.FromMilliseconds(250.0);
			}
			dispatcherTimer.Start();
		}

		public void Stop()
		{
			LogWriter.Instance.Msg(region, DEBUG_MSG_NAME, "Stop");
			// Stops the surface before the timer, so no tick runs against a half-stopped surface.
			playerSurfaceUC.StopPlaying();
			if (dispatcherTimer != null)
			{
				dispatcherTimer.Stop();
			}
			// A null current item makes the next interactive-region tick start again from the home
			// screen.
			currentPlaylistItem = null;
		}

		private bool IsFinished(ulong currentTC)
		{
			// The checks run in order: no surface in use, then an error, then the surface's own
			// duration, then static display time. The first match ends the item.
			bool finished = false;
			if (!playerSurfaceUC.HasSurfaceInUse())
			{
				finished = true;
			}
			if (!finished && playerSurfaceUC.HasError())
			{
				LogWriter.Instance.Msg(region, DEBUG_MSG_NAME, "IsFinished TRUE - HasError");
				finished = true;
			}
			if (!finished)
			{
				if (playerSurfaceUC.HasDuration())
				{
					if (playerSurfaceUC.IsFinished(lastPlayTC, currentTC))
					{
						LogWriter.Instance.Msg(region, DEBUG_MSG_NAME, "IsFinished TRUE - HasDuration && IsFinished");
						finished = true;
					}
				}
				else
				{
					int displayTimeSec = regionData.DefaultStaticDisplayTimeSec;
					string textToRead = "";
					if (currentPlaylistItem != null)
					{
						if (currentPlaylistItem.StaticDisplayTimeSec > 0)
						{
							displayTimeSec = currentPlaylistItem.StaticDisplayTimeSec;
						}
						textToRead = currentPlaylistItem.GuidId;
					}
					// Display time is at least 1 second. For example, an item time of 0 and a
					// region default of 0 give 1 s.
					if (displayTimeSec < 1)
					{
						displayTimeSec = 1;
					}
					// A static item ends when its display time has passed, when the playlist's
					// copy of it differs, or when it is no longer active. It also waits until
					// speech for its GuidId has completed, and LoopPause holds it on screen.
					// Example: displayTimeSec = 8 ends it once the tick is more than 8000 ms past lastPlayTC.
					if (!LoopPause && ((lastPlayTC + Convert.ToUInt64(displayTimeSec * 1000) < currentTC) || currentPlaylistItem.IsDifferent(playlistManager.GetItemByGuid(currentPlaylistItem.GuidId), false) || !playlistManager.IsNowActive(currentPlaylistItem.GuidId)) && SpeechSynthesis.Instance.Completed(textToRead))
					{
						finished = true;
					}
				}
			}
			// With DoNotBreakPlayingWhenPlaylistChanged, a playlist change is looked for only
			// after the item ends, so it plays out. Otherwise a change found on any tick cuts the
			// item short.
			if (regionData.DoNotBreakPlayingWhenPlaylistChanged)
			{
				if (finished)
				{
					CheckPlaylistChanged(finished);
				}
			}
			else if (CheckPlaylistChanged(finished))
			{
				finished = true;
			}
			return finished;
		}

		private void dispatcherTimer_Tick(object sender, EventArgs e)
		{
			ulong tickCount = GetTickCount64();
			// Keeps lastPlayTC from running ahead of the current tick. This keeps the elapsed-time
			// comparisons and the unsigned subtraction in SaveHistory from stalling or wrapping.
			if (tickCount < lastPlayTC)
			{
				lastPlayTC = tickCount;
			}
			switch (regionData.RegionType)
			{
				case RegionType.INTERACTIVE_SCREEN:
					{
						// An interactive region with no current item, for example after Stop,
						// starts from the main item.
						if (currentPlaylistItem == null)
						{
							ShowHomeScreen(null, null);
						}
						if (!IsFinished(tickCount))
						{
							break;
						}
						// In interactive regions an ended item first follows an auto-go-to next button,
						// then a carousel or back step. It loops only after
						// InteractiveScreensaverSec of inactivity, which enters screensaver mode.
						if (!screenSaverMode)
						{
							InteractiveButtonData nextButtonData = currentPlaylistItem.GetNextButtonData();
							if (nextButtonData != null && nextButtonData.AutoGoTo)
							{
								ButtonClicked(nextButtonData, addToBack: false);
							}
							else if (backPlaylistItems.HasItems())
							{
								InteractiveButtonData nextIfCarousel = backPlaylistItems.GetNextIfCarousel(currentPlaylistItem);
								if (nextIfCarousel != null)
								{
									ButtonClicked(nextIfCarousel, addToBack: false);
								}
								else
								{
									ShowPrevScreen(null, null);
								}
							}
							else if (regionData.InteractiveScreensaverSec > 0 && lastPlayTC + Convert.ToUInt64(regionData.InteractiveScreensaverSec * 1000) < tickCount)
							{
								if (PlayingInLoopGetNext())
								{
									screenSaverMode = true;
								}
								else
								{
									// With nothing new to show, the idle timer restarts, so the
									// next attempt waits another full screensaver period.
									lastPlayTC = tickCount;
								}
							}
						}
						else if (!PlayingInLoopGetNext())
						{
							lastPlayTC = tickCount;
						}
						break;
					}
				default:
					// Non-interactive regions simply advance to the next playlist item whenever
					// the current one ends.
					if (IsFinished(tickCount))
					{
						PlayingInLoopGetNext();
					}
					break;
			}
			// Muting is checked only within 5 s of lastPlayTC. For example, lastPlayTC 10000 means
			// checks stop after tick 15000.
			if (lastPlayTC + 5000 > tickCount)
			{
				CheckMuting(tickCount);
			}
		}

		private void PlayingInLoopPause()
		{
			LoopPause = !LoopPause;
		}

		private bool PlayingInLoopGetNext()
		{
			if (playlistManager == null)
			{
				return false;
			}
			string currentItemGuid = ((currentPlaylistItem != null) ? currentPlaylistItem.GuidId : "");
			// An empty GUID is passed when nothing is playing. The method returns true only when
			// PlayItem actually started something new.
			PlaylistItem nextItem = playlistManager.GetNextItem(currentItemGuid, regionData.RegionType == RegionType.INTERACTIVE_SCREEN);
			if (nextItem != null && PlayItem(nextItem))
			{
				return true;
			}
			return false;
		}

		private bool PlayingInLoopGetPrior()
		{
			if (playlistManager == null)
			{
				return false;
			}
			PlaylistItem priorItem = playlistManager.GetPriorItem(regionData.RegionType == RegionType.INTERACTIVE_SCREEN);
			// A null prior item reaches PlayItem, where ShowPlaylistItem rejects it and PlayItem
			// falls into its failure branch.
			return PlayItem(priorItem);
		}

		private bool GetByArtnet(DmxInPacket dmxin)
		{
			if (playlistManager == null)
			{
				return false;
			}
			PlaylistItem byArtnet = playlistManager.GetByArtnet(dmxin);
			// A packet that maps to the item already playing is ignored, so repeated DMX frames do
			// not restart it.
			if (byArtnet == currentPlaylistItem)
			{
				return false;
			}
			if (byArtnet == null)
			{
				return false;
			}
			return PlayItem(byArtnet);
		}

		private bool GetByShortcut(string shortcut)
		{
			if (playlistManager == null)
			{
				return false;
			}
			// There is no same-item check here. An unchanged static item is caught by PlayItem's
			// early return instead.
			PlaylistItem byShortcut = playlistManager.GetByShortcut(shortcut);
			if (byShortcut == null)
			{
				return false;
			}
			return PlayItem(byShortcut);
		}

		private void SystemEvents_PowerModeChanged(object s, Microsoft.Win32.PowerModeChangedEventArgs e)
		{
			LogWriter.Instance.Msg(region, DEBUG_MSG_NAME, "SystemEvents_PowerModeChanged " + e.Mode);
			// The next history entry is dropped. Its duration would otherwise span the power
			// transition.
			DoNotSaveHistory = true;
		}

		private bool PlayItem(PlaylistItem playlistItem)
		{
			// Replaying the same unchanged static item does not reload it. Only the timer and the
			// watchdog are refreshed, and false tells the caller nothing new started. RSS and
			// edu items count as changed once their time is up, so they show their next entry.
			if (playlistItem != null && currentPlaylistItem != null && playlistItem.GuidId == currentPlaylistItem.GuidId && !playlistItem.IsDifferent(currentPlaylistItem, isTimeEnd: true) && !playerSurfaceUC.HasDuration() && !playerSurfaceUC.HasError() && playerSurfaceUC.IsStatic())
			{
				lastPlayTC = GetTickCount64();
				Watchdog.Instance.Heartbeat();
				return false;
			}
			bool result = false;
			// Interactive regions keep their current layout. Other regions apply the item's own
			// layout when it has one, or the region defaults otherwise.
			if (regionData.RegionType == RegionType.INTERACTIVE_SCREEN)
			{
				// In interactive regions, an item reached by looping starts a fresh navigation, so the
				// back stack is cleared.
				if (ShowPlaylistItem(playlistItem, prepareAfterItem: true, addToBackItems: false))
				{
					backPlaylistItems.Clear();
					InteractiveUpdateMenuButtons();
					result = true;
				}
			}
			else if (ShowPlaylistItem(playlistItem, prepareAfterItem: true, addToBackItems: false))
			{
				if (playlistItem.textSurfaceLayoutData.UseThisInsteadDefaults)
				{
					playerSurfaceUC.RefreshRegionLayout(playlistItem.textSurfaceLayoutData);
				}
				else
				{
					playerSurfaceUC.RefreshRegionLayout();
				}
				result = true;
			}
			else
			{
				// If no item could be shown (a null item), a non-interactive region clears the
				// surface and reports the playlist with no item.
				currentPlaylistItem = null;
				playerSurfaceUC.ClearScreen();
				HistoryManager.Instance.SetRegionPlayerStatus(region, playlistManager.Playlist);
			}
			return result;
		}

		private bool ShowPlaylistItem(PlaylistItem playlistItem, bool prepareAfterItem, bool addToBackItems, bool canSpeak = true)
		{
			// Must run before lastPlayTC is reset below, because the previous item's duration is
			// measured from it.
			SaveHistory();
			if (playlistItem != null)
			{
				LogWriter.Instance.Msg(region, DEBUG_MSG_NAME, "Show new item: " + playlistItem.FileName + " / " + playlistItem.Title);
				screenSaverMode = false;
				if (currentPlaylistItem != null)
				{
					// selectedIndex is the position, among MENU_BUTTON buttons only, of the button
					// leading back to the previous item. It is -1 when no button does.
					playlistItem.selectedIndex = playlistItem.interactiveButtons.Where((InteractiveButtonData n) => n.ButtonType == InteractiveButtonType.MENU_BUTTON).ToList().FindIndex((InteractiveButtonData n) => n.PlaylistItemGuid == currentPlaylistItem.GuidId);
				}
				SpeechSynthesis.Instance.CancelSpeak();
				// Back-stack rules: showing the main item empties the stack, and moving to the
				// item on top of the stack pops it as a back step. Otherwise the item being left
				// is pushed, but only when the caller asks for that.
				if (playlistManager.GetMainItem() == playlistItem)
				{
					backPlaylistItems.Clear();
				}
				else if (backPlaylistItems.IsLastSame(playlistItem))
				{
					backPlaylistItems.RemoveLast();
				}
				else if (addToBackItems && currentPlaylistItem != null)
				{
					backPlaylistItems.Add(currentPlaylistItem);
				}
				if (playlistItem.ArtnetSynchronizationType == ItemSynchronizationType.SendSyncOnItemLaunch)
				{
					// Art-Net sync sends the value 255 on the item's configured universe and
					// channel when the item launches.
					ArtNetEngine.Instance.SendDMX((short)playlistItem.ArtnetUniverse, (short)playlistItem.ArtnetChannel, byte.MaxValue);
				}
				bool played = playerSurfaceUC.Play(playlistItem, playlistManager.FilesPath, regionData.DefaultStaticDisplayTimeSec);
				// currentPlaylistItem is set even when Play fails. In that case lastPlayTC keeps
				// the previous start time.
				currentPlaylistItem = playlistItem;
				if (played)
				{
					string itemShowSoundFile = ConfigManager.Instance.GetItemShowSoundFile(region);
					if (!string.IsNullOrEmpty(itemShowSoundFile))
					{
						SpeechSynthesis.Instance.PlayWav(itemShowSoundFile);
					}
					if (canSpeak)
					{
						// Not awaited. Speech starts about 500 ms later, and the delay's
						// continuation returns to the UI thread.
						DelaySpeak();
					}
					lastPlayTC = GetTickCount64();
				}
				if (prepareAfterItem)
				{
					PlaylistItem afterItem = playlistManager.GetAfterItem();
					// Preloads the following item unless it is the same item, which would
					// otherwise be prepared on top of itself.
					if (afterItem != null && afterItem.GuidId != playlistItem.GuidId)
					{
						playerSurfaceUC.PrepareNextIfNeeded(afterItem, playlistManager.FilesPath, regionData.DefaultStaticDisplayTimeSec);
					}
				}
				HistoryManager.Instance.SetRegionPlayerStatus(region, playlistManager.Playlist, playlistItem);
				// The menu, its buttons and the position buttons are rebuilt only after
				// currentPlaylistItem is assigned, because all three read it.
				UpdateInteractiveMenuShowing();
				InteractiveUpdateMenuButtons();
				CreatePositionInteractiveButtons();
				return true;
			}
			return false;
		}

		private void SaveHistory()
		{
			if (currentPlaylistItem != null && !DoNotSaveHistory)
			{
				int playlistNo = ((playlistManager != null) ? playlistManager.Playlist : (-1));
				// Example: lastPlayTC 100000 and now 112500 give 12 s. Anything under one second
				// is not logged, but the watchdog heartbeat still runs.
				int durationSec = (int)((GetTickCount64() - lastPlayTC) / 1000);
				if (durationSec > 0)
				{
					SqlLite.Instance.LogItemHistory(DateTime.Now, durationSec, region, playlistNo, currentPlaylistItem.GuidId, currentPlaylistItem.FileName, currentPlaylistItem.ItemName, currentPlaylistItem.ToString());
				}
				Watchdog.Instance.Heartbeat();
			}
			// Reset on every call, so a power-mode change suppresses exactly one history entry.
			DoNotSaveHistory = false;
		}

		private async Task DelaySpeak()
		{
			await Task.Delay(500);
			// Speak reads currentPlaylistItem after the delay, so it speaks whichever item is
			// current at that moment.
			Speak();
		}

		private void Speak()
		{
			if (currentPlaylistItem != null && !regionData.SpeechMute)
			{
				// Volume is the region's volume plus the item's offset. For example, 80 + (-20)
				// gives 60. The item GUID is passed with the text, and IsFinished later waits on
				// it through SpeechSynthesis.Completed.
				SpeechSynthesis.Instance.Speak(TextMarkupUtil.ReplaceText(currentPlaylistItem.TextToRead, ConfigManager.Instance.GetGeneralConfigData().HoursShift, playerSurfaceUC.GetSpeechText()), currentPlaylistItem.GuidId, regionData.SpeechRate, regionData.SpeechVoice, regionData.SpeechVolume + currentPlaylistItem.SpeechVolume);
			}
		}

		private void CheckMuting(ulong currentTC)
		{
			// The microphone is muted while the surface plays audio and unmuted when it has none.
			// Unmuting waits until 1 s after lastPlayTC so a new item has time to start its audio.
			if (ConfigManager.Instance.GetGeneralConfigData().MicrophoneWhenNoAudio && microphoneUtils != null && region == 1)
			{
				bool hasAudio = playerSurfaceUC.HasAudio();
				if (!hasAudio && lastPlayTC + 1000 < currentTC)
				{
					SetMuteIfHasAudio(hasAudio);
				}
				if (hasAudio)
				{
					SetMuteIfHasAudio(hasAudio);
				}
			}
		}

		private void SetMuteIfHasAudio(bool hasAudio)
		{
			// Mute is called only when the state has to change. IsMuted returns 1 for muted and 0
			// for unmuted, so any other value also triggers a call.
			if (hasAudio && microphoneUtils.IsMuted() != 1)
			{
				microphoneUtils.Mute(hasAudio);
			}
			else if (!hasAudio && microphoneUtils.IsMuted() != 0)
			{
				microphoneUtils.Mute(hasAudio);
			}
		}

		private void CreatePositionInteractiveButtons()
		{
			if (currentPlaylistItem != null)
			{
				// Position buttons use the item's own layout or the general region layout, never
				// the menu layout.
				TextSurfaceLayoutData layoutSettings = ConfigManager.Instance.GetTextSurfaceLayoutData(region);
				if (currentPlaylistItem.textSurfaceLayoutData != null && currentPlaylistItem.textSurfaceLayoutData.UseThisInsteadDefaults)
				{
					layoutSettings = currentPlaylistItem.textSurfaceLayoutData;
				}
				// Only POSITION_BUTTON entries go on the canvas. MENU_BUTTON entries are handled
				// through selectedIndex in ShowPlaylistItem.
				List<InteractiveButtonData> positionButtons = currentPlaylistItem.interactiveButtons.FindAll((InteractiveButtonData n) => n.ButtonType == InteractiveButtonType.POSITION_BUTTON);
				interactiveHelper.PreparePositionButtons(playerSurfaceUC.canvas, positionButtons, layoutSettings, region);
			}
		}

		private void InteractiveUpdateMenuButtons()
		{
			try
			{
				TextSurfaceLayoutData textSurfaceLayoutData = ConfigManager.Instance.GetTextSurfaceLayoutData(region);
				if (regionData != null && regionData.menuSurfaceLayoutData != null && regionData.menuSurfaceLayoutData.UseThisInsteadDefaults)
				{
					textSurfaceLayoutData = regionData.menuSurfaceLayoutData;
				}
				List<InteractiveButtonData> list = new List<InteractiveButtonData>();
				bool showHomeButton = true;
				// On the main item there is no home button, and the back stack is emptied there as
				// well.
				if (playlistManager != null && playlistManager.GetMainItem() == currentPlaylistItem)
				{
					backPlaylistItems.Clear();
					showHomeButton = false;
				}
				if (showHomeButton)
				{
					InteractiveButtonData buttonData = interactiveHelper.GetButtonData(InteractiveButtonType.HOME_BUTTON, null, regionData, textSurfaceLayoutData);
					buttonData.MarginX = 0;
					buttonData.MarginY = 0;
					buttonData.PlaylistItemGuid = playlistManager.GetMainItem().GuidId;
					list.Add(buttonData);
				}
				if (menuIsShowed)
				{
					if (backPlaylistItems.HasItems())
					{
						list.Add(interactiveHelper.GetButtonData(InteractiveButtonType.PREV_BUTTON, null, regionData, textSurfaceLayoutData, backPlaylistItems.GetLast().GuidId, 1));
					}
					if (currentPlaylistItem != null)
					{
						// An explicit next button with a target GUID wins. Otherwise a carousel
						// step is turned into a NEXT_BUTTON copy with its image cleared.
						if (currentPlaylistItem.GetNextButtonData() != null && !string.IsNullOrEmpty(currentPlaylistItem.GetNextButtonData().PlaylistItemGuid))
						{
							list.Add(interactiveHelper.GetButtonData(InteractiveButtonType.NEXT_BUTTON, currentPlaylistItem.GetNextButtonData(), regionData, textSurfaceLayoutData, currentPlaylistItem.GetNextButtonData().PlaylistItemGuid, 2));
						}
						else
						{
							InteractiveButtonData nextIfCarousel = backPlaylistItems.GetNextIfCarousel(currentPlaylistItem);
							if (nextIfCarousel != null)
							{
								InteractiveButtonData nextButtonData = new InteractiveButtonData();
								nextButtonData.Copy(nextIfCarousel);
								nextButtonData.Image = "";
								nextButtonData.ButtonType = InteractiveButtonType.NEXT_BUTTON;
								list.Add(interactiveHelper.GetButtonData(InteractiveButtonType.NEXT_BUTTON, nextButtonData, regionData, textSurfaceLayoutData, nextButtonData.PlaylistItemGuid, 2));
							}
						}
						InteractiveButtonData likeButtonData = interactiveHelper.GetButtonData(InteractiveButtonType.LIKE_BUTTON, null, regionData, textSurfaceLayoutData, "", 4);
						// The helper may return null for like and dislike, in which case that
						// button is left out.
						if (likeButtonData != null)
						{
							list.Add(likeButtonData);
						}
						InteractiveButtonData dislikeButtonData = interactiveHelper.GetButtonData(InteractiveButtonType.DISLIKE_BUTTON, null, regionData, textSurfaceLayoutData, "", 5);
						if (dislikeButtonData != null)
						{
							list.Add(dislikeButtonData);
						}
					}
				}
				playerSurfaceUC.InteractiveMenu.RefreshButtons(list, textSurfaceLayoutData, region);
			}
			catch (Exception e)
			{
				LogWriter.Instance.ExceptionLog(DEBUG_MSG_NAME, e);
			}
		}

		private void HideAnimation(Border border)
		{
			DoubleAnimation doubleAnimation = new DoubleAnimation();
			doubleAnimation.From = 1.0;
			doubleAnimation.To = 0.0;
			// HoldEnd keeps the final opacity after the 500 ms fade. Any later value set directly
			// on the property stays hidden until the animation is replaced.
			doubleAnimation.FillBehavior = FillBehavior.HoldEnd;
			doubleAnimation.Duration = TimeSpan.FromMilliseconds(500.0);
			border.BeginAnimation(UIElement.OpacityProperty, doubleAnimation);
		}

		private void ShowAnimation(Border border)
		{
			DoubleAnimation doubleAnimation = new DoubleAnimation();
			doubleAnimation.From = 0.0;
			doubleAnimation.To = 1.0;
			doubleAnimation.FillBehavior = FillBehavior.HoldEnd;
			doubleAnimation.Duration = TimeSpan.FromMilliseconds(500.0);
			border.BeginAnimation(UIElement.OpacityProperty, doubleAnimation);
		}

		/// <summary>
		/// Has a mouse-handler signature but is also called directly with nulls. It skips the
		/// preload step and does not add to the back stack.
		/// </summary>
		private void ShowHomeScreen(object sender, MouseEventArgs e)
		{
			if (playlistManager != null)
			{
				ShowPlaylistItem(playlistManager.GetMainItem(), prepareAfterItem: false, addToBackItems: false);
			}
		}

		private void ShowPrevScreen(object sender, MouseEventArgs e)
		{
			if (backPlaylistItems.HasItems())
			{
				// Goes to the top of the back stack. ShowPlaylistItem pops that entry through
				// IsLastSame, and the item is not read aloud again.
				ShowPlaylistItem(backPlaylistItems.GetLast(), prepareAfterItem: false, addToBackItems: false, canSpeak: false);
			}
		}

		public void ButtonGoDeepClicked(InteractiveButtonData buttonData)
		{
			// When the top back entry is a carousel, the current item is not pushed, so stepping
			// through a carousel does not pile up back entries.
			ButtonClicked(buttonData, !backPlaylistItems.IsLastCarousel());
		}

		private void ButtonClicked(InteractiveButtonData buttonData, bool addToBack)
		{
			if (playlistManager == null || buttonData == null)
			{
				return;
			}
			InteractiveButtonType buttonType = buttonData.ButtonType;
			// Like and dislike only record a vote for the current item and do not navigate.
			if (buttonType == InteractiveButtonType.LIKE_BUTTON || buttonType == InteractiveButtonType.DISLIKE_BUTTON)
			{
				int playlist = playlistManager?.Playlist ?? (-1);
				SqlLite.Instance.LogItemLike(region, playlist, currentPlaylistItem.GuidId, buttonData.ButtonType == InteractiveButtonType.LIKE_BUTTON);
				return;
			}
			// An unknown GUID yields a null item. ShowPlaylistItem then leaves the current item
			// unchanged.
			PlaylistItem itemByGuid = playlistManager.GetItemByGuid(buttonData.PlaylistItemGuid);
			// Items reached through PREV_BUTTON are not read aloud again.
			ShowPlaylistItem(itemByGuid, prepareAfterItem: false, addToBack, buttonData.ButtonType != InteractiveButtonType.PREV_BUTTON);
		}

		private void MouseMove(object sender, MouseEventArgs e)
		{
			// Mouse movement keeps the screensaver from starting, but once screensaver mode is on
			// it no longer resets the idle time.
			if (regionData.RegionType == RegionType.INTERACTIVE_SCREEN && !screenSaverMode)
			{
				lastPlayTC = GetTickCount64();
			}
		}

		private void MouseDown(object sender, MouseEventArgs e)
		{
			// In screensaver mode a click returns to the home screen, which also ends screensaver
			// mode.
			if (regionData.RegionType == RegionType.INTERACTIVE_SCREEN && screenSaverMode)
			{
				ShowHomeScreen(null, null);
			}
		}

		public void ShortcutKeyDown(object sender, KeyEventArgs e)
		{
			string shortcut = ShortcutUtils.GetString(e.Key);
			if (string.IsNullOrEmpty(shortcut))
			{
				return;
			}
			// Right, Left and Space step forward, step back and toggle the pause. Each of them
			// still goes on to the item shortcut lookup below.
			if (shortcut.Equals("Right"))
			{
				PlayingInLoopGetNext();
			}
			if (shortcut.Equals("Left"))
			{
				PlayingInLoopGetPrior();
			}
			if (shortcut.Equals("Space"))
			{
				PlayingInLoopPause();
			}
			// A held key repeats KeyDown, and this check makes the shortcut select an item only
			// once until the key is released.
			if (!shortcut.Equals(lastShortCut))
			{
				lastShortCut = shortcut;
				GetByShortcut(shortcut);
			}
			// Ctrl+Shift+D1 to D9 set the region's default playlist to 1–9 and save it. Only these
			// shortcuts mark the event as handled.
			for (int i = 1; i < 10; i++)
			{
				if (shortcut.Equals("Ctrl+Shift+D" + i))
				{
					regionData.DefaultPlaylist = i;
					e.Handled = true;
					ConfigManager.Instance.SetRegionData(regionData);
				}
			}
		}

		public void ShortcutKeyUp(object sender, KeyEventArgs e)
		{
			lastShortCut = "";
		}

		public void ArtnetDmxReceived(DmxInPacket dmxin)
		{
			// Entry point for incoming DMX. An item is started only when the packet maps to an
			// item other than the current one.
			GetByArtnet(dmxin);
		}
	}
}
