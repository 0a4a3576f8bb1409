/*
 * Holds a named float value; both the name and the value stay writable.
 */
using UnityEngine;

namespace CnControls
{
    public class VirtualAxis
    {
        public VirtualAxis(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public float Value { get; set; }
    }
}
