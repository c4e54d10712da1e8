using System.Collections.Generic;
using IxriTo.XmlTypes;
// ReSharper disable InconsistentNaming

namespace MibeFen.Config
{
    /// <summary>
    /// Gestiona el estado de los players que ejecutan las playlists de las regiones
    /// </summary>
    public sealed class HistoryManager
    {
        private List<RegionPlayerStatus> Items;

        #region Constructor

        private static HistoryManager m_oInstance = null;
        private static readonly object m_oPadLock = new object();

        public static HistoryManager Instance
        {
            get
            {
                lock (m_oPadLock)
                {
                    if (m_oInstance == null)
                    {
                        m_oInstance = new HistoryManager();
                        // All 20 regions get a status object up front, so GetRegionPlayerStatus
                        // returns a value for any region from 1 to 20.
                        m_oInstance.Init();
                    }
                    return m_oInstance;
                }
            }
        }

        private void Init()
        {
            Items = new List<RegionPlayerStatus>();
            for (int i = 1; i <= 20; i++)
            {
                RegionPlayerStatus status = new RegionPlayerStatus();
                status.Region = i;
                // -1 marks a region with no active playlist. Playlist 0 is a real playlist (the
                // repository).
                status.ActivePlaylist = -1;
                status.ActiveItem = null;

                Items.Add(status);
            }
        }

        /// <summary>
        /// Setea el estado activo de una región
        /// </summary>
        /// <param name="region"></param>
        public void SetRegionPlayerStatus(int region)
        {
            SetRegionPlayerStatus(region, -1, null);
        }

        /// <summary>
        /// Setea el estado activo de una región
        /// </summary>
        /// <param name="region"></param>
        /// <param name="playlist"></param>
        public void SetRegionPlayerStatus(int region, int playlist)
        {
            SetRegionPlayerStatus(region, playlist, null);
        }

        /// <summary>
        /// Setea el estado activo de una región
        /// </summary>
        /// <param name="region"></param>
        /// <param name="playlist"></param>
        /// <param name="playlistItem"></param>
        public void SetRegionPlayerStatus(int region, int playlist, PlaylistItem playlistItem)
        {
            // Out-of-range regions, including 0 (music), are ignored silently.
            if (region < 1 || region > Items.Count)
            {
                return;
            }

            RegionPlayerStatus rps = Items[region - 1];
            // The shared status object is changed in place, so references returned earlier see the
            // new values.
            rps.ActivePlaylist = playlist;
            rps.ActiveItem = playlistItem;
        }

        /// <summary>
        /// Devuelve el estado activo de la región
        /// </summary>
        /// <param name="region"></param>
        /// <returns></returns>
        public RegionPlayerStatus GetRegionPlayerStatus(int region)
        {
            if (region > 0 && region <= Items.Count)
            {
                return Items[region - 1];
            }
            // Null is returned for a region outside 1 to 20.
            return null;
        }

        #endregion
    }
}
