/*
 * Tests the geometry path without TestModel's model: one instance pushed through CustomExporter
 * into a .usx file, the Transformations stack, and ExportedGeometry's per-vertex normals and
 * texture coordinates. Each texture-coordinate test calls CalculateNormals before CalculateUVs,
 * because the projection is chosen from each normal's dominant axis.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using RevitExporter._03_Tool;
using RevitExporter._04_Data;
using RevitExportUSX;
using Xunit;

namespace RevitExporter.Tests
{
    public class GeometryTests
    {
        private static void AssertXyz(XYZ expected, XYZ actual)
        {
            // Compares within 1e-9 rather than exactly, since rotations by pi/2 leave rounding in
            // the results.
            Assert.True(expected.Subtract(actual).GetLength() < 1e-9, expected + " != " + actual);
        }

        // The numbers of a .usx line such as "2.0480;0.4144;4.0960;," or "3;2,1,0;;".
        private static double[] Numbers(string line)
        {
            // Splits on both separators and drops the empty pieces, so "3;2,1,0;;" gives 3, 2, 1,
            // 0. Parsing uses the invariant culture to read the file's dot decimals.
            return line.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        }

        private static string UvText(ExportedGeometry geometry)
        {
            return string.Join(" ", geometry.Uvs.Select(uv => uv.U + "," + uv.V));
        }

        [Fact]
        public void InstanceExportedToUsx()
        {
            // TestModel.ResetScan runs first because the exporter context keeps static collections
            // such as listap, commentValues and lengthValues, seen in ScanTests.
            TestModel.ResetScan();
            // A fresh folder for each run keeps files from other tests from colliding.
            string root = Path.Combine(Path.GetTempPath(), "usx" + Guid.NewGuid().ToString("N"));
            string folder = Path.Combine(root, "QIANG");
            Directory.CreateDirectory(folder);

            Document doc = new Document();
            Material material = doc.Add(new Material { Color = new Color(200, 100, 50) });
            // turned a quarter about Z, then moved to (10, 20, 3): (x, y, z) -> (10 - y, 20 + x, 3 + z)
            FamilyInstance wall = doc.Add(new FamilyInstance
            {
                Category = new Category("墙"),
                Transform = Transform.CreateTranslation(new XYZ(10, 20, 3)) * Transform.CreateRotation(XYZ.BasisZ, Math.PI / 2)
            });
            wall.AddGeometry(new Mesh(new[] { XYZ.Zero, new XYZ(2, 0, 0), new XYZ(0, 1, 0) }, new[] { 0, 1, 2 }, material.Id));
            CommonData data = new CommonData
            {
                m_exportType = EXPORT_TYPE.TYPE_CATEGORY, m_exportFileType = EXPORT_FILE_TYPE.FILE_USX,
                m_exportPath = root, BigNumX = 1, BigNumY = 2, BigNumZ = 0.5
            };
            data.m_categoryInfo.Add(new CategoryInfo("墙") { m_isUSXExport = true });
            // Maps the element id to its output folder, and the .usx is written there.
            data.m_exportFilePath[wall.Id.ToString()] = folder;
            using (CustomExporter exporter = new CustomExporter(doc, new CustomExporterContext(doc, data)))
            {
                exporter.Export(new View3D());
            }

            string[] lines = File.ReadAllLines(Path.Combine(folder, wall.Id + ".usx"));
            int mesh = Array.IndexOf(lines, "Mesh mesh_" + wall.Id + " {");
            // X, Z, Y in metres less BigNumX, BigNumZ, BigNumY
            Assert.Equal("3;", lines[mesh + 1]);
            // The first vertex (0,0,0) lands at (10,20,3) ft. X is 10 x 0.3048 - 1 = 2.048, Z is 3
            // x 0.3048 - 0.5 = 0.4144, and Y is 20 x 0.3048 - 2 = 4.096.
            Assert.Equal(new[] { 2.048, 0.4144, 4.096 }, Numbers(lines[mesh + 2]));
            // (2,0,0) turns to (0,2,0) and lands at (10,22,3), so Y is 22 x 0.3048 - 2 = 4.7056.
            Assert.Equal(new[] { 2.048, 0.4144, 4.7056 }, Numbers(lines[mesh + 3]));
            // (0,1,0) turns to (-1,0,0) and lands at (9,20,3), so X is 9 x 0.3048 - 1 = 1.7432.
            Assert.Equal(new[] { 1.7432, 0.4144, 4.096 }, Numbers(lines[mesh + 4]));
            // There is one face, and its indices are written in reverse order as 2,1,0.
            Assert.Equal(new[] { "1;", "3;2,1,0;;" }, lines.Skip(mesh + 5).Take(2));
            int uvs = Array.IndexOf(lines, "MeshTextureCoords tc0{");
            Assert.Equal(new[] { 0.0, 0, 1, 0, 0, 1 }, lines.Skip(uvs + 2).Take(3).SelectMany(Numbers));
            Assert.Contains("Material Material__" + material.Id + " {", lines);
            // The stamp picture's name comes from the material's colour 200,100,50 with alpha 255.
            Assert.Contains("      \"Stamp_200_100_50_255.jpg\";", lines);
        }

        [Fact]
        public void NestedTransformsArePushedAndPopped()
        {
            Transformations trans = new Transformations();
            XYZ point = new XYZ(1, 0, 0);
            // With nothing pushed, the same instance comes back.
            Assert.Same(point, trans.ApplyTransform(point));
            trans.PushTransform(Transform.CreateTranslation(new XYZ(5, 0, 0)));   // a link
            trans.PushTransform(Transform.CreateRotation(XYZ.BasisZ, Math.PI / 2)); // an instance in it
            // The last pushed transform acts first: the rotation takes (1,0,0) to (0,1,0), then
            // the link's translation gives (5,1,0).
            AssertXyz(new XYZ(5, 1, 0), trans.ApplyTransform(point));
            trans.PopTransform();
            // After the pop, only the translation is left, giving (6,0,0) through the list
            // overload.
            AssertXyz(new XYZ(6, 0, 0), trans.ApplyTransform(new List<XYZ> { point })[0]);
            trans.ClearTransforms();
            Assert.Same(point, trans.ApplyTransform(point));
        }

        [Fact]
        public void BoxNormalsPointOutOfItsCorners()
        {
            // unit cube, corner i at (i & 1, i >> 1 & 1, i >> 2); every corner has as many triangles on each of its faces
            ExportedGeometry box = new ExportedGeometry
            {
                Points = Enumerable.Range(0, 8).Select(i => new XYZ(i & 1, i >> 1 & 1, i >> 2)).ToList(),
                Indices = { 0, 3, 1, 0, 2, 3, 5, 6, 4, 5, 7, 6, 0, 6, 2, 0, 4, 6, 3, 5, 1, 3, 7, 5, 0, 5, 4, 0, 1, 5, 3, 6, 7, 3, 2, 6 }
            };
            box.CalculateNormals();
            for (int i = 0; i < 8; i++)
            {
                // Each normal is the diagonal out of its corner: corner 7 at (1,1,1) gives
                // (1,1,1)/sqrt 3, and corner 0 gives the negation. The expected value relies on
                // each corner touching the same number of triangles on each of its three faces.
                AssertXyz((box.Points[i] * 2 - new XYZ(1, 1, 1)) / Math.Sqrt(3), box.Normals[i]);
            }
        }

        [Fact]
        public void PointsProjectedAcrossTheirNormalsDominantAxis()
        {
            // box 2 x 3 x 4: a triangle across X, one across Y, one across Z
            ExportedGeometry geometry = new ExportedGeometry
            {
                Points = { XYZ.Zero, new XYZ(0, 3, 0), new XYZ(0, 0, 4), new XYZ(2, 3, 4), new XYZ(0, 3, 4), new XYZ(2, 3, 0), new XYZ(2, 0, 0), new XYZ(2, 3, 0), XYZ.Zero },
                Indices = { 0, 1, 2, 3, 4, 5, 6, 7, 8 }
            };
            geometry.CalculateNormals();
            // Each triangle is mapped onto the two axes other than its normal's dominant one,
            // divided by the box's size along them. The first triangle has its normal along X, so
            // y/3 and z/4 give (0,0), (1,0), (0,1).
            geometry.CalculateUVs(false, false, 0, 0);
            // (y/3, z/4), then (x/2, z/4), then (x/2, y/3)
            Assert.Equal("0,0 1,0 0,1 1,1 0,1 1,0 1,0 1,1 0,0", UvText(geometry));
        }

        [Fact]
        public void CommentAndLengthRepeatTheTextureAlongTheLongestSide()
        {
            ExportedGeometry geometry = new ExportedGeometry { Points = { XYZ.Zero, new XYZ(10, 0, 0), new XYZ(0, 1, 0) }, Indices = { 0, 1, 2 } };
            geometry.CalculateNormals();
            geometry.CalculateUVs(false, false, 3, 3000);   // 注释 3, 长 3000
            // The triangle is 10 long on X and 1 on Y. With 注释 3 and 长 3000, U runs to 3 along the
            // long side, while V still covers 0 to 1 across the short side.
            Assert.Equal("0,0 3,0 0,1", UvText(geometry));
        }
    }
}
