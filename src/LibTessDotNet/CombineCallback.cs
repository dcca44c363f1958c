/*
 * Callback given a position, data objects and matching weights, returning one combined object.
 */
namespace LibTessDotNet
{
    public delegate object CombineCallback(Vec3 position, object[] data, float[] weights);
}
