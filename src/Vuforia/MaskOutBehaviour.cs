using UnityEngine;


namespace Vuforia
{
    public class MaskOutBehaviour : MaskOutAbstractBehaviour
    {
        void Start()
        {
            if (VuforiaRuntimeUtilities.IsVuforiaEnabled())
            {
                // It is recommended to keep the MaskOut shader invisible by
                // assigning it to a RenderTexture while avoiding the common-pitfal of having
                // it not rendered into the color buffer alltogether.

                // Below we grab the shared material and set it to be both
                // invisible and also outside the standard render queue to
                // avoid any unwated rendering-artifacts.

                Renderer renderer = GetComponent<Renderer>();

                // Only the slot count is used; every slot receives maskMaterial so no submesh
                // keeps its own material.
                int count = renderer.materials.Length;
                if (count == 1)
                {
                    renderer.sharedMaterial = maskMaterial;
                }
                else
                {
                    // One mask entry per existing slot, so the renderer keeps the same number of
                    // materials.
                    Material[] newSharedMaterials = new Material[count];
                    for (int i = 0; i < count; ++i)
                    {
                        newSharedMaterials[i] = maskMaterial;
                    }
                    renderer.sharedMaterials = newSharedMaterials;
                }                
            }
        }
    }
}
