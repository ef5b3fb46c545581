/*
 * Non-abstract subclass adding nothing to HideExcessAreaAbstractBehaviour.
 */
using UnityEngine;


namespace Vuforia
{
    public class HideExcessAreaBehaviour : HideExcessAreaAbstractBehaviour
    {
    }
}
