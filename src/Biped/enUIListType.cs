/*
 * Declares UI list layouts, each either vertical or horizontal and either a single line or a grid.
 */
namespace Biped
{
    public enum enUIListType
    {
        Vertical = 0,
        Horizontal = 1,
        VerticalGrid = 2,
        HorizontalGrid = 3,
    }
}
