/*
 * Declares an empty Config class in the network namespace.
 */
using UnityEngine;

namespace Unlight.Network
{
public class Config
    {

    }
}
