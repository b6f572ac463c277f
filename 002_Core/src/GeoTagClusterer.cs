/*
 * Groups map points into clusters for a zoom level. Cluster repeatedly takes the last remaining
 * point as a seed and pulls every other point within a zoom-dependent radius into that seed's
 * ClusterPoint. Only seeds that gathered at least one neighbour are kept. Optionally, each
 * cluster's members are then replaced by their convex hull through ConvexHull. Point reads its
 * coordinates from a GeoTag, while ClusterPoint carries its own settable coordinates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;

namespace Core
{
    public class GeoTagClusterer
    {
        /// <summary>
        /// Multiplies the clustering radius; it is 1 by default, and larger values merge points
        /// from farther apart.
        /// </summary>
        public float Calibration { get; set; }

        public GeoTagClusterer()
        {
            this.Calibration = 1;
        }
        
        /// <summary>
        /// Cluster the given list of points based on map zoom level
        /// </summary>
        /// <param name="points"></param>
        /// <param name="Zoom">Map zoom value (0=World, 15=Very Close)</param>
        /// <returns></returns>
        public List<ClusterPoint> Cluster(List<Point> points, int Zoom)
        {
            return Cluster(points, Zoom, false);
        }

        public List<ClusterPoint> Cluster(List<Point> points, int Zoom, bool applyConvexHull)
        {
            List<ClusterPoint> Result = new List<ClusterPoint>();
            // The radius in degrees halves with each zoom step. Zoom 0 gives 10000000/100000 =
            // 100, Zoom 10 gives 9765/100000 ≈ 0.098 and Zoom 15 gives 305/100000 ≈ 0.003, each
            // multiplied by Calibration.
            double cValue = (10000000 >> Zoom) / 100000.0 * this.Calibration;

            // Consumes the caller's list: every point is removed from it, so it is empty on
            // return.
            while (points.Count > 0)
            {
                Point current = points.Last();
                points.Remove(current);

                ClusterPoint clusterPoint = new ClusterPoint
                {
                    Lat = current.Lat,
                    Long = current.Long,
                    PointsInCluster = new List<Point> { current }
                };

                bool flag = false;
                for (int i = 0; i < points.Count; i++)
                {
                    // Distance is the sum of the latitude and longitude differences in degrees. It
                    // is measured from the seed only, so members are not chained through one
                    // another.
                    double d = Math.Abs(current.Lat - points[i].Lat) + Math.Abs(current.Long - points[i].Long);

                    if (d <= cValue)
                    {
                        flag = true;
                        clusterPoint.PointsInCluster.Add(points[i]);
                        points.RemoveAt(i);
                        // Steps back because RemoveAt shifted the next point into index i.
                        i--;
                    }
                }

                // A seed with no neighbour within the radius is left out of the result.
                if (flag) Result.Add(clusterPoint);
            }

            if (applyConvexHull)
            {
                // After this, a cluster's PointsInCluster holds only its outline points, so its
                // count can shrink; a list of fewer than three points comes back as it was.
                foreach (var item in Result) item.PointsInCluster = this.ProcessConvexHull(item.PointsInCluster);
            }

            return Result;
        }

        public IList<Point> ProcessConvexHull(IEnumerable<Point> points)
        {
            // use custom convexhull
            ConvexHull convexhull = new ConvexHull();
            return convexhull.ConvexHullPoints(points);
        }
    }

    public class Point
    {
        public Node.GeoTag GeoTag { get; set; }

        /// <summary>
        /// These are read through GeoTag, so GeoTag must be set before Lat, Long or Id are read.
        /// </summary>
        public double Lat { get { return GeoTag.Lat; } }
        public double Long { get { return GeoTag.Long; } }
        public string Id { get { return GeoTag.ID; } }

        public Point()
        {

        }

        public Point(Node.GeoTag GeoTag)
        {
            this.GeoTag = GeoTag;
        }
    }

    public class ClusterPoint : Point
    {
        public IList<Point> PointsInCluster { get; set; }

        /// <summary>
        /// These hide the base properties rather than override them, so a ClusterPoint seen through
        /// a Point reference reads Lat and Long from GeoTag instead.
        /// </summary>
        public new double Lat { get; set; }
        public new double Long { get; set; }
        public new string Id { get; set; }

        public ClusterPoint()
        {

        }
    }
}
