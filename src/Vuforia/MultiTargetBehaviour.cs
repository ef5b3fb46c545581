/*
 * Empty subclass; behaviour comes entirely from MultiTargetAbstractBehaviour.
 */
using UnityEngine;


namespace Vuforia
{
    public class MultiTargetBehaviour : MultiTargetAbstractBehaviour
    {
    }
}
