/*
 * Holds one mesh of positions, triangle indices, per-point normals and UVs, and derives the
 * normals and planar-projected UVs from the positions alone. CalculateNormals must run before
 * CalculateUVs, because the UV step reads Normals[i] for every point and so needs one normal per
 * point. Both methods replace their output list rather than adding to it. UVs are scaled against
 * the bounding box of the whole mesh, not of each face, so all faces share one texture space.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RevitExportUSX
{
    /// <summary>
    /// 不重复纹理（及纯色）构件的网格：点、三角形索引、点法线和纹理坐标
    /// </summary>
    class ExportedGeometry
    {
        public List<XYZ> Points = new List<XYZ>();
        //每三个索引为一个三角形
        public List<Int32> Indices = new List<Int32>();
        //每个点一个法线
        public List<XYZ> Normals = new List<XYZ>();
        //每个点一个UV，与Points同序
        public List<UV> Uvs = new List<UV>();

        /// <summary>
        /// 计算点法线：使用该点的各三角形单位法线之和，再单位化
        /// </summary>
        public void CalculateNormals()
        {
            // Every point starts at zero, so a point that no triangle references keeps a zero sum.
            XYZ[] sums = new XYZ[Points.Count];
            for (int i = 0; i < sums.Length; i++)
            {
                sums[i] = XYZ.Zero;
            }
            for (int i = 0; i < Indices.Count; i += 3)
            {
                XYZ a = Points[Indices[i]];
                // Each face normal is normalised before it is added, so every triangle weighs the
                // same whatever its area; its side follows the winding, (b-a)×(c-a). Example: a
                // square split as 0,1,2 and 0,2,3, counter-clockwise seen from +Z, adds (0,0,1)
                // twice at points 0 and 2, and (0,0,2) normalises back to (0,0,1).
                XYZ normal = (Points[Indices[i + 1]] - a).CrossProduct(Points[Indices[i + 2]] - a).Normalize();
                for (int j = 0; j < 3; j++)
                {
                    sums[Indices[i + j]] += normal;
                }
            }
            Normals = new List<XYZ>(sums.Length);
            foreach (XYZ sum in sums)
            {
                Normals.Add(sum.Normalize());
            }
        }

        /// <summary>
        /// 计算UV：每个点投影到与其法线主轴垂直的平面上（主轴为X取(Y,Z)，为Y取(X,Z)，为Z取(X,Y)），
        /// 按所有点的包围盒缩放到[0,1]，使不重复纹理恰好覆盖构件一次。
        /// </summary>
        /// <param name="flipU">为true时U翻转为1-U（调用处均为false）</param>
        /// <param name="flipV">为true时V翻转为1-V（调用处均为false）</param>
        /// <param name="repeat">纹理沿构件长度方向（包围盒最长边）重复的次数（类型的注释）；0为不重复</param>
        /// <param name="length">构件的长（实例的长），即纹理重复所沿的长度；方向取包围盒最长边，其数值不改变UV</param>
        public void CalculateUVs(bool flipU, bool flipV, int repeat, double length)
        {
            // With no points these stay at ±infinity, but the UV loop then never runs and Uvs ends
            // empty.
            double[] min = { double.PositiveInfinity, double.PositiveInfinity, double.PositiveInfinity };
            double[] max = { double.NegativeInfinity, double.NegativeInfinity, double.NegativeInfinity };
            foreach (XYZ point in Points)
            {
                double[] p = { point.X, point.Y, point.Z };
                for (int k = 0; k < 3; k++)
                {
                    min[k] = Math.Min(min[k], p[k]);
                    max[k] = Math.Max(max[k], p[k]);
                }
            }

            //沿长度方向的重复次数
            double[] repeats = { 1, 1, 1 };
            if (repeat > 0)
            {
                int longest = 0;
                for (int k = 1; k < 3; k++)
                {
                    // The strict > keeps the lower axis on a tie, so a box 10 by 10 by 2 repeats
                    // along X.
                    if (max[k] - min[k] > max[longest] - min[longest])
                    {
                        longest = k;
                    }
                }
                // Example: extents X 10, Y 2, Z 3 with repeat 4 give repeats {4,1,1}; a point
                // facing mostly Z maps to (X,Y), so halfway along X it gets u = 0.5·4 = 2, while a
                // point facing X maps to (Y,Z) and is not repeated at all.
                repeats[longest] = repeat;
            }

            Uvs = new List<UV>(Points.Count);
            for (int i = 0; i < Points.Count; i++)
            {
                double[] p = { Points[i].X, Points[i].Y, Points[i].Z };
                double nx = Math.Abs(Normals[i].X), ny = Math.Abs(Normals[i].Y), nz = Math.Abs(Normals[i].Z);
                int uAxis = 0, vAxis = 1;
                // Ties go to X first, then Y: a normal of (0.7,0.7,0) projects onto (Y,Z).
                if (nx >= ny && nx >= nz)
                {
                    uAxis = 1;
                    vAxis = 2;
                }
                else if (ny >= nz)
                {
                    vAxis = 2;
                }

                double u = (p[uAxis] - min[uAxis]) / (max[uAxis] - min[uAxis]);
                double v = (p[vAxis] - min[vAxis]) / (max[vAxis] - min[vAxis]);
                // The flip comes before the repeat factor, so a flipped u still runs from 0 up to
                // the repeat count.
                if (flipU)
                {
                    u = 1 - u;
                }
                if (flipV)
                {
                    v = 1 - v;
                }
                Uvs.Add(new UV(u * repeats[uAxis], v * repeats[vAxis]));
            }
        }
    }
}
