/*
 * Pairs a country code with a display name. CultureEntity references it and ContinentEntity keeps
 * it in its list.
 */
using System;

namespace BusinessEntities.TransverseEntities
{
    public class CountryEntity
    {
        private String _code2;
        private String _name;

        /// <summary>
        /// Assigns through the properties with no validation, so null or empty values are stored
        /// exactly as passed.
        /// </summary>
        public CountryEntity(String code2, String name)
        {
            Code2 = code2;
            Name = name;
        }

        public String Code2
        {
            get { return _code2; }
            set { _code2 = value; }
        }

        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }
    }
}
