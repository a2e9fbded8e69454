/*
 * Checks motion detection on synthetic gray frames. Each test builds a detector whose reference
 * frame is the scene with the dark block at the left edge. It then compares a frame to that
 * reference and reads the boolean result and MotionLevel. Moving the block must raise the level
 * above the alert threshold, the unchanged scene must give zero, and the same moved frame shown
 * again and again must in the end stop counting as motion.
 */
using System.Drawing;
using Home.Utils;
using Xunit;

namespace Kipicam.Tests
{
    public class MotionDetectionServiceTests
    {
        private const int TriggerAlertThreshold = 6;

        [Fact]
        public void StillSceneGivesNoMotion()
        {
            MotionDetectionService service = newService();
            Bitmap image = scene(0);

            Assert.False(service.CompareToDetectMotion(ref image));
            Assert.Equal(0, service.MotionLevel);
        }

        [Fact]
        public void MovedBlockGivesMotion()
        {
            MotionDetectionService service = newService();
            Bitmap image = scene(120);

            Assert.True(service.CompareToDetectMotion(ref image));
            Assert.True(service.MotionLevel > TriggerAlertThreshold);
        }

        [Fact]
        public void LastingChangeIsAbsorbedIntoTheBackground()
        {
            MotionDetectionService service = newService();
            bool isMotionDetected = true;
            // Up to 200 comparisons of the same moved frame; the loop stops at the first one that
            // reports no motion, so the test fails only if the change is never absorbed.
            for (int comparison = 0; comparison < 200 && isMotionDetected; comparison++)
            {
                Bitmap image = scene(120);
                isMotionDetected = service.CompareToDetectMotion(ref image);
            }

            Assert.False(isMotionDetected);
        }

        private static MotionDetectionService newService()
        {
            // The reference frame is scene(0), and the last argument is the same threshold that
            // MovedBlockGivesMotion compares MotionLevel against.
            return new MotionDetectionService(50, 10, 8, 4, scene(0), TriggerAlertThreshold);
        }

        // A gray scene (160 x 120) with a dark block 40 pixels wide at the given left position
        private static Bitmap scene(int blockLeft)
        {
            Bitmap image = new Bitmap(160, 120);
            using (Graphics graphics = Graphics.FromImage(image))
            {
                graphics.Clear(Color.Gray);
                // The block is 40 by 40 at y 40; with blockLeft 120 it covers x 120 to 159, the
                // right edge of the 160-pixel frame, so it no longer overlaps where it was at
                // blockLeft 0.
                graphics.FillRectangle(Brushes.Black, blockLeft, 40, 40, 40);
            }
            return image;
        }
    }
}
