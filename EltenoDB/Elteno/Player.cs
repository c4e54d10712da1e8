/*
 * Persistent licensed player. It stores connection credentials, internal and manager names,
 * invoice and device-supplier details, a license key string, and two limit dates plus an
 * update-prolongation date. Any number of ConnectedApp records can point to one Player through
 * ConnectedApps. IsDemo is derived from UsingDate rather than stored.
 */
using System;
using DevExpress.Xpo;

namespace EltenoDB.Elteno
{
    public class Player : XPObject
    {
        public Player(Session session) : base(session) { }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        private long fServerId;
        [DisplayName("ID połączenia")]
        public long ServerId
        {
            get { return fServerId; }
            set { SetPropertyValue("ServerId", ref fServerId, value); }
        }

        private string fServerPassword;
        [DisplayName("Hasło")]
        public string ServerPassword
        {
            get { return fServerPassword; }
            set { SetPropertyValue("ServerPassword", ref fServerPassword, value); }
        }

        private DateTime fCreateDate;
        [DisplayName("Czas utworzenia")]
        public DateTime CreateDate
        {
            get { return fCreateDate; }
            set { SetPropertyValue("CreateDate", ref fCreateDate, value); }
        }

        private string fInnerName;
        [DisplayName("Nazwa superadmin")]
        public string InnerName
        {
            get { return fInnerName; }
            set { SetPropertyValue("InnerName", ref fInnerName, value); }
        }

        private string fInvoice;
        [DisplayName("Nr faktury")]
        public string Invoice
        {
            get { return fInvoice; }
            set { SetPropertyValue("Invoice", ref fInvoice, value); }
        }

        private string fDeviceSupplier;
        /// <summary>
        /// Both device fields are widened to 200 characters. The same-named fields in PlayerData
        /// keep XPO's default length of 100.
        /// </summary>
        [Size(200), DisplayName("Dostawca urządzeń")]
        public string DeviceSupplier
        {
            get { return fDeviceSupplier; }
            set { SetPropertyValue("DeviceSupplier", ref fDeviceSupplier, value); }
        }

        private string fDeviceInvoice;
        [Size(200), DisplayName("Faktura za urządzenia")]
        public string DeviceInvoice
        {
            get { return fDeviceInvoice; }
            set { SetPropertyValue("DeviceInvoice", ref fDeviceInvoice, value); }
        }

        /// <summary>
        /// This is free text, not a reference to the LicenseKey entity. Setting it does not touch
        /// any key's counts or activations. Inside this class, the simple name LicenseKey resolves
        /// to this property rather than to the type.
        /// </summary>
        private string fLicenseKey;
        [DisplayName("Klucz licencyjny")]
        public string LicenseKey
        {
            get { return fLicenseKey; }
            set { SetPropertyValue("LicenseKey", ref fLicenseKey, value); }
        }

        private DateTime fUpdateDate;
        [DisplayName("Ograniczenie aktualizacji")]
        public DateTime UpdateDate
        {
            get { return fUpdateDate; }
            set { SetPropertyValue("UpdateDate", ref fUpdateDate, value); }
        }

        private DateTime fUsingDate;
        [DisplayName("Ograniczenie działania")]
        public DateTime UsingDate
        {
            get { return fUsingDate; }
            set { SetPropertyValue("UsingDate", ref fUsingDate, value); }
        }

        /// <summary>
        /// Computed in memory through EvaluateAlias or inside query criteria. Example: if UsingDate
        /// is yesterday, IsDemo is true; if it is tomorrow, IsDemo is false. The comparison is
        /// strict, so it turns true only after UsingDate has passed.
        /// </summary>
        [PersistentAlias("[UsingDate] < Now()"), DisplayName("Demo")]
        public bool IsDemo
        {
            get { return (bool)EvaluateAlias("IsDemo"); }
        }

        private string fLocalName;
        [DisplayName("Nazwa w Manager")]
        public string LocalName
        {
            get { return fLocalName; }
            set { SetPropertyValue("LocalName", ref fLocalName, value); }
        }

        private DateTime fUpdateDateProlongation;
        [DisplayName("Data przedłużenia aktualizacji")]
        public DateTime UpdateDateProlongation
        {
            get { return fUpdateDateProlongation; }
            set { SetPropertyValue("UpdateDateProlongation", ref fUpdateDateProlongation, value); }
        }

        /// <summary>
        /// This is the collection end of ConnectedApp.Player. Adding an app here sets that app's
        /// Player, and removing it clears the reference.
        /// </summary>
        [Association("ConnectedAppReferencesPlayer"), DisplayName("Połączenia")]
        public XPCollection<ConnectedApp> ConnectedApps
        {
            get { return GetCollection<ConnectedApp>("ConnectedApps"); }
        }

    }
}
