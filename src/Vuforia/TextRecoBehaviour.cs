/*
 * Non-abstract subclass with no members beyond TextRecoAbstractBehaviour.
 */
using UnityEngine;

namespace Vuforia
{
    public class TextRecoBehaviour : TextRecoAbstractBehaviour
    {
    }
}
