/*
 * Checks the add-in's start-up. The manifest in the output folder must name an application class
 * that loads and shuts down. The command's Execute must fail on a small document without filling
 * the scan's static collections.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitExporter;
using RevitExporter._04_Data;
using Xunit;

namespace RevitExporter.Tests
{
    public class StartTests
    {
        /// <summary>
        /// This is the test output folder, where the manifest, the assembly and the images have to
        /// be present.
        /// </summary>
        static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

        [Fact]
        public void ManifestNamesTheApplicationThatRevitLoads()
        {
            XmlDocument manifest = new XmlDocument();
            manifest.Load(Path.Combine(Folder, "RevitExporter.addin"));
            // The AddIn entry of type Application gives the assembly path and the full class name
            // to instantiate.
            XmlNode addIn = manifest.SelectSingleNode("/RevitAddIns/AddIn[@Type='Application']");
            Assembly assembly = Assembly.LoadFrom(Path.Combine(Folder, addIn["Assembly"].InnerText));
            IExternalApplication application = (IExternalApplication)assembly.CreateInstance(addIn["FullClassName"].InnerText);

            Assert.IsType<RevitApplication>(application);
            Assert.True(File.Exists(Path.Combine(Folder, "logo.png")) && File.Exists(Path.Combine(Folder, "toolTip.bmp")));
            // OnShutdown succeeds here without any earlier OnStartup.
            Assert.Equal(Result.Succeeded, application.OnShutdown(new UIControlledApplication()));
        }

        [Fact]
        public void ExecuteStopsAtTheHardwareKeyCheck()
        {
            TestModel.ResetScan();
            Document doc = new Document();
            doc.ParameterBindings.Insert(new Definition("楼层", BuiltInParameterGroup.PG_TEXT));
            Element wall = doc.Add(new Element { Category = new Category("墙") });
            wall.AddGeometry(new Mesh(new[] { XYZ.Zero, XYZ.BasisX, XYZ.BasisY }, new[] { 0, 1, 2 }));
            doc.ActiveView = doc.Add(new View3D());
            // DLL_PATH points the command at the test output folder.
            RevitApplication.DLL_PATH = Folder;
            string message = string.Empty;

            Result result = new RevitCommand().Execute(
                new ExternalCommandData(new UIApplication(new UIDocument(doc), null)), ref message, new ElementSet());

            // Execute fails without setting a message. LevelName and m_elementSet stay empty after
            // ResetScan, which shows it stopped before scanning the document.
            Assert.Equal(Result.Failed, result);
            Assert.Equal(string.Empty, message);
            Assert.Empty(PropertyLevel.LevelName);
            Assert.Empty(CommonData.m_elementSet);
        }
    }
}
