/*
 * Pairs two user controls that are cast to ISurface and swaps their roles as front and back. The
 * next playlist item is opened on the back control while the front one is showing. Start then runs
 * the back control and swaps the roles, so it should follow a successful Open or
 * PrepareBackSurface.
 */
using CalraRa.Surface;
using IxriTo.XmlTypes;
using System.Windows.Controls;

namespace CalraRa {
    class DoubleControl {

        /// <summary>
        /// uc1 and uc2 keep the original pair, while frontControl and backControl each point at one
        /// of them and trade places.
        /// </summary>
        private UserControl frontControl = null;
        private UserControl backControl = null;
        private UserControl uc1 = null;
        private UserControl uc2 = null;

        public DoubleControl(UserControl uc1, UserControl uc2) {
            this.uc1 = uc1;
            this.uc2 = uc2;
            frontControl = uc1;
            backControl = uc2;
        }

        public UserControl getFrontControl() {
            return frontControl;
        }

        public UserControl getBackControl() {
            return backControl;
        }

        /// <summary>
        /// The controls are compared by reference, so each call exchanges the roles and two calls
        /// restore the starting layout.
        /// </summary>
        public void switchControls() {
            if (frontControl == uc1) {
                frontControl = uc2;
                backControl = uc1;
            } else {
                frontControl = uc1;
                backControl = uc2;
            }
        }

        public bool IsSupported(PlaylistItem playlistItem) {
            // If the back control does not implement ISurface, the as-cast gives null and this
            // call throws NullReferenceException.
            return (backControl as ISurface).IsSupported(playlistItem);
        }

        public ISurface Open(PlaylistItem playlistItem, 
                            string filesPath, 
                            int defaultStaticDisplayTimeSec ) {
            ISurface surface = (backControl as ISurface);
            if (surface.Open( playlistItem, 
                              filesPath,
                              defaultStaticDisplayTimeSec)) {
                return surface;
            }
            // Null means the back surface refused the item; the roles are not swapped in either
            // case.
            return null;
        }

        public void Start() {
            (backControl as ISurface).Start();
            // The swap comes after Start, so the surface just started becomes the front and the
            // old front becomes the next back control to prepare.
            switchControls();
        }

        public bool PrepareBackSurface(PlaylistItem playlistItem, string filesPath , int defaultStaticDisplayTimeSec) {
            if ((backControl as ISurface).Open(
                            playlistItem,
                            filesPath,
                            defaultStaticDisplayTimeSec)) {
                return true;
            }
            return false;
        }
    }
}
