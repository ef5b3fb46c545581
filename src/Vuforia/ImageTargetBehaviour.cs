/*
 * Empty subclass; all image target behaviour comes from ImageTargetAbstractBehaviour.
 */
using UnityEngine;


namespace Vuforia
{
    public class ImageTargetBehaviour : ImageTargetAbstractBehaviour
    {
    }
}
