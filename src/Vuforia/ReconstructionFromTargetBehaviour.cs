/*
 * Empty subclass; behaviour comes from ReconstructionFromTargetAbstractBehaviour.
 */
using UnityEngine;


namespace Vuforia
{
    public class ReconstructionFromTargetBehaviour : ReconstructionFromTargetAbstractBehaviour
    {
    }
}
