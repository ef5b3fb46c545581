/*
 * Receives state changes for the target on this object and shows or hides its child renderers and
 * colliders. Keeps a static tracking flag and reports the target to TrackerInfo: its name at
 * Start, the camera pose repeatedly while found, and a loss when it is lost.
 */
using UnityEngine;

namespace Vuforia
{
    public class DefaultTrackableEventHandler : MonoBehaviour, ITrackableEventHandler
    {
        private TrackableBehaviour mTrackableBehaviour;
        /// <summary>
        /// Static, so every handler shares it and the latest found or lost change on any instance
        /// decides its value; TrackedTracking polls it.
        /// </summary>
        public static bool isTracking;

        public GameObject ARCamera;
        void Start()
        {
            mTrackableBehaviour = GetComponent<TrackableBehaviour>();
            // Registration happens only when a TrackableBehaviour sits on the same object; without
            // one, this handler never receives state changes.
            if (mTrackableBehaviour)
            {
                mTrackableBehaviour.RegisterTrackableEventHandler(this);
            }

            if (TrackerInfo.Instance != null && mTrackableBehaviour != null)
            {
                TrackerInfo.Instance.OnAddTrackable(mTrackableBehaviour.TrackableName);
            }
        }


        public void OnTrackableStateChanged(
                                        TrackableBehaviour.Status previousStatus,
                                        TrackableBehaviour.Status newStatus)
        {
            // DETECTED, TRACKED and EXTENDED_TRACKED count as found. Every other status goes
            // through the lost path.
            if (newStatus == TrackableBehaviour.Status.DETECTED ||
                newStatus == TrackableBehaviour.Status.TRACKED ||
                newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
            {
                OnTrackingFound();
            }
            else
            {
                OnTrackingLost ();
            }
        }

        private void OnTrackingFound()
        {
            isTracking = true;
            // Passing true includes inactive children, so components under disabled objects are
            // toggled too.
            Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
            Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);

            // Enable rendering:
            foreach (Renderer component in rendererComponents)
            {
                component.enabled = true;
            }

            // Enable colliders:
            foreach (Collider component in colliderComponents)
            {
                component.enabled = true;
            }
            Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " found");

            // Sends the pose now, then every UpdatePeriod seconds; a found state that follows
            // another found state restarts the one repeat, and OnTrackingLost stops it.
            CancelInvoke("OnTrackingFoundWithTransform");
            InvokeRepeating("OnTrackingFoundWithTransform", 0, TrackerInfo.Instance.UpdatePeriod);

        }

        private void OnTrackingLost()
        {
            isTracking = false;

            {
                Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
                Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);

                // Disable rendering:
                foreach (Renderer component in rendererComponents)
                {
                    component.enabled = false;
                }

                // Disable colliders:
                foreach (Collider component in colliderComponents)
                {
                    component.enabled = false;
                }
            }

            Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " lost");
            // Stops the pose repeat before reporting the loss, so no further pose is sent after
            // the target is reported lost.
            CancelInvoke("OnTrackingFoundWithTransform");
            if (TrackerInfo.Instance != null && mTrackableBehaviour != null)
            {
                TrackerInfo.Instance.OnTrackableLost(mTrackableBehaviour.TrackableName);
            }
        }

        void OnTrackingFoundWithTransform()
        {
            if (TrackerInfo.Instance != null && mTrackableBehaviour != null)
            {
                // Sends the ARCamera's world position and rotation, not this target's own
                // transform.
                TrackerInfo.Instance.OnTrackableFound(mTrackableBehaviour.TrackableName, ARCamera.transform.position, ARCamera.transform.rotation);

            }
        }
    }
}
