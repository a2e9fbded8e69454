/*
 * Plain settings holder with no logic: three on/off flags, a motion detection sensitivity level
 * with no range enforced here, and a ResolutionType of r4_3 or r16_9.
 */
namespace Home.Views.UserControlViews
{
    public class UcCameraProfileInitializingParam
    {
        public enum UcResolutionType
        {
            r4_3,
            r16_9
        }

        public bool MotionDetectionActived { get; set; }
        public int MotionDetectionSensitivityLevel { get; set; }
        public bool CaptureSoundActived { get; set; }
        public bool SirenSoundActived { get; set; }
        public UcResolutionType ResolutionType { get; set; }
    }
}
