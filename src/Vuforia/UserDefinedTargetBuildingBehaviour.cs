/*
 * Empty subclass; behaviour comes from UserDefinedTargetBuildingAbstractBehaviour.
 */
using UnityEngine;

namespace Vuforia
{
    public class UserDefinedTargetBuildingBehaviour : UserDefinedTargetBuildingAbstractBehaviour
    {
    }
}
