/*
 * Ties a numeric culture id to a LanguageEntity and a CountryEntity, and builds a readable label
 * from their two names.
 */
using System;

namespace BusinessEntities.TransverseEntities
{
    public class CultureEntity
    {
        private int _id;
        private LanguageEntity _language;
        private CountryEntity _country;

        /// <summary>
        /// cultureId becomes Id. Both references are kept as given and may still be null at this
        /// point.
        /// </summary>
        public CultureEntity(int cultureId, LanguageEntity language, CountryEntity country)
        {
            Id = cultureId;
            Language = language;
            Country = country;
        }

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public LanguageEntity Language
        {
            get { return _language; }
            set { _language = value; }
        }

        public CountryEntity Country
        {
            get { return _country; }
            set { _country = value; }
        }

        public string CultureLabel {
            // Puts the language name first and the country name in parentheses, so "French" and
            // "Canada" give "French (Canada)". Language and Country must both be set, or reading
            // the label throws NullReferenceException.
            get {
                return String.Format("{0} ({1})", Language.Name, Country.Name);
            }
        }
        
    }
}
