/*
 * Empty non-abstract subclass; all behaviour comes from CloudRecoAbstractBehaviour.
 */
using UnityEngine;


namespace Vuforia
{
    public class CloudRecoBehaviour : CloudRecoAbstractBehaviour
    {
    }
}
