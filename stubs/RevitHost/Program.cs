// Example host that plays Revit's part for the add-in, with the Revit API stand-in: it reads the add-in's manifest,
// loads the add-in, calls OnStartup, opens a small model, presses the add-in's button and calls OnShutdown.
// Run it from its output folder, which holds the add-in, its manifest and icons, and the key-check stand-in.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;
using Autodesk.Revit.UI;

namespace RevitHost
{
    static class Program
    {
        // The command that RevitApplication.OnStartup binds to its button, for when OnStartup can't run.
        const string CommandClass = "RevitExporter.RevitCommand";

        static void Main()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            XmlDocument manifest = new XmlDocument();
            manifest.Load(Path.Combine(folder, "RevitExporter.addin"));
            XmlNode addIn = manifest.SelectSingleNode("/RevitAddIns/AddIn[@Type='Application']");
            Assembly assembly = Assembly.LoadFrom(Path.Combine(folder, addIn["Assembly"].InnerText));
            IExternalApplication application = (IExternalApplication)assembly.CreateInstance(addIn["FullClassName"].InnerText);

            UIControlledApplication uiApplication = new UIControlledApplication();
            try
            {
                Console.WriteLine("OnStartup: " + application.OnStartup(uiApplication));
            }
            catch (Exception e)
            {
                Console.WriteLine("OnStartup failed: " + e.GetBaseException().Message);
            }

            PushButton button = uiApplication.GetRibbonPanels().SelectMany(p => p.GetItems()).OfType<PushButton>().FirstOrDefault();
            Assembly commandAssembly = button == null ? assembly : Assembly.LoadFrom(button.AssemblyName);
            IExternalCommand command = (IExternalCommand)commandAssembly.CreateInstance(button == null ? CommandClass : button.ClassName);
            ExternalCommandData data = new ExternalCommandData(new UIApplication(new UIDocument(OpenModel()), new Autodesk.Revit.ApplicationServices.Application()));
            string message = string.Empty;
            Result result = command.Execute(data, ref message, new ElementSet());
            Console.WriteLine("Command: " + result + (string.IsNullOrEmpty(message) ? "" : " (" + message + ")"));

            Console.WriteLine("OnShutdown: " + application.OnShutdown(uiApplication));
        }

        /// <summary>Three walls and a floor with parameters and a material, and a 3D view.</summary>
        static Document OpenModel()
        {
            Document doc = new Document();
            Asset asset = new Asset("Generic");
            AppearanceAssetElement appearance = doc.Add(new AppearanceAssetElement(asset));
            Material concrete = doc.Add(new Material { Name = "混凝土", Color = new Color(180, 180, 170), AppearanceAssetId = appearance.Id });
            Category walls = new Category("墙"), floors = new Category("楼板");
            ElementType wallType = doc.Add(new ElementType { Name = "常规 - 200mm", Category = walls });
            wallType.Parameters.Insert(new Parameter(new Definition("类型注释"), StorageType.String, "外墙"));

            for (int i = 0; i < 3; i++)
            {
                Element wall = doc.Add(new Element { Name = "墙 " + i, Category = walls, TypeId = wallType.Id });
                wall.Parameters.Insert(new Parameter(new Definition("楼层"), StorageType.String, "F1"));
                wall.AddGeometry(TopFace(new XYZ(i * 20, 0, 0), new XYZ(i * 20 + 10, 0.66, 10), concrete.Id));
            }
            Element floor = doc.Add(new Element { Name = "楼板", Category = floors });
            floor.Parameters.Insert(new Parameter(new Definition("楼层"), StorageType.String, "F1"));
            floor.AddGeometry(TopFace(new XYZ(0, 0, -1), new XYZ(50, 20, 0), concrete.Id));

            doc.ActiveView = doc.Add(new View3D { Name = "{3D}" });
            return doc;
        }

        /// <summary>The top face of a box from min to max, as two triangles.</summary>
        static Mesh TopFace(XYZ min, XYZ max, ElementId materialId)
        {
            XYZ[] points = { new XYZ(min.X, min.Y, max.Z), new XYZ(max.X, min.Y, max.Z), new XYZ(max.X, max.Y, max.Z), new XYZ(min.X, max.Y, max.Z) };
            return new Mesh(points, new[] { 0, 1, 2, 0, 2, 3 }, materialId);
        }
    }
}
