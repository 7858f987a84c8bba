/*
 * Runs full exports of a shared TestModel and checks what lands on disk: the folder for each
 * layer, the .fp and .bimprj index files, each element's .usx mesh with its texture pictures, the
 * shapefile and the coordinate offset file. xUnit builds a new class instance for each test, so
 * each test gets a fresh model from the field initializer and disposes it through IDisposable. A
 * test scans the model, picks an export type, adjusts the scanned CommonData where needed, and
 * only then exports. The asserts then read the results back from m.Out.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using RevitExporter._04_Data;
using Xunit;
using Color = System.Drawing.Color;

namespace RevitExporter.Tests
{
    public class ExportTests : IDisposable
    {
        private readonly TestModel m = new TestModel();

        public void Dispose() { m.Dispose(); }

        /// <summary>
        /// Joins the given names under the model's output folder. Dir("QIANG", "x.txt") gives
        /// m.Out/QIANG/x.txt, and Dir() gives m.Out itself.
        /// </summary>
        private string Dir(params string[] names) { return Path.Combine(new[] { m.Out }.Concat(names).ToArray()); }

        /// <summary>
        /// Reduces paths to bare file names in ordinal order, so listings compare the same whatever
        /// the directory order or culture.
        /// </summary>
        private static string[] Names(IEnumerable<string> paths) { return paths.Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray(); }

        /// <summary>The vertex and triangle counts of an element's .usx.</summary>
        private static int[] Counts(string folder, Element e)
        {
            string[] lines = File.ReadAllLines(Path.Combine(folder, e.Id + ".usx"));
            int i = Array.FindIndex(lines, l => l.StartsWith("Mesh mesh_" + e.Id));
            // The vertex count follows the mesh header, then one line per vertex, then the
            // triangle count. With 6 vertices and the header at i, the triangle count is read from
            // i+8.
            int vertices = int.Parse(lines[i + 1].TrimEnd(';'));
            return new[] { vertices, int.Parse(lines[i + 2 + vertices].TrimEnd(';')) };
        }

        [Fact]
        public void ExportByCategory()
        {
            // W1 and W2 end with a blue and a red triangle inside their face; a note named after W1 waits in the folder
            ElementId red = m.W1.GetMaterialIds(false).Single(), blue = m.F1.GetMaterialIds(false).First();
            foreach (Element w in new[] { m.W1, m.W2 })
                w.AddGeometry(new Mesh(new[] { XYZ.Zero, new XYZ(1, 0, 0), new XYZ(0, 0, 1) }, new[] { 0, 1, 2 }, blue),
                    new Mesh(new[] { new XYZ(1, 0, 0), new XYZ(2, 0, 0), new XYZ(1, 0, 1) }, new[] { 0, 1, 2 }, red));
            Directory.CreateDirectory(Dir("QIANG"));
            // An empty file already sits in the wall folder, and the listing below expects it to
            // survive the export.
            File.WriteAllText(Dir("QIANG", m.W1.Id + ".txt"), "");
            // Scan runs before Choose and Export, which work on the scanned data.
            m.Scan();
            m.Choose(EXPORT_TYPE.TYPE_CATEGORY);
            m.Export();

            string wall = Dir("QIANG"), floor = Dir("LOUBAN");
            // Only the two category folders appear under the output, in ordinal order.
            Assert.Equal(new[] { "LOUBAN", "QIANG" }, Names(Directory.GetDirectories(m.Out)));
            // The .fp maps each element id to its folder, in W1, W2, W3, W4, F1 order. W2 is
            // listed here even though no .usx is written for it.
            Assert.Equal(new[] { m.W1, m.W2, m.W3, m.W4, m.F1 }.Select(e => e.Id + "=" + (e == m.F1 ? floor : wall)),
                XDocument.Load(Dir("out.fp")).Root.Elements("element").Select(e => e.Attribute("name").Value + "=" + e.Value));
            XElement prj = XDocument.Load(Dir("out.bimprj")).Root;
            Assert.Equal("BIMLayer out", prj.Name + " " + prj.Attribute("name").Value);
            // Each Sonlayer's attribute values are joined in attribute order.
            Assert.Equal(new[] { "QIANG 1 0", "LOUBAN 2 0" }, prj.Elements("Sonlayer").Select(e => string.Join(" ", e.Attributes().Select(a => a.Value))));

            // W2 stands at W1's place: not exported; C1, of a category left out, adds nothing to W1
            Assert.Equal(Names(new[] { m.W1.Id + ".txt", m.W1.Id + ".usx", m.W3.Id + ".usx", m.W4.Id + ".usx", "Stamp_200_50_50_255.jpg", "Stamp_0_0_255_128.png", "decal.png" }),
                Names(Directory.GetFiles(wall).Where(p => !Path.GetFileName(p).StartsWith("QIANG."))));
            // W1 has its own 6 vertices and 2 triangles, plus 3 and 1 for each added triangle,
            // plus the decal's quad of 4 vertices and 2 triangles.
            Assert.Equal(new[] { 6 + 3 + 3 + 4, 2 + 1 + 1 + 2 }, Counts(wall, m.W1));
            Assert.Equal(new[] { 6, 2 }, Counts(wall, m.W3));
            Assert.Equal(new[] { 3 + 3, 1 + 1 }, Counts(floor, m.F1));
            string[] w1 = File.ReadAllLines(Path.Combine(wall, m.W1.Id + ".usx"));
            // the decal's corners (1..2, 0.1, 1..2) ft in metres, z raised by 高程, less BigNumX/Z/Y, after W1's own; its picture
            string[] corners = { "-0.6952;0.3528;-1.9695;,", "-0.3904;0.3528;-1.9695;,", "-0.3904;0.6576;-1.9695;,", "-0.6952;0.6576;-1.9695;;" };
            // For the first corner, 1 ft is 0.3048 m, and less 1 that gives -0.6952. In the third
            // column, 0.1 ft is 0.03048 m, and less 2 that gives -1.9695. Both match X 1 and Y 2
            // in 坐标偏移.txt below.
            Assert.Equal(corners, w1.Skip(Array.IndexOf(w1, corners[0])).Take(4));
            Assert.Contains("      \"decal.png\";", w1);
            // materials red, blue and the decal's; the faces: red, red, blue, red, then the decal's two
            Assert.Equal(new[] { "3;", "6;", "0,", "0,", "1,", "0,", "2,", "2;" }, w1.SkipWhile(l => l != "MeshMaterialList mtls {").Skip(1).Take(8));
            Assert.Contains("      \"Stamp_200_50_50_255.jpg\";", w1);
            Assert.Equal(Names(new[] { m.F1.Id + ".usx", "Stamp_0_0_255_128.png", "Stamp_tex.jpg" }),
                Names(Directory.GetFiles(floor).Where(p => !Path.GetFileName(p).StartsWith("LOUBAN."))));
            // The texture is copied byte for byte under a Stamp_ name.
            Assert.Equal(File.ReadAllBytes(m.Texture), File.ReadAllBytes(Path.Combine(floor, "Stamp_tex.jpg")));
            // Here the opaque wall colour got a .jpg, while the half-transparent floor colour
            // (alpha 128) got a .png whose pixels keep that alpha.
            using (Bitmap png = new Bitmap(Path.Combine(floor, "Stamp_0_0_255_128.png")))
                Assert.Equal(Color.FromArgb(128, 0, 0, 255), png.GetPixel(9, 9));

            // the shapefile: one record for each exported element
            Assert.True(File.Exists(Path.Combine(wall, "QIANG.shp")));
            // A dBase header holds the record count as the 32-bit integer at byte 4. QIANG has 3
            // records (W1, W3, W4) and LOUBAN has 1 (F1).
            Assert.Equal(3, BitConverter.ToInt32(File.ReadAllBytes(Path.Combine(wall, "QIANG.dbf")), 4));
            Assert.Equal(1, BitConverter.ToInt32(File.ReadAllBytes(Path.Combine(floor, "LOUBAN.dbf")), 4));
            Assert.Equal(new[] { "X : 1.000000", "Y : 2.000000", "Z : 3.000000" }, File.ReadAllLines(Dir("坐标偏移.txt")));
        }

        [Fact]
        public void AnElementThatFailsLeavesNothingInTheNext()
        {
            // W2 stands off W1; W1's decal picture has gone, so W1's export stops with a message
            ((FamilyInstance)m.W2).Transform = Transform.CreateTranslation(new XYZ(5, 0, 0));
            File.Delete(m.Decal);
            m.Scan();
            m.Choose(EXPORT_TYPE.TYPE_CATEGORY);
            // The export runs through ExportFormsTests.Modal, which must give 1 here.
            Assert.Equal(1, ExportFormsTests.Modal(m.Export));
            // W2 has only its own 6 vertices and 2 triangles, so nothing from W1's stopped export
            // carried into the next element.
            Assert.Equal(new[] { 6, 2 }, Counts(Dir("QIANG"), m.W2));
        }

        [Fact]
        public void ExportByPropertyThenEmptyLayersLeaveTheProject()
        {
            CommonData d = m.Scan();
            m.Choose(EXPORT_TYPE.TYPE_PROPERTY);
            // The decal category is marked for export as well.
            d.m_categoryInfo.Single(c => c.m_name == "贴花").SetAllExported();
            // the wizard: levels 区域 and 楼层 (first in PropertyLevel.LevelName); 值域映射 renames 一区 only
            foreach (PropAssembly p in d.m_propAssemblySet)
            {
                // Keeping only the first two source words gives two levels of folders.
                p.m_desPropWords.Clear();
                p.m_desPropWords.AddRange(p.m_surPropWords.Take(2));
            }
            // Only 一区 is mapped, so 二区 keeps its name, giving DONGQU and ERQU.
            d.dicUserSelectProp["区域"] = new Dictionary<string, string> { { "一区", "东区" } };
            m.Export();

            Assert.Equal(new[] { "DONGQU", "ERQU" }, Names(Directory.GetDirectories(m.Out)));
            Assert.Equal(new[] { "1F", "2F", "3F", "4F" }, Names(Directory.GetDirectories(Dir("DONGQU"))));
            Assert.True(new[] { Dir("DONGQU", "1F", m.W1.Id + ".usx"), Dir("DONGQU", "1F", m.W4.Id + ".usx"),
                Dir("ERQU", "1F", m.W3.Id + ".usx"), Dir("DONGQU", "2F", m.F1.Id + ".usx") }.All(File.Exists));
            // 3F and 4F are created, but no file lands in them.
            Assert.Equal(new string[0], Names(Directory.GetFiles(Dir("DONGQU", "3F")).Concat(Directory.GetFiles(Dir("DONGQU", "4F")))));

            // Execute's clean-up of the .bimprj: the layers whose folders stayed empty (D1, D2 have no faces) go
            XmlDocument prj = new XmlDocument();
            prj.Load(Dir("out.bimprj"));
            XmlNode zone = prj.DocumentElement.ChildNodes.Cast<XmlNode>().Single(n => n.Attributes["name"].Value == "DONGQU");
            Func<string[]> floors = () => zone.ChildNodes.Cast<XmlNode>().Select(n => n.Attributes["name"].Value).ToArray();
            Assert.Equal(new[] { "1F", "2F", "3F", "4F" }, floors());
            // RemoveEmptyLayers is called directly on the loaded tree. It drops the child nodes of
            // zone whose folders under m.Out/DONGQU hold no files, here 3F and 4F.
            m.Command.RemoveEmptyLayers(m.Out, "DONGQU", zone, prj.DocumentElement);
            Assert.Equal(new[] { "1F", "2F" }, floors());
        }
    }
}
