/*
 * Exposes the scene's single VideoBackgroundManager through a lazily cached static Instance
 * property.
 */
namespace Vuforia
{
    /// <summary>
    /// This class holds the video background configuration for when the VideoBackground is being rendered
    /// </summary>
    public class VideoBackgroundManager : VideoBackgroundManagerAbstractBehaviour
    {
        private static VideoBackgroundManager mInstance = null;
        
        public static VideoBackgroundManager Instance
        {
            get
            {
                // Unity's overloaded null check also treats a destroyed component as null, so the
                // scene is searched again.
                if (mInstance == null)
                {
                    mInstance = FindObjectOfType<VideoBackgroundManager>();
                }

                return mInstance;
            }
        }
    }
}
