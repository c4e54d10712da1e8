/*
 * Persistent license key that holds the key text, the number of licenses allowed and registered,
 * the owner and an update-prolongation date. It also lists the activations that used it.
 */
using System;
using DevExpress.Xpo;

namespace EltenoDB.Elteno
{
    public class LicenseKey : XPObject
    {
        public LicenseKey(Session session) : base(session) { }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        private string fKey;
        [DisplayName("Klucz")]
        public string Key
        {
            get { return fKey; }
            set { SetPropertyValue("Key", ref fKey, value); }
        }

        /// <summary>
        /// UsingCount and UsedCount are plain stored integers. Neither is computed from
        /// LicenseActivations, and no bound between them is enforced here.
        /// </summary>
        private int fUsingCount;
        [DisplayName("Liczba licencji")]
        public int UsingCount
        {
            get { return fUsingCount; }
            set { SetPropertyValue("UsingCount", ref fUsingCount, value); }
        }

        private int fUsedCount;
        [DisplayName("Liczba zarejestrowanych")]
        public int UsedCount
        {
            get { return fUsedCount; }
            set { SetPropertyValue("UsedCount", ref fUsedCount, value); }
        }

        private string fOwner;
        [DisplayName("Właściciel")]
        public string Owner
        {
            get { return fOwner; }
            set { SetPropertyValue("Owner", ref fOwner, value); }
        }

        /// <summary>
        /// It has no DisplayName, unlike the Player property of the same name.
        /// </summary>
        private DateTime fUpdateDateProlongation;
        public DateTime UpdateDateProlongation
        {
            get { return fUpdateDateProlongation; }
            set { SetPropertyValue("UpdateDateProlongation", ref fUpdateDateProlongation, value); }
        }

        /// <summary>
        /// Not marked Aggregated, unlike ConnectedApp.LicenseActivations. Deleting a key therefore
        /// does not delete its activations through aggregation.
        /// </summary>
        [Association("LicenseActivationReferencesLicenseKey")]
        public XPCollection<LicenseActivation> LicenseActivations
        {
            get { return GetCollection<LicenseActivation>("LicenseActivations"); }
        }
    }
}
