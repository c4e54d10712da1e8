/*
 * Link entity that joins one User to one ConnectedApp and carries data specific to that pairing.
 * This data includes an ordering number, player login credentials, an annotation, a server
 * password and an external connection identifier with its type. Both references use associations
 * whose collection ends are User.UserPlayers and ConnectedApp.UserPlayers.
 */
using DevExpress.Xpo;

namespace EltenoDB.Elteno
{
    public class UserPlayer : XPObject
    {
        public UserPlayer(Session session) : base(session) { }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        private User fUser;
        [Association("UserPlayerReferencesUser")]
        public User User
        {
            get { return fUser; }
            set { SetPropertyValue("User", ref fUser, value); }
        }

        /// <summary>
        /// Despite the name Player, the type is ConnectedApp, not the Player entity. It pairs with
        /// ConnectedApp.UserPlayers.
        /// </summary>
        private ConnectedApp fPlayer;
        [Association("UserPlayerReferencesConnectedApp")]
        public ConnectedApp Player
        {
            get { return fPlayer; }
            set { SetPropertyValue("Player", ref fPlayer, value); }
        }

        /// <summary>
        /// A plain integer; no uniqueness or ordering per user is enforced here.
        /// </summary>
        private int fNo;
        public int No
        {
            get { return fNo; }
            set { SetPropertyValue("No", ref fNo, value); }
        }

        private string fPlayerUser;
        public string PlayerUser
        {
            get { return fPlayerUser; }
            set { SetPropertyValue("PlayerUser", ref fPlayerUser, value); }
        }

        private string fPlayerPassword;
        public string PlayerPassword
        {
            get { return fPlayerPassword; }
            set { SetPropertyValue("PlayerPassword", ref fPlayerPassword, value); }
        }

        private string fPlayerAnnotation;
        public string PlayerAnnotation
        {
            get { return fPlayerAnnotation; }
            set { SetPropertyValue("PlayerAnnotation", ref fPlayerAnnotation, value); }
        }

        /// <summary>
        /// Stored per link and separate from ConnectedApp.ServerPassword; this class does not copy
        /// one into the other.
        /// </summary>
        private string fServerPassword;
        public string ServerPassword
        {
            get { return fServerPassword; }
            set { SetPropertyValue("ServerPassword", ref fServerPassword, value); }
        }

        private string fExternalConnectionId;
        public string ExternalConnectionId
        {
            get { return fExternalConnectionId; }
            set { SetPropertyValue("ExternalConnectionId", ref fExternalConnectionId, value); }
        }

        /// <summary>
        /// Stored as a raw integer with no enum or range check in this class.
        /// </summary>
        private int fExternalConnectionType;
        public int ExternalConnectionType
        {
            get { return fExternalConnectionType; }
            set { SetPropertyValue("ExternalConnectionType", ref fExternalConnectionType, value); }
        }
    }
}
