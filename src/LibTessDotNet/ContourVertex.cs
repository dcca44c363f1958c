/*
 * Pairs a contour point's position with arbitrary caller data.
 */
using System;

namespace LibTessDotNet
{
    public struct ContourVertex
    {
        public Vec3 Position;
        public Object Data;
    }
}
