/*
 * Describes one camera by id, path and name, along with the WPFMediaKit DirectShow DsDevice it
 * maps to. It is shaped so XmlSerializer can persist every field except the device object.
 */
using System.Xml.Serialization;
using WPFMediaKit.DirectShow.Interop;

namespace BusinessEntities.WebcamEntities
{
    public class CameraDeviceEntity
    {
        #region private member variable declarations
        private int _id;
        private string _path;
        private string _name;
        private DsDevice _WPFMediaKitDsDevice;
        #endregion

        #region constructor
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create instances when
        /// reading XML.
        /// </summary>
        public CameraDeviceEntity()
        {
        }
         #endregion 

        #region public properties
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }
        public string Path
        {
            get { return _path; }
            set { _path = value; }
        }
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        /// <summary>
        /// XmlSerializer skips this property, so a deserialized instance has it null until it is
        /// set again.
        /// </summary>
        [XmlIgnore]
        public DsDevice WPFMediaKitDsDevice
        {
            get { return _WPFMediaKitDsDevice; }
            set { _WPFMediaKitDsDevice = value; }
        }
        #endregion
    }
}
