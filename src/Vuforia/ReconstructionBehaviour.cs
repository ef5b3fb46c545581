/*
 * Non-abstract subclass with no members beyond ReconstructionAbstractBehaviour.
 */
using UnityEngine;


namespace Vuforia
{
    public class ReconstructionBehaviour : ReconstructionAbstractBehaviour
    {
    }
}
