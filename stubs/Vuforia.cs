// Stand-in for the Vuforia SDK's runtime (the *AbstractBehaviour bases, TrackableBehaviour,
// players, component factory). Not Vuforia: there is no camera; the host reports what the tracker
// sees with TrackableBehaviour.SetStatus.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { NOT_FOUND, UNKNOWN, UNDEFINED, DETECTED, TRACKED, EXTENDED_TRACKED }

        List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();

        /// <summary>
        /// Here the name is the GameObject's name; in Vuforia it comes from the trackable's dataset
        /// entry.
        /// </summary>
        public string TrackableName { get { return name; } }
        Status status = Status.NOT_FOUND;

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler) { handlers.Add(handler); }

        /// <summary>The device's tracker reports a new status; each registered handler hears of it.</summary>
        public void SetStatus(Status status)
        {
            Status previous = this.status;
            this.status = status;
            foreach (ITrackableEventHandler h in handlers.ToArray()) h.OnTrackableStateChanged(previous, status);
        }
    }

    public class ImageTargetAbstractBehaviour : TrackableBehaviour { }
    public class CylinderTargetAbstractBehaviour : TrackableBehaviour { }
    public class MultiTargetAbstractBehaviour : TrackableBehaviour { }
    public class ObjectTargetAbstractBehaviour : TrackableBehaviour { }
    public class MarkerAbstractBehaviour : TrackableBehaviour { }
    public class PropAbstractBehaviour : TrackableBehaviour { }
    public class SurfaceAbstractBehaviour : TrackableBehaviour { }

    public class BackgroundPlaneAbstractBehaviour : MonoBehaviour { }
    public class CloudRecoAbstractBehaviour : MonoBehaviour { }
    public class HideExcessAreaAbstractBehaviour : MonoBehaviour { }
    public class KeepAliveAbstractBehaviour : MonoBehaviour { }
    public class ReconstructionAbstractBehaviour : MonoBehaviour { }
    public class ReconstructionFromTargetAbstractBehaviour : MonoBehaviour { }
    public class SmartTerrainTrackerAbstractBehaviour : MonoBehaviour { }
    public class TextRecoAbstractBehaviour : MonoBehaviour { }
    public class TurnOffAbstractBehaviour : MonoBehaviour { }
    public class UserDefinedTargetBuildingAbstractBehaviour : MonoBehaviour { }
    public class VideoBackgroundAbstractBehaviour : MonoBehaviour { }
    public class VideoTextureRendererAbstractBehaviour : MonoBehaviour { }
    public class VirtualButtonAbstractBehaviour : MonoBehaviour { }
    public class WebCamAbstractBehaviour : MonoBehaviour { }

    public class MaskOutAbstractBehaviour : MonoBehaviour
    {
        public Material maskMaterial;
    }

    public class VuforiaAbstractBehaviour : MonoBehaviour
    {
        public IUnityPlayer UnityPlayer { get; private set; }
        public void SetUnityPlayerImplementation(IUnityPlayer implementation) { UnityPlayer = implementation; }
    }

    public interface IUnityPlayer { }
    public class NullUnityPlayer : IUnityPlayer { }
    public class AndroidUnityPlayer : IUnityPlayer { }
    public class IOSUnityPlayer : IUnityPlayer { }
    public class PlayModeUnityPlayer : IUnityPlayer { }

    [AttributeUsage(AttributeTargets.Method)]
    public class FactorySetter : Attribute { }

    public class BehaviourComponentFactory
    {
        public static BehaviourComponentFactory Instance { get; set; }
    }

    public class VuforiaBehaviourComponentFactory : BehaviourComponentFactory { }

    public static class VuforiaRuntimeUtilities
    {
        /// <summary>
        /// Always true in this stub; Vuforia reports whether it is enabled in the project's
        /// settings.
        /// </summary>
        public static bool IsVuforiaEnabled() { return true; }
        /// <summary>
        /// Always false in this stub; Vuforia gives true when running in the editor's play mode.
        /// </summary>
        public static bool IsPlayMode() { return false; }
    }
}
