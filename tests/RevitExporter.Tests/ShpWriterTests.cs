/*
 * Writes one folder's shapefile through ShpWriter.CreateShpFiles and reads it back with
 * NetTopologySuite, checking the point geometry, attribute names and values, and the side files.
 * Elements are matched to centres by their prefixed id, and an element without a centre gives no
 * feature.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NetTopologySuite.Features;
using NetTopologySuite.IO.Esri;
using RevitExporter._03_Tool;
using RevitExporter._04_Data;
using Xunit;

namespace RevitExporter.Tests
{
    public class ShpWriterTests
    {
        // Writes one folder's shapefile and reads it back.
        private static Feature[] WriteAndRead(CommonData common, Dictionary<string, STVector> centers, string[] names, params Dictionary<string, string>[] elements)
        {
            // The shapefile takes its name from the last folder, QIANG, so that folder must exist
            // before writing.
            string dir = Path.Combine(Path.GetTempPath(), "shp" + Guid.NewGuid().ToString("N"), "QIANG");
            Directory.CreateDirectory(dir);
            ShpData data = new ShpData { m_fileName = dir };
            data.m_allKindOfPropName.AddRange(names);
            data.m_allPropInfo.AddRange(elements);
            new ShpWriter().CreateShpFiles(new Dictionary<string, ShpData> { { dir, data } }, common, centers);
            // The .cpg file names the attribute text encoding, GB2312.
            Assert.Equal("GB2312", File.ReadAllText(Path.Combine(dir, "QIANG.cpg")));
            Assert.True(File.Exists(Path.Combine(dir, "QIANG.shx")));
            return Shapefile.ReadAllFeatures(Path.Combine(dir, "QIANG.shp"));
        }

        private static Dictionary<string, string> Element(string id, string name, string value)
        {
            // Id and NAME both carry the id, and the third key is the element's own property.
            return new Dictionary<string, string> { { "Id", id }, { "NAME", id }, { name, value } };
        }

        [Fact]
        public void OnePointAnElementWithACentre()
        {
            CommonData common = new CommonData { m_namePrefix = "A_", BigNumX = 1, BigNumY = 2 };
            common.m_invalidPropNameSet["结构材质名称"] = "材质";
            // The keys put m_namePrefix "A_" before the element id. 103 has no centre, so only two
            // features come back.
            var centers = new Dictionary<string, STVector> { { "A_101", new STVector(10, 3, 20) }, { "A_102", new STVector(0, 0, 0) } };
            Feature[] features = WriteAndRead(common, centers, new[] { "Id", "NAME", "结构材质名称" },
                Element("101", "结构材质名称", "混凝土"), Element("102", "结构材质名称", "钢"), Element("103", "结构材质名称", "砖"));

            Assert.Equal(2, features.Length);
            // X is the centre's first value in metres less BigNumX: 10 x 0.3048 - 1 = 2.048.
            Assert.Equal(10 * 0.3048 - 1, features[0].Geometry.Coordinate.X, 9);
            // Y comes from the centre's third value: 20 x 0.3048 - 2 = 4.096.
            Assert.Equal(20 * 0.3048 - 2, features[0].Geometry.Coordinate.Y, 9);
            // A zero centre gives just -BigNumY.
            Assert.Equal(-2, features[1].Geometry.Coordinate.Y, 9);
            Assert.Equal(new object[] { "101", "101", "混凝土" }, features[0].Attributes.GetValues());
            // m_invalidPropNameSet renames 结构材质名称 to 材质 in the field names.
            Assert.Equal(new[] { "Id", "NAME", "材质" }, features[1].Attributes.GetNames());
            Assert.Equal("钢", features[1].Attributes["材质"]);
        }

        [Fact]
        public void ElementsWithDifferentProperties()
        {
            CommonData common = new CommonData();
            common.m_invalidPropNameSet["长"] = null;   // listed, but PageShpName gave it no new name
            var centers = new Dictionary<string, STVector> { { "1", new STVector(0, 0, 0) }, { "2", new STVector(0, 0, 0) } };
            Feature[] features = WriteAndRead(common, centers, new[] { "Id", "NAME", "长", "宽" },
                Element("1", "长", "3000"), Element("2", "宽", "200"));

            // A property an element lacks reads back as null. A null entry in m_invalidPropNameSet
            // leaves the field named 长.
            Assert.Equal(new object[] { "1", "1", "3000", null }, features[0].Attributes.GetValues());
            Assert.Equal(new object[] { "2", "2", null, "200" }, features[1].Attributes.GetValues());
            Assert.Equal(new[] { "Id", "NAME", "长", "宽" }, features[1].Attributes.GetNames());
        }
    }
}
