/*
 * Holds a language code and its display name. CultureEntity uses the name as the first part of
 * CultureLabel.
 */
using System;

namespace BusinessEntities.TransverseEntities
{
    public class LanguageEntity
    {
        private String _code;
        private String _name;

        /// <summary>
        /// Neither value is checked; both are stored through the setters exactly as passed.
        /// </summary>
        public LanguageEntity(String code, String name)
        {
            Code = code;
            Name = name;
        }

        public String Code
        {
            get { return _code; }
            set { _code = value; }
        }

        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }
    }
}
