/*
 * Non-abstract subclass with no members beyond WebCamAbstractBehaviour.
 */
using UnityEngine;


namespace Vuforia
{
    public class WebCamBehaviour : WebCamAbstractBehaviour
    {
    }
}
