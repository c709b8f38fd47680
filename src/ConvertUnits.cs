/*
 * Converts lengths and positions between screen pixels and physics units with one fixed ratio:
 * multiplying gives pixels and dividing gives units, so 250 pixels become 2.5 units and back. The
 * float and Vector2 overloads scale alike.
 */
using Microsoft.Xna.Framework;

namespace Chapayev
{
    /// <summary>
    /// Converts between display pixels and physics simulation units: 100 pixels make one unit.
    /// </summary>
    public static class ConvertUnits
    {
        /// <summary>
        /// One unit is 100 pixels, so a 50-pixel coin is 0.5 units wide.
        /// </summary>
        private const float displayUnitsToSimUnitsRatio = 100f;

        public static float ToDisplayUnits(float simUnits)
        {
            return simUnits * displayUnitsToSimUnitsRatio;
        }

        public static Vector2 ToDisplayUnits(Vector2 simUnits)
        {
            return simUnits * displayUnitsToSimUnitsRatio;
        }

        public static float ToSimUnits(float displayUnits)
        {
            return displayUnits / displayUnitsToSimUnitsRatio;
        }

        public static Vector2 ToSimUnits(Vector2 displayUnits)
        {
            return Vector2.Divide(displayUnits, displayUnitsToSimUnitsRatio);
        }
    }
}
