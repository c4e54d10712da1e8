/*
 * Defines a user's credentials, region and ticker rights, and a bit mask of blocked playlist item
 * types. It also defines a collection of users saved to and loaded from an XML file, with one User
 * element per entry. UsersData starts with one built-in administrator, which a successful FromFile
 * replaces because FromXml clears the list before reading. Permission checks take 1-based region
 * and ticker numbers, and GetUser looks a user up by exact name and password.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using IxriTo.Enums;
using IxriTo.Utils;

namespace IxriTo.XmlTypes
{
    [Serializable]
    public class UserData
    {
        public string GuidId { get; set; }
        public string Name { get; set; }
        public string Password { get; set; }
        public bool IsAdministrator { get; set; }
        public bool Region1 { get; set; }
        public bool Region2 { get; set; }
        public bool Region3 { get; set; }
        public bool Region4 { get; set; }
        public bool EditOnlyOwnContent { get; set; }
        public bool ApprovalRequired { get; set; }
        public bool TickerB1 { get; set; }
        public bool TickerB2 { get; set; }
        public bool TickerB3 { get; set; }
        public bool TickerB4 { get; set; }
        public long DisableItemTypes{ get; set; }

        /// <summary>
        /// Grants administrator status and every region and ticker right, and clears the password
        /// and id. DisableItemTypes is set to 0, so IsItemBlocked returns false for every item
        /// type.
        /// </summary>
        public void SetSuperAdmin()
        {
            Name = "Super admin";
            Password = "";
            GuidId = "";
            IsAdministrator = true;
            Region1 = true;
            Region2 = true;
            Region3 = true;
            Region4 = true;
            EditOnlyOwnContent = false; 
            ApprovalRequired = false;
            TickerB1 = true;
            TickerB2 = true;
            TickerB3 = true;
            TickerB4 = true;
            DisableItemTypes = 0;
        }

        public void FromXml(XmlNode node)
        {

            // A new Guid string is generated on every call and passed as the fallback for a
            // missing GuidId.
            GuidId = XmlUtils.GetString(node, "GuidId", Guid.NewGuid().ToString());
            Name = XmlUtils.GetString(node, "Name", "");
            Password = XmlUtils.GetString(node, "Password", "");
            IsAdministrator = XmlUtils.GetBool(node, "IsAdministrator", false);
            Region1 = XmlUtils.GetBool(node, "Region1", false);
            Region2 = XmlUtils.GetBool(node, "Region2", false);
            Region3 = XmlUtils.GetBool(node, "Region3", false);
            Region4 = XmlUtils.GetBool(node, "Region4", false);
            EditOnlyOwnContent = XmlUtils.GetBool(node, "EditOnlyOwnContent", false);
            ApprovalRequired = XmlUtils.GetBool(node, "ApprovalRequired", false);
            TickerB1 = XmlUtils.GetBool(node, "TickerB1", false);
            TickerB2 = XmlUtils.GetBool(node, "TickerB2", false);
            TickerB3 = XmlUtils.GetBool(node, "TickerB3", false);
            TickerB4 = XmlUtils.GetBool(node, "TickerB4", false);
            // Read as a 64-bit value because it is a bit mask with one bit per playlist item type.
            DisableItemTypes = XmlUtils.GetInt64(node, "DisableItemTypes", 0);
        }

        public void ToXml(XmlNode node)
        {
            XmlUtils.SetString(node, "GuidId", GuidId);
            XmlUtils.SetString(node, "Name", Name);
            XmlUtils.SetString(node, "Name", Name);
            XmlUtils.SetString(node, "Password", Password);
            XmlUtils.SetBool(node, "IsAdministrator", IsAdministrator);
            XmlUtils.SetBool(node, "Region1", Region1);
            XmlUtils.SetBool(node, "Region2", Region2);
            XmlUtils.SetBool(node, "Region3", Region3);
            XmlUtils.SetBool(node, "Region4", Region4);
            XmlUtils.SetBool(node, "EditOnlyOwnContent", EditOnlyOwnContent);
            XmlUtils.SetBool(node, "ApprovalRequired", ApprovalRequired);
            XmlUtils.SetBool(node, "TickerB1", TickerB1);
            XmlUtils.SetBool(node, "TickerB2", TickerB2);
            XmlUtils.SetBool(node, "TickerB3", TickerB3);
            XmlUtils.SetBool(node, "TickerB4", TickerB4);
            XmlUtils.SetInt64(node, "DisableItemTypes", DisableItemTypes);
        }

        /// <summary>
        /// Tests bit (int)playlistItemType of the mask; &gt;&gt; binds tighter than &amp;, so this
        /// is (DisableItemTypes &gt;&gt; n) &amp; 1. Example: mask 5 (binary 101) blocks the types
        /// with values 0 and 2; for value 1, 5 &gt;&gt; 1 is 2 and 2 &amp; 1 is 0, so that type is
        /// not blocked. A shift count on a long uses only its low six bits, so a value of 64 tests
        /// bit 0.
        /// </summary>
        public bool IsItemBlocked(PlaylistItemType playlistItemType)
        {
            return (DisableItemTypes >> (int)playlistItemType & 0x01) > 0;
        }

        /// <summary>
        /// Regions 1 to 3 map to Region1 to Region3. Region 0 and every number from 4 up are
        /// governed by Region4, and negative numbers return false.
        /// </summary>
        public bool HasRegionRights(int region)
        {
            if (region == 1 && Region1)
                return true;
            if (region == 2 && Region2)
                return true;
            if(region == 3 && Region3)
                return true;
            if(region >= 4 || region == 0)
                if(Region4)
                    return true;
            return false;
        }

        /// <summary>
        /// Like HasRegionRights, except that 0 is not mapped to the fourth flag: 0 and negatives
        /// return false, and 4 and up use TickerB4.
        /// </summary>
        public bool HasTickerRights(int ticker)
        {
            if (ticker == 1 && TickerB1)
                return true;
            if (ticker == 2 && TickerB2)
                return true;
            if(ticker == 3 && TickerB3)
                return true;
            if( ticker >= 4)
                if(TickerB4)
                    return true;
            return false;

        }
    }

    [Serializable]
    public class UsersData
    {

        public List<UserData> Users { get; set; }

        /// <summary>
        /// Seeds one administrator with every region and ticker right, so a fresh collection or a
        /// missing users file still has one account.
        /// </summary>
        public UsersData()
        {
            Users = new List<UserData>();
            
            UserData newUser = new UserData();
                newUser.IsAdministrator = true;
                newUser.Name = "admin";
                newUser.Password = "admin";
                newUser.Region1 = true;
                newUser.Region2 = true;
                newUser.Region3 = true;
                newUser.Region4 = true;
                newUser.TickerB1 = true;
                newUser.TickerB2 = true;
                newUser.TickerB3 = true;
                newUser.TickerB4 = true;
                Users.Add(newUser);
        }

        /// <summary>
        /// Replaces the list from the file when the file exists; when it does not, the seeded
        /// administrator stays. Returns true in both cases, and load or parse errors from
        /// XmlDocument reach the caller.
        /// </summary>
        public bool FromFile(string filename)
        {
            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                FromXml(doc.DocumentElement);

            }

            return true;

        }


        /// <summary>
        /// Clears the list first, then builds one UserData from each child node of node, in
        /// document order, whatever the child's name.
        /// </summary>
        public void FromXml(XmlNode node)
        {
            Users.Clear();

            XmlNodeList children = node.ChildNodes;
            for (int i = 0; i < children.Count; i++)
            {
                UserData newUser = new UserData();
                newUser.FromXml(children[i]);
                Users.Add(newUser);

            }

        }

        /// <summary>
        /// Builds a fresh document with a Users root and saves it over filename; save errors reach
        /// the caller.
        /// </summary>
        public void ToFile(string filename)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Users");

            doc.AppendChild(root);
            ToXml(root);

            doc.Save(filename);

        }


        public void ToXml(XmlNode node)
        {
            foreach(UserData user in Users)
            {
                user.ToXml(XmlUtils.AddNode(node, "User"));
            }

        }

        /// <summary>
        /// Compares name and password with ordinal, case-sensitive equality. Returns null when no
        /// user matches, and SingleOrDefault throws InvalidOperationException if more than one user
        /// matches.
        /// </summary>
        public UserData GetUser(string Name, string password)
        {
            return Users.SingleOrDefault(x => x.Name == Name && x.Password == password);
        }
    }



}
