/*
 * Holds a continent code and name plus a list of CountryEntity objects, all as plain get/set
 * properties with no logic.
 */
using System;
using System.Collections.Generic;

namespace BusinessEntities.TransverseEntities
{
    public class ContinentEntity
    {
        private String _code2;
        private String _name;
        /// <summary>
        /// The constructor leaves this null, so Countries must be assigned before anyone adds to or
        /// enumerates it. The setter stores the list reference as given.
        /// </summary>
        private List<CountryEntity> _countries;

        public ContinentEntity(String code2, String name)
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

        public List<CountryEntity> Countries
        {
            get { return _countries; }
            set { _countries = value; }
        }
    }
}
