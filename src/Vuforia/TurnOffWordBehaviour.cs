using UnityEngine;


namespace Vuforia
{
    public class TurnOffWordBehaviour : MonoBehaviour
    {
        void Awake()
        {
            // Nothing is removed while Vuforia is disabled, so the text stays intact.
            if (VuforiaRuntimeUtilities.IsVuforiaEnabled())
            {
                // Disable the augmentation in the editor.
                MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
                Destroy(meshRenderer);

                // HACK We need to disable the dynamically generated text renderer,
                // but we can't do so in the editor or the text field gets cleared.
                // HACK Is there a better way to get the child?
                Transform childTransform = this.transform.FindChild("Text");
                // The Text child may be absent; then only the mesh renderer is removed.
                if (childTransform != null)
                {
                    Destroy(childTransform.gameObject);
                }
            }
        }
    }
}
