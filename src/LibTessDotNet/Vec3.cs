namespace LibTessDotNet
{
    /// <summary>
    /// Position of a vertex.
    /// </summary>
    public struct Vec3
    {
        public float X, Y, Z;
    }
}
