/*
 * Holds numbered points with nullable values; the parameterless form starts with an empty list,
 * and the other adopts the given list.
 */
using System.Collections.Generic;

namespace SharpAndroidLogic.InterpretedResponses
{
    public class PointResponse : InterpretedResponse
    {
        public List<NumberedPoint<float?>> Points = new List<NumberedPoint<float?>>();

        public PointResponse()
        {
        }

        public PointResponse(List<NumberedPoint<float?>> points)
        {
            Points = points;
        }
    }
}
