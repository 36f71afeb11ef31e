/*
 * Declares an empty internal class with no members or behavior.
 */
using UnityEngine;

namespace Assets.Scripts.Events
{
    class _Manager
    {

    }
}
