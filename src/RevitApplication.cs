/*
 * Adds a ribbon panel to Revit at startup with one push button. The button runs the
 * RevitExporter.RevitCommand type from this same assembly. Its large icon and tooltip image are
 * loaded from logo.png and toolTip.bmp beside the assembly. The assembly directory is also kept in
 * a static field for other code. Shutdown only reports success.
 */
using System;
using Autodesk.Revit.UI;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows.Forms;

namespace RevitExporter
{
    /// <summary>
    /// STAMP USX EXPORTER，导出模型文件为USX
    /// </summary>
    public class RevitApplication : IExternalApplication
    {
        /// <summary>
        /// Stays empty until OnStartup runs, then holds the folder containing this assembly.
        /// </summary>
        public static string DLL_PATH = string.Empty;

        public Autodesk.Revit.UI.Result OnStartup(UIControlledApplication app)
        {
            // All setup runs in one try block. Any exception, such as one thrown while loading
            // either image file, shows its message and returns Failed to Revit. Any panel or
            // button created before that point is left in place.
            try
            {
                //创建菜单
                RibbonPanel ribbonPanel = app.CreateRibbonPanel("Stamp USX Exporter");
                //获取当前文件路径
                string filePath = typeof(RevitApplication).Assembly.Location;
                //文件目录
                DLL_PATH = Path.GetDirectoryName(filePath);

                //创建导出按扭
                PushButtonData pushButtonData = new PushButtonData("CustomerExporter", "导出成USX", filePath, "RevitExporter.RevitCommand");
                // The returned ribbon item is cast so that the image and tooltip properties can be
                // set below.
                PushButton pushButton = ribbonPanel.AddItem(pushButtonData) as PushButton;

                //logo 图标
                string iconPath = Path.Combine(Path.GetDirectoryName(typeof(RevitApplication).Assembly.Location), "logo.png");
                // The icon path is built from the assembly location, so it is already absolute and
                // is parsed that way.
                Uri iconUri = new Uri(iconPath, UriKind.Absolute);
                BitmapImage iconBitmap = new BitmapImage(iconUri);
                pushButton.LargeImage = iconBitmap;

                //帮助文档
                string toolTipPath = Path.Combine(Path.GetDirectoryName(typeof(RevitApplication).Assembly.Location), "toolTip.bmp");
                Uri iconToolTip = new Uri(toolTipPath, UriKind.Absolute);
                BitmapImage iconTipBitmap = new BitmapImage(iconToolTip);
                pushButton.ToolTip = "将三维视图另存为USX文件";
                pushButton.ToolTipImage = iconTipBitmap;
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message);
                return Autodesk.Revit.UI.Result.Failed;
            }

            return Autodesk.Revit.UI.Result.Succeeded;
        }

        public Autodesk.Revit.UI.Result OnShutdown(UIControlledApplication app)
        {
            // No state is held, so nothing needs releasing here.
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
