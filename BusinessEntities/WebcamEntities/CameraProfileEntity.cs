/*
 * Bundles a named camera profile. It holds the CameraDeviceEntity it uses, its
 * CameraProfileParameters and three on/off flags for local, FTP and email transfer.
 */
using System;

namespace BusinessEntities.WebcamEntities
{
    public class CameraProfileEntity
    {
        private int _id;
        private string _name;
        private CameraDeviceEntity _device;
        private CameraProfileParameters _parameters;
        private Boolean _isLocalTransfertActived;
        private Boolean _isFtpTransfertActived;
        private Boolean _isEmailTransfertActived;
        
        /// <summary>
        /// Sets nothing, so Device and Parameters stay null and all three flags stay false until
        /// assigned. Callers reading values such as Parameters.Resolution or Device.Name must
        /// assign these first.
        /// </summary>
        public CameraProfileEntity()
        {
        }

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public CameraDeviceEntity Device
        {
            get { return _device; }
            set { _device = value; }
        }

        public CameraProfileParameters Parameters
        {
            get { return _parameters; }
            set { _parameters = value; }
        }

        /// <summary>
        /// These property names start with a lowercase "is", unlike the Is-prefixed flags in
        /// CameraLogEntity. Code that binds by name must use this exact spelling.
        /// </summary>
        public Boolean isLocalTransfertActived
        {
            get { return _isLocalTransfertActived; }
            set { _isLocalTransfertActived = value; }
        }

        public Boolean isFtpTransfertActived
        {
            get { return _isFtpTransfertActived; }
            set { _isFtpTransfertActived = value; }
        }

        public Boolean isEmailTransfertActived
        {
            get { return _isEmailTransfertActived; }
            set { _isEmailTransfertActived = value; }
        }
    }
}
