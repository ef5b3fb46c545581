/*
 * At Awake, when Vuforia is enabled, destroys this object's MeshRenderer and MeshFilter, removing
 * the visible mesh while the object itself remains.
 */
using UnityEngine;

namespace Vuforia
{
    public class TurnOffBehaviour : TurnOffAbstractBehaviour
    {
        void Awake()
        {
            if (VuforiaRuntimeUtilities.IsVuforiaEnabled())
            {
                // Disable the augmentation in the editor.
                MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
                Destroy(meshRenderer);

                MeshFilter meshFilter = GetComponent<MeshFilter>();
                Destroy(meshFilter);
            }
        }
    }
}
