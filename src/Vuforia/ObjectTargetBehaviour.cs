/*
 * Non-abstract subclass adding nothing to ObjectTargetAbstractBehaviour.
 */
using UnityEngine;


namespace Vuforia
{
    public class ObjectTargetBehaviour : ObjectTargetAbstractBehaviour
    {
    }
}
