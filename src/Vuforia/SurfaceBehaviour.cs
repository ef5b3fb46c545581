/*
 * Empty subclass; all behaviour is inherited from SurfaceAbstractBehaviour.
 */
using UnityEngine;


namespace Vuforia
{
    public class SurfaceBehaviour : SurfaceAbstractBehaviour
    {
      }
}
