/*
 * Persistent record of one license activation. It ties a computer code and an activation date to
 * the LicenseKey that was used and to the ConnectedApp it was made for.
 */
using System;
using DevExpress.Xpo;

namespace EltenoDB.Elteno
{
    public class LicenseActivation : XPObject
    {
        public LicenseActivation(Session session) : base(session) { }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        private string fComputerCode;
        [DisplayName("Kod komputera")]
        public string ComputerCode
        {
            get { return fComputerCode; }
            set { SetPropertyValue("ComputerCode", ref fComputerCode, value); }
        }

        private DateTime fActivationDate;
        [DisplayName("Data aktywacji")]
        public DateTime ActivationDate
        {
            get { return fActivationDate; }
            set { SetPropertyValue("ActivationDate", ref fActivationDate, value); }
        }

        private LicenseKey fLicenseKey;
        /// <summary>
        /// This is the reference end paired with LicenseKey.LicenseActivations; assigning it also
        /// adds the record to that key's collection.
        /// </summary>
        [Association("LicenseActivationReferencesLicenseKey")]
        public LicenseKey LicenseKey
        {
            get { return fLicenseKey; }
            set { SetPropertyValue("LicenseKey", ref fLicenseKey, value); }
        }

        private ConnectedApp fConnectedApp;
        /// <summary>
        /// The other end, ConnectedApp.LicenseActivations, is aggregated, so deleting the
        /// ConnectedApp deletes this record as well.
        /// </summary>
        [Association("LicenseActivationReferencesConnectedApp")]
        public ConnectedApp ConnectedApp
        {
            get { return fConnectedApp; }
            set { SetPropertyValue("ConnectedApp", ref fConnectedApp, value); }
        }
    }
}
