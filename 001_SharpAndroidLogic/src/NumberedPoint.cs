namespace SharpAndroidLogic
{
    /// <summary>
    /// A point with indexes written as numbers added after a point
    /// </summary>
    public class NumberedPoint<T>
    {
        /// <summary>
        /// The X coordinate of the point
        /// </summary>
        public T XPoint;

        /// <summary>
        /// The Y coordinate of the point
        /// </summary>
        public T YPoint;

        /// <summary>
        /// The order of the point
        /// </summary>
        public int? Index;

        /// <summary>
        /// Simple constructor that gets the X and Y coordinate
        /// </summary>
        /// <param name="xPoint">X coordinate value</param>
        /// <param name="yPoint">Y coordinate value</param>
        /// <param name="index">Index to be drawn in the view</param>
        public NumberedPoint(T xPoint, T yPoint, int index)
        {
            // The constructor always sets Index, so it is null only if the field is assigned null
            // later. All three fields are public and can change at any time.
            XPoint = xPoint;
            YPoint = yPoint;
            Index = index;
        }
    }
}
