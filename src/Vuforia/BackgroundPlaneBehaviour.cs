/*
 * Adds nothing to BackgroundPlaneAbstractBehaviour; it is simply a non-abstract subclass of it.
 */
using UnityEngine;

namespace Vuforia
{
    public class BackgroundPlaneBehaviour : BackgroundPlaneAbstractBehaviour
    {
    }
}
