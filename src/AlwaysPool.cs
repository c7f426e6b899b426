/*
 * Empty component that only marks its object with the IAlwaysPool interface, adding no behaviour.
 */
using UnityEngine;

namespace Skeletomb
{
    public class AlwaysPool : MonoBehaviour, IAlwaysPool
    {

    }
}
