/*
 * Persistent sales and warranty record attached to a ConnectedApp. It holds a description,
 * administrator name, owner, warranty and purchase dates, sale and computer-supply invoices, and
 * the computer supplier.
 */
using System;
using DevExpress.Xpo;

namespace EltenoDB.Elteno
{
    public class PlayerData : XPObject
    {
        public PlayerData(Session session) : base(session) { }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        private ConnectedApp fConnectedApp;
        /// <summary>
        /// Navigation runs from this record to its ConnectedApp; to find the records for one app,
        /// query on this property.
        /// </summary>
        [Association("PlayerDataReferencesConnectedApp")]
        public ConnectedApp ConnectedApp
        {
            get { return fConnectedApp; }
            set { SetPropertyValue("ConnectedApp", ref fConnectedApp, value); }
        }

        private string fDescription;
        /// <summary>
        /// Size(-1) maps to an unlimited-length text column. The other strings here keep XPO's
        /// default of 100 characters, including DeviceInvoice and DeviceSupplier, which are 200 in
        /// Player.
        /// </summary>
        [Size(-1), DisplayName("Opis")]
        public string Description
        {
            get { return fDescription; }
            set { SetPropertyValue("Description", ref fDescription, value); }
        }

        private string fAdminName;
        [DisplayName("Nazwa administratora")]
        public string AdminName
        {
            get { return fAdminName; }
            set { SetPropertyValue("AdminName", ref fAdminName, value); }
        }

        private string fOwner;
        [DisplayName("Właściciel")]
        public string Owner
        {
            get { return fOwner; }
            set { SetPropertyValue("Owner", ref fOwner, value); }
        }

        private DateTime fDeviceWarrantyDate;
        [DisplayName("Data gwarancji urządzenia")]
        public DateTime DeviceWarrantyDate
        {
            get { return fDeviceWarrantyDate; }
            set { SetPropertyValue("DeviceWarrantyDate", ref fDeviceWarrantyDate, value); }
        }

        /// <summary>
        /// A plain DateTime with no link to Player.UsingDate or UpdateDate; nothing here keeps them
        /// consistent.
        /// </summary>
        private DateTime fPurchaseDate;
        [DisplayName("Data kupna licencji")]
        public DateTime PurchaseDate
        {
            get { return fPurchaseDate; }
            set { SetPropertyValue("PurchaseDate", ref fPurchaseDate, value); }
        }

        private string fBeldavanInvoice;
        [DisplayName("Faktura sprzedaży")]
        public string BeldavanInvoice
        {
            get { return fBeldavanInvoice; }
            set { SetPropertyValue("BeldavanInvoice", ref fBeldavanInvoice, value); }
        }

        private string fDeviceInvoice;
        [DisplayName("Faktura dostawy komputera")]
        public string DeviceInvoice
        {
            get { return fDeviceInvoice; }
            set { SetPropertyValue("DeviceInvoice", ref fDeviceInvoice, value); }
        }

        private string fDeviceSupplier;
        [DisplayName("Dostawca komputera")]
        public string DeviceSupplier
        {
            get { return fDeviceSupplier; }
            set { SetPropertyValue("DeviceSupplier", ref fDeviceSupplier, value); }
        }
    }
}
