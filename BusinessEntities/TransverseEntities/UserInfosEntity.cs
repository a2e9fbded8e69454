/*
 * Abstract base for user records, holding identity fields, contact details, a culture id and
 * spy-mode settings as get/set properties. AppUserInfosEntity and BetaTesterInfosDataEntity derive
 * from it without adding members, so both carry exactly this data.
 */
using System;

namespace BusinessEntities.TransverseEntities
{
    public abstract class UserInfosEntity
    {
        private Guid _id;
        private string _ak;
        private string _akh;
        private string _code;
        private string _lastname;
        private string _firstname;
        private string _pseudo;
        private string _email;
        private int _CultureId;
        private Boolean _spyModeActivated;
        private String _hotKeySpyModeExit;

        /// <summary>
        /// Protected, so only derived classes can create instances. It sets nothing, leaving Id as
        /// Guid.Empty, every string null, CultureId at 0 and SpyModeActivated false.
        /// </summary>
        protected UserInfosEntity()
        { 
        }

        public Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Ak
        {
            get { return _ak; }
            set { _ak = value; }
        }

        public string Akh
        {
            get { return _akh; }
            set { _akh = value; }
        }

        public string Code
        {
            get { return _code; }
            set { _code = value; }
        }

        public string Lastname
        {
            get { return _lastname; }
            set { _lastname = value; }
        }

        public string Firstname
        {
            get { return _firstname; }
            set { _firstname = value; }
        }

        public string Pseudo
        {
            get { return _pseudo; }
            set { _pseudo = value; }
        }

        public string Email
        {
            get { return _email; }
            set { _email = value; }
        }

        /// <summary>
        /// Stored as a plain int id rather than a CultureEntity. Nothing in this class resolves it
        /// or checks that it exists.
        /// </summary>
        public int CultureId
        {
            get { return _CultureId; }
            set { _CultureId = value; }
        }

        public Boolean SpyModeActivated
        {
            get { return _spyModeActivated; }
            set { _spyModeActivated = value; }
        }

        /// <summary>
        /// Kept as a free-form string; its format is not checked when it is assigned.
        /// </summary>
        public String HotKeySpyModeExit
        {
            get { return _hotKeySpyModeExit; }
            set { _hotKeySpyModeExit = value; }
        }

    }
}
