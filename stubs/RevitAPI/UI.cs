// Stand-in for Revit's API (Autodesk.Revit.UI, .Attributes, .ApplicationServices): Revit is the host program and
// can't be had here. The ribbon keeps the buttons an add-in adds so that a host can press them.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual, ReadOnly }

    public enum RegenerationOption { Manual }

    public enum JournalingMode { UsingCommandData, NoCommandData }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        /// <summary>
        /// The mode is dropped here, as are the options of the two attributes below. Revit reads
        /// the transaction mode to decide whether the command may open transactions.
        /// </summary>
        public TransactionAttribute(TransactionMode mode) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RegenerationAttribute : Attribute
    {
        public RegenerationAttribute(RegenerationOption option) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class JournalingAttribute : Attribute
    {
        public JournalingAttribute(JournalingMode mode) { }
    }
}

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class ElementSet
    {
    }

    public class UIControlledApplication
    {
        private readonly List<RibbonPanel> m_panels = new List<RibbonPanel>();

        public RibbonPanel CreateRibbonPanel(string panelName)
        {
            RibbonPanel panel = new RibbonPanel(panelName);
            m_panels.Add(panel);
            return panel;
        }

        public List<RibbonPanel> GetRibbonPanels() { return m_panels; }
    }

    public class RibbonPanel
    {
        private readonly List<RibbonItem> m_items = new List<RibbonItem>();

        /// <summary>
        /// The name is dropped, so panels can't be told apart by it. In Revit it is the panel's
        /// title on the ribbon tab.
        /// </summary>
        internal RibbonPanel(string name) { }

        public RibbonItem AddItem(PushButtonData itemData)
        {
            PushButton button = new PushButton(itemData);
            m_items.Add(button);
            return button;
        }

        public IList<RibbonItem> GetItems() { return m_items; }
    }

    public class PushButtonData
    {
        /// <summary>
        /// Name and text are dropped here. In Revit the name must be unique in the panel and the
        /// text is the button's caption.
        /// </summary>
        public PushButtonData(string name, string text, string assemblyName, string className)
        {
            AssemblyName = assemblyName; ClassName = className;
        }

        public string AssemblyName { get; }
        public string ClassName { get; }
    }

    public class RibbonItem
    {
        public string ToolTip { get; set; }
        /// <summary>An ImageSource in Revit; object here so that the stand-in needs no WPF.</summary>
        public object ToolTipImage { get; set; }
    }

    public class PushButton : RibbonItem
    {
        internal PushButton(PushButtonData data)
        {
            AssemblyName = data.AssemblyName; ClassName = data.ClassName;
        }

        /// <summary>The assembly and the IExternalCommand class that the button runs.</summary>
        public string AssemblyName { get; }
        public string ClassName { get; }
        /// <summary>An ImageSource in Revit; object here so that the stand-in needs no WPF.</summary>
        public object LargeImage { get; set; }
    }

    public class UIDocument
    {
        public UIDocument(Document document) { Document = document; }

        public Document Document { get; }
    }

    public class UIApplication
    {
        public UIApplication(UIDocument activeUIDocument, ApplicationServices.Application application)
        {
            ActiveUIDocument = activeUIDocument; Application = application;
        }

        public UIDocument ActiveUIDocument { get; }
        public ApplicationServices.Application Application { get; }
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application) { Application = application; }

        public UIApplication Application { get; }
    }

    public static class TaskDialog
    {
        /// <summary>Revit shows a dialog; the stand-in prints the title and the text.</summary>
        public static void Show(string title, string mainInstruction)
        {
            Console.WriteLine(title);
            Console.WriteLine(mainInstruction);
        }
    }
}
