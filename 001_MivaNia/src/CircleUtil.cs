/*
 * Circle tests on integer tile offsets: Contains checks x²+y² against radius*(radius+1), and
 * Bounds returns the enclosing (2r+1)-wide square.
 */
using TorvaRio.Math ;

public static class CircleUtil
{
	public static bool Contains(int radius, IntVec2 p)
	{
				return (p.x*p.x + p.y*p.y) <= (radius)*(1+radius) ;
	}

	public static IntRect Bounds(int radius, IntVec2 center)
	{
					return IntRect.MinSize(center - radius*IntVec2.one, (2*radius+1)*IntVec2.one) ;
	}
}
