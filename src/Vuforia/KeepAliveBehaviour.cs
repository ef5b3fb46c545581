/*
 * Empty subclass of KeepAliveAbstractBehaviour; Unity requires a VuforiaBehaviour on the same
 * object.
 */
using UnityEngine;


namespace Vuforia
{
    [RequireComponent(typeof(VuforiaBehaviour))]
    public class KeepAliveBehaviour : KeepAliveAbstractBehaviour
    {
    }
}
