/*
 * Internal enums for horizontal scan direction and for the edge side, left or right.
 */
namespace ZENDENIX.Mobile.Shared.ClipperLib
{
    enum Direction { dRightToLeft, dLeftToRight };
    enum EdgeSide { esLeft, esRight };  
}
