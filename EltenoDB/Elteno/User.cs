/*
 * Persistent user account with email, username, organization, password, a code together with its
 * timestamp, and a validation flag. Users connect to ConnectedApp records through UserPlayer link
 * rows, which form a many-to-many relation that also carries per-link data.
 */
using System;
using DevExpress.Xpo;

namespace EltenoDB.Elteno
{
    public class User : XPObject
    {
        public User(Session session) : base(session) { }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        /// <summary>
        /// No index or uniqueness is declared on Email or Username, so a query by either can return
        /// more than one User.
        /// </summary>
        private string fEmail;
        public string Email
        {
            get { return fEmail; }
            set { SetPropertyValue("Email", ref fEmail, value); }
        }

        private string fUsername;
        public string Username
        {
            get { return fUsername; }
            set { SetPropertyValue("Username", ref fUsername, value); }
        }

        private string fOrganization;
        public string Organization
        {
            get { return fOrganization; }
            set { SetPropertyValue("Organization", ref fOrganization, value); }
        }

        private string fPassword;
        public string Password
        {
            get { return fPassword; }
            set { SetPropertyValue("Password", ref fPassword, value); }
        }

        /// <summary>
        /// Code and CodeDate are stored side by side. No expiry or comparison is applied to them
        /// here.
        /// </summary>
        private string fCode;
        public string Code
        {
            get { return fCode; }
            set { SetPropertyValue("Code", ref fCode, value); }
        }

        private DateTime fCodeDate;
        public DateTime CodeDate
        {
            get { return fCodeDate; }
            set { SetPropertyValue("CodeDate", ref fCodeDate, value); }
        }

        /// <summary>
        /// A plain flag; nothing in this class sets it from Code or CodeDate.
        /// </summary>
        private bool fIsValidated;
        public bool IsValidated
        {
            get { return fIsValidated; }
            set { SetPropertyValue("IsValidated", ref fIsValidated, value); }
        }

        /// <summary>
        /// This is the collection end paired with UserPlayer.User and is not aggregated. Deleting a
        /// User therefore does not delete its link rows through aggregation.
        /// </summary>
        [Association("UserPlayerReferencesUser")]
        public XPCollection<UserPlayer> UserPlayers
        {
            get { return GetCollection<UserPlayer>("UserPlayers"); }
        }
    }
}
