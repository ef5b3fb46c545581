/*
 * Empty non-abstract subclass; behaviour lives entirely in CylinderTargetAbstractBehaviour.
 */
using UnityEngine;


namespace Vuforia
{
    public class CylinderTargetBehaviour : CylinderTargetAbstractBehaviour
    {
    }
}
