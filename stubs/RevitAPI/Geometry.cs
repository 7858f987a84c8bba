// Stand-in for Revit's API (Autodesk.Revit.DB geometry): Revit is the host program and can't be had here.
// It holds only what the add-in calls and what a host needs to build a model; lengths are in feet, as in Revit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static XYZ Zero { get { return new XYZ(0, 0, 0); } }
        public static XYZ BasisX { get { return new XYZ(1, 0, 0); } }
        public static XYZ BasisY { get { return new XYZ(0, 1, 0); } }
        public static XYZ BasisZ { get { return new XYZ(0, 0, 1); } }

        public XYZ Add(XYZ other) { return new XYZ(X + other.X, Y + other.Y, Z + other.Z); }
        public XYZ Subtract(XYZ other) { return new XYZ(X - other.X, Y - other.Y, Z - other.Z); }
        public XYZ Multiply(double value) { return new XYZ(X * value, Y * value, Z * value); }
        public XYZ Divide(double value) { return new XYZ(X / value, Y / value, Z / value); }
        public double DotProduct(XYZ other) { return X * other.X + Y * other.Y + Z * other.Z; }
        public XYZ CrossProduct(XYZ other)
        {
            return new XYZ(Y * other.Z - Z * other.Y, Z * other.X - X * other.Z, X * other.Y - Y * other.X);
        }
        public double GetLength() { return Math.Sqrt(DotProduct(this)); }
        public bool IsZeroLength() { return GetLength() < 1e-9; }
        public XYZ Normalize() { return IsZeroLength() ? this : Divide(GetLength()); }

        public static XYZ operator +(XYZ left, XYZ right) { return left.Add(right); }
        public static XYZ operator -(XYZ left, XYZ right) { return left.Subtract(right); }
        public static XYZ operator *(XYZ left, double value) { return left.Multiply(value); }
        public static XYZ operator *(double value, XYZ right) { return right.Multiply(value); }
        public static XYZ operator /(XYZ left, double value) { return left.Divide(value); }

        public override string ToString() { return "(" + X + ", " + Y + ", " + Z + ")"; }
    }

    public class UV
    {
        public UV(double u, double v) { U = u; V = v; }

        public double U { get; }
        public double V { get; }
    }

    public class Transform
    {
        public Transform(XYZ origin, XYZ basisX, XYZ basisY, XYZ basisZ)
        {
            Origin = origin; BasisX = basisX; BasisY = basisY; BasisZ = basisZ;
        }

        public XYZ Origin { get; set; }
        public XYZ BasisX { get; set; }
        public XYZ BasisY { get; set; }
        public XYZ BasisZ { get; set; }

        public static Transform Identity { get { return new Transform(XYZ.Zero, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ); } }

        public static Transform CreateTranslation(XYZ vector)
        {
            return new Transform(vector, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);
        }

        /// <summary>Rotation by angle (radians) about an axis through the origin (Rodrigues).</summary>
        public static Transform CreateRotation(XYZ axis, double angle)
        {
            XYZ k = axis.Normalize();
            Func<XYZ, XYZ> rotate = v => v * Math.Cos(angle) + k.CrossProduct(v) * Math.Sin(angle) + k * (k.DotProduct(v) * (1 - Math.Cos(angle)));
            return new Transform(XYZ.Zero, rotate(XYZ.BasisX), rotate(XYZ.BasisY), rotate(XYZ.BasisZ));
        }

        public XYZ OfVector(XYZ vector)
        {
            return BasisX * vector.X + BasisY * vector.Y + BasisZ * vector.Z;
        }

        public XYZ OfPoint(XYZ point) { return Origin + OfVector(point); }

        /// <summary>this * right: right is applied first.</summary>
        public Transform Multiply(Transform right)
        {
            return new Transform(OfPoint(right.Origin), OfVector(right.BasisX), OfVector(right.BasisY), OfVector(right.BasisZ));
        }

        public static Transform operator *(Transform left, Transform right) { return left.Multiply(right); }
    }

    public class GeometryObject
    {
    }

    public abstract class Curve : GeometryObject
    {
        public abstract XYZ GetEndPoint(int index);
    }

    public class Line : Curve
    {
        private readonly XYZ[] m_ends;

        private Line(XYZ start, XYZ end) { m_ends = new[] { start, end }; }

        /// <summary>
        /// Any two points are accepted, equal ones too. Revit throws when the ends are closer than
        /// its short curve tolerance.
        /// </summary>
        public static Line CreateBound(XYZ start, XYZ end) { return new Line(start, end); }

        public override XYZ GetEndPoint(int index) { return m_ends[index]; }
    }

    /// <summary>A triangulated face: vertices, three indices a triangle, optional UVs (one per vertex) and its material.</summary>
    public class Mesh : GeometryObject
    {
        /// <summary>
        /// Revit's Mesh has no public constructor. This one lets a host build a face from vertices,
        /// triangle indices and an optional material and UVs; the indices come three per triangle,
        /// so six indices make two triangles.
        /// </summary>
        public Mesh(IList<XYZ> vertices, IList<int> triangleIndices, ElementId materialId = null, IList<UV> uvs = null)
        {
            Vertices = vertices.ToList();
            Indices = triangleIndices.ToList();
            MaterialElementId = materialId ?? ElementId.InvalidElementId;
            UVs = uvs;
        }

        public IList<XYZ> Vertices { get; }
        internal IList<int> Indices { get; }
        internal IList<UV> UVs { get; }
        public ElementId MaterialElementId { get; }
        public int NumTriangles { get { return Indices.Count / 3; } }

        public MeshTriangle get_Triangle(int index) { return new MeshTriangle(this, index); }
    }

    public class MeshTriangle
    {
        private readonly Mesh m_mesh;
        private readonly int m_triangle;

        internal MeshTriangle(Mesh mesh, int triangle) { m_mesh = mesh; m_triangle = triangle; }

        public uint get_Index(int vertex) { return (uint)m_mesh.Indices[m_triangle * 3 + vertex]; }
        public XYZ get_Vertex(int vertex) { return m_mesh.Vertices[(int)get_Index(vertex)]; }
    }

    /// <summary>A planar face, parametrized by an origin and two directions.</summary>
    public class Face : GeometryObject
    {
        private readonly XYZ m_origin, m_xVector, m_yVector;

        public Face(XYZ origin, XYZ xVector, XYZ yVector)
        {
            m_origin = origin; m_xVector = xVector.Normalize(); m_yVector = yVector.Normalize();
        }

        /// <summary>The point's orthogonal projection on the face's plane.</summary>
        public IntersectionResult Project(XYZ point)
        {
            // The projection is onto the unbounded plane and never fails, so a point far off the
            // face still gets UVs. Revit projects onto the bounded face, returns null when that
            // fails, and also fills XYZPoint and Distance.
            XYZ d = point - m_origin;
            UV uv = new UV(d.DotProduct(m_xVector), d.DotProduct(m_yVector));
            return new IntersectionResult { UVPoint = uv };
        }
    }

    public class IntersectionResult
    {
        public UV UVPoint { get; internal set; }
    }

    public enum ViewDetailLevel { Undefined, Coarse, Medium, Fine }

    public class Options
    {
        public bool ComputeReferences { get; set; }
        public ViewDetailLevel DetailLevel { get; set; }
    }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        private readonly List<GeometryObject> m_objects;

        public GeometryElement(IEnumerable<GeometryObject> objects) { m_objects = objects.ToList(); }

        public IEnumerator<GeometryObject> GetEnumerator() { return m_objects.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
