namespace AlphaMorph.Ships
{
    /// <summary>
    /// Marks a boss ship; while one is alive the gateway timer stops.
    /// </summary>
    public interface IBoss
    {
    }
}
