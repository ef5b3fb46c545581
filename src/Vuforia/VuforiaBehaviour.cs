/*
 * Chooses a platform-specific player implementation at Awake and hands it to the base class. It
 * then adds the component that installs the behaviour factory. It also exposes an instance that is
 * found lazily.
 */
using UnityEngine;


namespace Vuforia
{
    public class VuforiaBehaviour : VuforiaAbstractBehaviour
    {
        static private VuforiaBehaviour mVuforiaBehaviour = null;
        protected void Awake()
        {
            // The null player is the fallback when the platform is neither Android nor iOS and
            // play mode is off; the checks run in that order.
            IUnityPlayer unityPlayer = new NullUnityPlayer();
            if (Application.platform == RuntimePlatform.Android)
            {
                unityPlayer = new AndroidUnityPlayer();
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                unityPlayer = new IOSUnityPlayer();
            }
            else if (VuforiaRuntimeUtilities.IsPlayMode())
            {
                unityPlayer = new PlayModeUnityPlayer();
            }
            SetUnityPlayerImplementation(unityPlayer);

            gameObject.AddComponent<ComponentFactoryStarterBehaviour>();
        }


        public static VuforiaBehaviour Instance
        {
            get
            {
                if (mVuforiaBehaviour == null)
                {
                    // Cached after the first successful lookup. If none exists, this returns null
                    // and searches again on the next call.
                    mVuforiaBehaviour = FindObjectOfType<VuforiaBehaviour>();
                }
                return mVuforiaBehaviour;
            }
        }
    }

}
