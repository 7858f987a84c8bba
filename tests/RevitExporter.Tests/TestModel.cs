/*
 * Builds a small Revit document in memory, with a temporary folder holding a texture and a decal
 * file, and drives RevitCommand's private steps against it by reflection. The constructor fills
 * Doc with levels, materials, types and elements. Scan, Choose and Export then share the one Data
 * object and must run in that order, as Execute runs them. The scanner's static lists outlive each
 * model, so the constructor clears them first, and Dispose removes the temporary folder.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;
using RevitExporter._04_Data;

namespace RevitExporter.Tests
{
    /// <summary>
    /// The model of the scan and export tests, and RevitCommand's steps as Execute joins them behind the key check.
    /// 家具 C1 (one triangle), 墙 W1..W4 of one type (W2 a copy of W1), 楼板 F1 (transparent colour and texture,
    /// type 注释 2, 长 3000), 贴花 D1 and D2 of four lines (D1 a decal on W1); all have the shared text parameters 区域, 楼层.
    /// The project base point stands at 高程 10 ft.
    /// </summary>
    class TestModel : IDisposable
    {
        public readonly Document Doc = new Document();
        /// <summary>
        /// The GUID in "N" format is 32 hex digits with no hyphens, so each model gets its own
        /// folder and tests never share files.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "usx" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Scan fills this object, Choose edits it and Export reads it, so all three must use the
        /// same model.
        /// </summary>
        public readonly CommonData Data = new CommonData();
        public readonly RevitCommand Command = new RevitCommand();
        public string Out, Texture, Decal;
        public Element C1, W1, W2, W3, W4, F1, D1, D2;

        public TestModel()
        {
            // The lists are static, so an earlier model's scan or export would still be in them.
            // Clearing must happen before LevelName is filled just below, or it would be emptied
            // again.
            ResetScan();
            // what Execute's loop over ParameterBindings leaves: the shared text parameters (PG_TEXT)
            PropertyLevel.LevelName.AddRange(new[] { "区域", "楼层" });

            // Creating src also creates Root; the out folder is only named here, never created.
            Directory.CreateDirectory(Path.Combine(Root, "src"));
            Out = Path.Combine(Root, "out");
            Texture = Path.Combine(Root, "src", "tex.jpg");
            Decal = Path.Combine(Root, "src", "decal.png");
            // Texture is a real 2×2 JPEG, while Decal holds plain text rather than image data.
            using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(2, 2))
                bmp.Save(Texture, ImageFormat.Jpeg);
            File.WriteAllText(Decal, "decal");

            Level level = Doc.Add(new Level { Name = "1F", Elevation = 10 });
            Set(Doc.Add(new BasePoint()), "高程", StorageType.Double, 10.0);
            Material red = AddMaterial("红", new Color(200, 50, 50), 0, new Asset("Generic"));
            Material blue = AddMaterial("蓝", new Color(0, 0, 255), 50, new Asset("Generic"));
            // Only the tex material carries this bitmap link, to Texture with U repeat off; red
            // and blue get a bare Generic asset.
            AssetPropertyDoubleArray4d diffuse = new AssetPropertyDoubleArray4d("generic_diffuse");
            diffuse.AddConnectedProperty(new Asset("UnifiedBitmapSchema",
                new AssetPropertyString("unifiedbitmap_Bitmap", Texture), new AssetPropertyBoolean("texture_URepeat", false)));
            Material tex = AddMaterial("贴图", new Color(127, 127, 127), 0, new Asset("Tex", diffuse));

            ElementType chairType = Doc.Add(new ElementType());
            ElementType wallType = Doc.Add(new ElementType());
            Set(wallType, "材料说明", StorageType.String, "混凝土");
            // The stored Double and the display text "200" are passed separately, so the value and
            // its shown text need not agree.
            Set(wallType, "宽度", StorageType.Double, 0.656, "200", ParameterType.Number);
            Set(wallType, "是否承重", StorageType.Integer, 1, null, ParameterType.YesNo);
            Set(wallType, "结构材质", StorageType.ElementId, red.Id);
            ElementType floorType = Doc.Add(new ElementType());
            Set(floorType, "注释", StorageType.String, "2");
            ElementType decalType = Doc.Add(new ElementType());

            C1 = Add(new FamilyInstance(), "家具", chairType, "一区", "1F",
                new Mesh(new[] { new XYZ(0, 1, 0), new XYZ(1, 1, 0), new XYZ(0, 1, 1) }, new[] { 0, 1, 2 }, red.Id));
            // W1 and W2 get identical arguments, which makes them the copy pair. W3 differs in
            // zone and offset, W4 only in offset.
            W1 = Wall("一区", "1F", 0, wallType, level, red);
            W2 = Wall("一区", "1F", 0, wallType, level, red);
            W3 = Wall("二区", "1F", 10, wallType, level, red);
            W4 = Wall("一区", "1F", 20, wallType, level, red);
            // The two triangles cover the unit square at z = 0, the first with blue and the second
            // with tex.
            F1 = Add(new Element(), "楼板", floorType, "一区", "2F",
                new Mesh(new[] { new XYZ(0, 0, 0), new XYZ(1, 0, 0), new XYZ(0, 1, 0) }, new[] { 0, 1, 2 }, blue.Id),
                new Mesh(new[] { new XYZ(1, 0, 0), new XYZ(1, 1, 0), new XYZ(0, 1, 0) }, new[] { 0, 1, 2 }, tex.Id));
            // Unlike zone and floor, which go in PG_TEXT, 长 goes in PG_GEOMETRY as a Length with
            // text "3000".
            Set(F1, "长", StorageType.Double, 9.84, "3000", ParameterType.Length, BuiltInParameterGroup.PG_GEOMETRY);
            // The corners of a unit square in the plane y = 0; the lines join them in order and
            // close back at q[0].
            XYZ[] q = { new XYZ(1, 0, 1), new XYZ(2, 0, 1), new XYZ(2, 0, 2), new XYZ(1, 0, 2) };
            GeometryObject[] lines = { Line.CreateBound(q[0], q[1]), Line.CreateBound(q[1], q[2]), Line.CreateBound(q[2], q[3]), Line.CreateBound(q[3], q[0]) };
            D1 = Add(new Element(), "贴花", decalType, "一区", "3F", lines);
            // D2 reuses D1's line objects but takes chairType, so the decal type parameters set
            // below are on D1's type only.
            D2 = Add(new Element(), "贴花", chairType, "一区", "4F", lines);
            Set(decalType, "贴花属性", StorageType.String, "是");
            // 说明 stores W1's id as text and URL the decal file's path.
            Set(decalType, "说明", StorageType.String, W1.Id.ToString());
            Set(decalType, "URL", StorageType.String, Decal);
            Doc.ActiveView = Doc.Add(new View3D());
        }

        /// <summary>Empties the static lists that a scan and an export fill.</summary>
        public static void ResetScan()
        {
            CommonData.m_elementSet.Clear();
            CustomExporterContext.listap.Clear();
            CustomExporterContext.commentValues.Clear();
            CustomExporterContext.lengthValues.Clear();
            PropertyLevel.LevelName.Clear();
        }

        /// <summary>GetUiInputInfo, as Execute calls it before the wizard.</summary>
        public CommonData Scan()
        {
            // The two nulls fill GetUiInputInfo's last two parameters.
            Invoke("GetUiInputInfo", Doc, Data, null, null);
            return Data;
        }

        /// <summary>What the wizard leaves in both modes: USX, 墙 and 楼板 with all their parameters, the folder, the offsets.</summary>
        public void Choose(EXPORT_TYPE type)
        {
            Data.m_exportType = type;
            Data.m_exportFileType = EXPORT_FILE_TYPE.FILE_USX;
            Data.m_exportPath = Out;
            Data.BigNumX = 1;
            Data.BigNumY = 2;
            Data.BigNumZ = 3;
            // Categories match by exact name, so 家具 and 贴花 keep whatever state the scan gave them.
            // This loop only sees what Scan put in m_categoryInfo.
            foreach (CategoryInfo info in Data.m_categoryInfo)
                if (info.m_name == "墙" || info.m_name == "楼板")
                    info.SetAllExported();
        }

        /// <summary>The export after the wizard, as in Execute.</summary>
        public void Export()
        {
            // Same order as Execute: file dictionary, then layer info, then the geometry export.
            Invoke("GetExportFileDic", Data);
            Invoke("WriteLayerInfo", Data);
            using (CustomExporter exporter = new CustomExporter(Doc, new CustomExporterContext(Doc, Data)))
            {
                exporter.IncludeGeometricObjects = true;
                // With ShouldStopOnError set, an error inside the context ends the export instead
                // of being passed over.
                exporter.ShouldStopOnError = true;
                exporter.Export(Doc.ActiveView as View3D);
            }
        }

        /// <summary>
        /// The static lists are not cleared here, which is why the constructor calls ResetScan.
        /// </summary>
        public void Dispose() { Directory.Delete(Root, true); }

        private object Invoke(string name, params object[] args)
        {
            // If no non-public instance method has this name, GetMethod returns null and the call
            // throws NullReferenceException.
            return typeof(RevitCommand).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Command, args);
        }

        private Material AddMaterial(string name, Color color, int transparency, Asset asset)
        {
            // Each material gets its own appearance element and refers to it by id.
            AppearanceAssetElement appearance = Doc.Add(new AppearanceAssetElement(asset));
            return Doc.Add(new Material { Name = name, Color = color, Transparency = transparency, AppearanceAssetId = appearance.Id });
        }

        private Element Wall(string zone, string floor, double x, ElementType type, Level level, Material material)
        {
            // Every wall has the same 4 by 3 rectangle in y = 0, made of triangles (0,1,2) and
            // (0,2,3); only this x translation sets them apart.
            FamilyInstance wall = new FamilyInstance { Transform = Transform.CreateTranslation(new XYZ(x, 0, 0)) };
            Add(wall, "墙", type, zone, floor, new Mesh(new[] { new XYZ(0, 0, 0), new XYZ(4, 0, 0), new XYZ(4, 0, 3), new XYZ(0, 0, 3) },
                new[] { 0, 1, 2, 0, 2, 3 }, material.Id));
            Set(wall, "标高", StorageType.ElementId, level.Id);
            return wall;
        }

        private Element Add(Element e, string category, ElementType type, string zone, string floor, params GeometryObject[] geometry)
        {
            // Choose finds categories by this name.
            e.Category = new Category(category);
            e.TypeId = type.Id;
            e.AddGeometry(geometry);
            // These are the two names the constructor loads into LevelName.
            Set(e, "区域", StorageType.String, zone, null, ParameterType.Text, BuiltInParameterGroup.PG_TEXT);
            Set(e, "楼层", StorageType.String, floor, null, ParameterType.Text, BuiltInParameterGroup.PG_TEXT);
            return Doc.Add(e);
        }

        private static void Set(Element e, string name, StorageType storage, object value, string text = null,
            ParameterType type = ParameterType.Text, BuiltInParameterGroup group = BuiltInParameterGroup.PG_IDENTITY_DATA)
        {
            // By default the value goes in as a Text parameter in PG_IDENTITY_DATA with no display
            // text.
            e.Parameters.Insert(new Parameter(new Definition(name, group, type), storage, value, text));
        }
    }
}
