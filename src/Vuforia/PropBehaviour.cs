/*
 * Empty subclass; all behaviour is inherited from PropAbstractBehaviour.
 */
using UnityEngine;


namespace Vuforia
{
    public class PropBehaviour : PropAbstractBehaviour
    {
    }
}
