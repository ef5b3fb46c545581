/*
 * Non-abstract subclass adding nothing to SmartTerrainTrackerAbstractBehaviour.
 */
using UnityEngine;


namespace Vuforia
{
    public class SmartTerrainTrackerBehaviour : SmartTerrainTrackerAbstractBehaviour
    {
    }
}
