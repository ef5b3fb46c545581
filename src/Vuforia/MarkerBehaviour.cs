/*
 * Non-abstract subclass with no members of its own over MarkerAbstractBehaviour.
 */
using UnityEngine;

namespace Vuforia
{
    public class MarkerBehaviour : MarkerAbstractBehaviour
    {
    }
}
