using System;
using System.Collections.Generic;
using System.Linq;
using Core;

namespace Core
{
    public class ConvexHull
    {
        private Point _left;
        private Point _right;
        private List<Point> _upper;
        private List<Point> _lower;
        private List<Point> _points;

        public ConvexHull() { }

        #region Convex Hull Coordinate Calculation

        /// <summary>
        /// Calculates convexhull points for the give coordinates
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public IList<Point> ConvexHullPoints(IEnumerable<Point> points)
        {
            if (points == null) throw new ArgumentNullException("points");

            // With fewer than 3 points there is no hull, so a copy of the points is returned.
            if (points.Count() < 3) return points.ToList();

            _points = points.ToList();

            this.Partition();
            return this.BuildHull();
        }

        #endregion

        /// <summary>
        /// Divides the points into 2 parts - 1 on left and 1 on right
        /// </summary>
        void Partition()
        {
            // Sorting by latitude makes the first and last points extreme, so both must lie on the
            // hull.
            _points = _points.OrderBy(c => c.Lat).ToList();
            _left = _points.First();
            _right = _points.Last();

            _points.Remove(_left);
            _points.Remove(_right);

            _upper = new List<Point>();
            _lower = new List<Point>();

            for (int i = 0; i < _points.Count; i++)
            {
                int getDir = this.Direction(_left, _right, _points[i]);

                if (getDir < 0) _upper.Add(_points[i]);
                else _lower.Add(_points[i]);
            }
        }

        /// <summary>
        /// Checks the cross product to ensure the point is in a clockwise direction
        /// </summary>
        /// <param name="p0"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        int Direction(Point p0, Point p1, Point p2)
        {
            // The cross product is scaled by 10^6 before rounding to int. Smaller values round to
            // 0 and count as collinear, and large spans can overflow Convert.ToInt32.
            double d = (p0.Lat - p1.Lat) * 1000 * ((p2.Long - p1.Long) * 1000) - (p2.Lat - p1.Lat) * 1000 * ((p0.Long - p1.Long) * 1000);
            return Convert.ToInt32(d);
        }

        /// <summary>
        /// Build the hull from the 2 divided sections
        /// </summary>
        /// <returns></returns>
        List<Point> BuildHull()
        {
            List<Point> lower;
            // The lower half runs with factor 1 and the upper with factor -1, so both keep turns
            // in the same rotational sense.
            this.BuildHalfHull(_lower, out lower, 1);

            List<Point> upper;
            this.BuildHalfHull(_upper, out upper, -1);

            // The upper half is reversed so the joined list walks around the hull in one
            // direction. _left and _right both appear twice, once at each join.
            upper.Reverse();
            lower.AddRange(upper);

            return lower;
        }

        /// <summary>
        /// Builds Half-Hull at a time
        /// </summary>
        /// <param name="input"></param>
        /// <param name="output"></param>
        /// <param name="factor">-1 for upper part and 1 for lower part</param>
        void BuildHalfHull(List<Point> input, out List<Point> output, int factor)
        {
            output = new List<Point>();

            // This changes the partition list. Adding _right makes each half end at the far
            // extreme.
            input.Add(_right);
            output.Add(_left);

            while (input.Count != 0)
            {
                output.Add(input.First());
                input.Remove(input.First());

                while (output.Count >= 3)
                {
                    int n = output.Count - 1;
                    int dir = factor * this.Direction(output[n - 2], output[n], output[n - 1]);

                    // A middle point is dropped when it makes a non-convex turn or is collinear,
                    // by the scaled test.
                    if (dir <= 0)
                    {
                        output.RemoveAt(n - 1);
                    }
                    else
                        break;
                }
            }
        }
    }
}
