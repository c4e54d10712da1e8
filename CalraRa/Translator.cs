/*
 * Provides one lazily created, lock-guarded instance that looks up UI strings in the
 * CalraRa.Strings resources for the thread's UI culture. The constructor picks the culture from
 * the stored language code or the OS culture and saves the code. Lookups drop the characters
 * before the key's first uppercase non-digit character and fall back to a default when the key or
 * the resource value is empty.
 */
using MibeFen.Config;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;

namespace CalraRa {

    public sealed class Translator {
        // This is the static instance of Translator singleton class to be initialized
        private static Translator m_oInstance = null;
        private ResourceManager resourceManager;

        // These are the private objects required for thread-safe locking functionality.
        private static readonly object m_oPadLock = new object();

        // This is the static method that controls the access to single Translator instance.
        public static Translator Instance {
            get {
                lock (m_oPadLock) {
                    if (m_oInstance == null) {
                        m_oInstance = new Translator();
                    }
                    return m_oInstance;
                }
            }
        }

        public List<String> notFoundTrans = new List<string>();

        private Translator() {

            resourceManager = new ResourceManager("CalraRa.Strings", Assembly.GetExecutingAssembly());

            string langCode = RegistrySettings.LangCode;
            // A null or empty stored code falls back to the OS culture name, such as "de-DE".
            if (String.IsNullOrEmpty(langCode)) {
                langCode = CultureInfo.CurrentCulture.Name;
            }
            
            // "pl-PL" sets the thread's UI culture to Polish; every other code, including the OS
            // culture fallback, switches to en-US. The raw code is still stored.
            if (! langCode.Equals("pl-PL")) {
                Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture("en-US");
            } else {
                Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture(langCode);
            }

            RegistrySettings.LangCode = langCode;
        }


        /// <summary>
        /// This reports the culture actually in use, so after the constructor runs with "de-DE" it
        /// returns "en-US".
        /// </summary>
        public string GetLang() {
            return Thread.CurrentThread.CurrentUICulture.Name;
        }

        public void SetLang(string langCode) {
            // Unlike the constructor, this applies any code as given. An unknown name makes
            // CreateSpecificCulture throw before the code is saved.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture(langCode);
            RegistrySettings.LangCode = langCode;
        }

        public string Translate(string key) {
            // The key itself is returned when no resource string is found.
            return GetString(key, key, true);
        }

        public string Translate(string key, string defValue) {
            // An empty defValue is returned at once, without a resource lookup.
            return GetString(key, defValue);
        }

        private string GetString(string key, string def, bool evenIfDefEmpty = false) {

            // For example, "btnSave" gives 3 and the key "Save". Characters without case, such as
            // "_", also qualify.
            int pos = FirstUpperCharPos(key);
            if (pos > 0) {
                key = key.Substring(pos, key.Length - pos);
            }

            if (String.IsNullOrEmpty(key)) {
                return def;
            }

            if ((!evenIfDefEmpty) &&
                 (String.IsNullOrEmpty(def))){
                 return def;
             }

            // A key that is not in the resources gives null, so def is returned.
            string strVal = resourceManager.GetString(key);
            if (String.IsNullOrEmpty(strVal)) {
                return def;
            }
            return strVal;
        }


        /// <summary>
        /// For example, ("Name", ':') gives "Name:", while "Name:" is returned unchanged.
        /// </summary>
        private string AddPostfix(string text, char postfix) {
            if (String.IsNullOrEmpty(text)) {
                return text;
            }
            if (text.Last() != postfix) {
                text += postfix;
            }
            return text;
        }

        private int FirstUpperCharPos(string str) {
            if (String.IsNullOrEmpty(str)) {
                return 0;
            }
            try {
                // If no character qualifies, as in "abc", First throws and the catch returns 0,
                // which leaves the key unchanged.
                return str.IndexOf(
                    str.ToCharArray().First(
                        s => Object.Equals(s, Char.ToUpper(s)) 
                        && ! Char.IsDigit(s)
                    )
                );
            } catch {
                return 0;
            }
        }
    }

}
