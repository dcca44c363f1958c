/*
 * Winding rules, output element kinds and contour orientations, used as tessellation options.
 */
namespace LibTessDotNet
{
    public enum WindingRule
    {
        EvenOdd,
        NonZero,
        Positive,
        Negative,
        AbsGeqTwo,
    }

    public enum ElementType
    {
        Polygons,
        ConnectedPolygons,
        BoundaryContours,
    }

    public enum ContourOrientation
    {
        Original,
        Clockwise,
        CounterClockwise
    }
}
