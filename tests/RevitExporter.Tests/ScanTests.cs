/*
 * Scans the shared TestModel and checks what the scan gathers into CommonData and into
 * CustomExporterContext's static collections: categories with their property names and colours,
 * textures, property assemblies, the decal and the tiling values.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using RevitExporter._04_Data;
using Xunit;
using Color = System.Drawing.Color;

namespace RevitExporter.Tests
{
    public class ScanTests : IDisposable
    {
        private readonly TestModel m = new TestModel();

        public void Dispose() { m.Dispose(); }

        [Fact]
        public void ScanFindsCategoriesPropertiesMaterialsDecalAndTiling()
        {
            // The decal quad below still sits at y 0.1, not on this added face.
            m.D1.AddGeometry(new Face(XYZ.Zero, XYZ.BasisX, XYZ.BasisZ));   // beside its four lines
            CommonData d = m.Scan();
            Assert.Equal(new[] { "家具", "墙", "楼板", "贴花" }, d.m_categoryInfo.Select(c => c.m_name));
            // These indexes follow the category order asserted above.
            CategoryInfo wall = d.m_categoryInfo[1], floor = d.m_categoryInfo[2];
            Assert.Equal(new[] { "材料说明", "宽度", "是否承重", "结构材质", "区域", "楼层", "标高" }, wall.m_paramNameLst.Select(p => p.m_name));
            Assert.Equal(new[] { Color.FromArgb(255, 200, 50, 50) }, wall.m_colorLst);
            Assert.Equal(new[] { Color.FromArgb(128, 0, 0, 255) }, floor.m_colorLst);
            Assert.Equal(new[] { m.Texture }, floor.m_textureSet.Keys);
            // The colour map holds this colour mapped to itself.
            Assert.Equal(Color.FromArgb(128, 0, 0, 255), d.m_oldColorAndNewColor[Color.FromArgb(128, 0, 0, 255)]);

            // one assembly for each set of values (text, number, yes/no, element id, level), in PropertyLevel.LevelName order
            Func<Element, PropAssembly> assembly = e => d.m_propAssemblySet[d.m_exportFileInfo[e.Id.ToString()].propIndx];
            Assert.Equal(6, d.m_propAssemblySet.Count);
            Assert.Equal(new[] { "一区", "1F", "混凝土", "200", "True", "红", "3048" }, assembly(m.W1).m_surPropWords);
            // The destination words are the first three source words with "_Ex" appended.
            Assert.Equal(new[] { "一区_Ex", "1F_Ex", "混凝土_Ex" }, assembly(m.W1).m_desPropWords);
            Assert.Same(assembly(m.W1), assembly(m.W4));
            // W1, W2 and W4 share one assembly because their values match, while W3 differs in 区域.
            Assert.Same(assembly(m.W1), assembly(m.W2));
            Assert.Equal("二区", assembly(m.W3).m_surPropWords[0]);
            Assert.Equal(8, d.dicpublicprop["区域"]);
            Assert.Equal(4, d.dicpublicprop["材料说明"]);
            Assert.Equal(1, d.dicpublicprop["注释"]);

            // the decal: host from 说明, picture from URL, its quad 0.1 ft off the wall
            applique decal = Assert.Single(CustomExporterContext.listap);
            Assert.Equal(new[] { m.D1.Id.IntegerValue, m.W1.Id.IntegerValue }, new[] { decal.OwnerId, decal.EleId });
            Assert.Equal(m.Decal, decal.TexturePath);
            // Coordinates are rounded to three decimals so the 0.1 offset compares as text.
            Assert.Equal(new[] { "1,0.1,1", "2,0.1,1", "2,0.1,2", "1,0.1,2" }, decal.linepoint.Select(p => $"{p.X:0.###},{p.Y:0.###},{p.Z:0.###}"));

            // 注释 of the type and 长 of the instance, for the texture's tiling
            Assert.Equal(m.F1.Id + "=2", string.Join(";", CustomExporterContext.commentValues.Select(p => p.Key + "=" + p.Value)));
            Assert.Equal(m.F1.Id + "=3000", string.Join(";", CustomExporterContext.lengthValues.Select(p => p.Key + "=" + p.Value)));
        }
    }
}
