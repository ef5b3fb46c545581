/*
 * Non-abstract subclass adding nothing to VideoTextureRendererAbstractBehaviour.
 */
using UnityEngine;


namespace Vuforia
{
    public class VideoTextureRenderer : VideoTextureRendererAbstractBehaviour
    {
    }
}
