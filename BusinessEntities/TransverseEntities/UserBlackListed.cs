/*
 * Data holder for one blacklist entry. It combines identifiers, email and IP addresses, a
 * BlackListFunctionality and a BlackListType classifier, a message and two further strings.
 * Everything sits behind plain get/set properties with no logic or validation.
 */
using System;

namespace BusinessEntities.TransverseEntities
{
    public class UserBlackListed
    {
        int _id;
        Guid _appId;
        string _appEmail;
        string _ipAdress;
        string _smtpEmailTo;
        BlackListFunctionality _fonctionality;
        BlackListType _type;
        string _message;
        string _iacv;
        string _stdt;

        /// <summary>
        /// Sets nothing, so until assigned, Id is 0, AppId is Guid.Empty and every string field is
        /// null.
        /// </summary>
        public UserBlackListed()
        { }

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public Guid AppId
        {
            get { return _appId; }
            set { _appId = value; }
        }

        public string AppEmail
        {
            get { return _appEmail; }
            set { _appEmail = value; }
        }

        /// <summary>
        /// The public name is IpAddress while the backing field is spelled _ipAdress. Anything that
        /// maps by name sees only the property spelling.
        /// </summary>
        public string IpAddress
        {
            get { return _ipAdress; }
            set { _ipAdress = value; }
        }

        public string SmtpEmailTo
        {
            get { return _smtpEmailTo; }
            set { _smtpEmailTo = value; }
        }

        /// <summary>
        /// The public property keeps the spelling Fonctionality, so name-based mapping must use
        /// exactly that name.
        /// </summary>
        public BlackListFunctionality Fonctionality
        {
            get { return _fonctionality; }
            set { _fonctionality = value; }
        }

        public BlackListType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }

        public string Iacv
        {
            get { return _iacv; }
            set { _iacv = value; }
        }

        public string Stdt
        {
            get { return _stdt; }
            set { _stdt = value; }
        }
    }
}
