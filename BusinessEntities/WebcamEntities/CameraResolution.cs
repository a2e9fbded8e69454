/*
 * Describes one camera resolution with an id, an ordering value, a display name and a
 * ResolutionType, all as plain settable properties.
 */
using System;

namespace BusinessEntities.WebcamEntities
{
    public class CameraResolution
    {
        #region private member variable declarations
        private int _id;
        /// <summary>
        /// Kept separate from Id. Nothing in this class sorts by it or checks that its values are
        /// unique.
        /// </summary>
        private int _order;
        private string _name;
        private ResolutionType _type;
        #endregion

        #region constructor
        /// <summary>
        /// Sets nothing, so Name is null and Id and Order are 0 until assigned.
        /// </summary>
        public CameraResolution()
        {
        }
        #endregion 

        #region public properties
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }
        public int Order
        {
            get { return _order; }
            set { _order = value; }
        }
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public ResolutionType Type
        {
            get { return _type; }
            set { _type = value; }
        }
        #endregion
    }
}
