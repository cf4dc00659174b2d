/*
 * Holds one shared, writable speed value for grunt enemies.
 */
namespace AlphaMorph.EnemyShips
{
    static class EnemyShipSettings
    {
        /// <summary>
        /// Static and not readonly, so any caller can change it.
        /// </summary>
        public static int gruntSpeed = 2; 
    }
}
