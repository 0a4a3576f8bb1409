// Stand-in for the engine's LayerMask.
namespace UnityEngine
{
    public struct LayerMask
    {
        private int _mask;

        public int value { get { return _mask; } }

        public static implicit operator int(LayerMask mask) { return mask._mask; }

        public static implicit operator LayerMask(int intVal) { LayerMask mask; mask._mask = intVal; return mask; }
    }
}
