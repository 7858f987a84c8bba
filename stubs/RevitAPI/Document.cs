// Stand-in for Revit's API (Autodesk.Revit.DB model): Revit is the host program and can't be had here.
// A Document holds elements that code adds; only what the add-in reads and what a host needs to build a model.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ElementId
    {
        public ElementId(int id) { IntegerValue = id; }

        public int IntegerValue { get; }

        public static ElementId InvalidElementId { get { return new ElementId(-1); } }

        public override bool Equals(object obj) { return obj is ElementId other && other.IntegerValue == IntegerValue; }
        public override int GetHashCode() { return IntegerValue; }
        public override string ToString() { return IntegerValue.ToString(); }

        public static bool operator ==(ElementId left, ElementId right) { return Equals(left, right); }
        public static bool operator !=(ElementId left, ElementId right) { return !Equals(left, right); }
    }

    public class Document
    {
        private readonly SortedDictionary<int, Element> m_elements = new SortedDictionary<int, Element>();
        private readonly List<LinkNode> m_links = new List<LinkNode>();
        private int m_nextId = 100;

        /// <summary>
        /// Revit's Document.ActiveView is read-only and follows the view open in the window. Here a
        /// host sets it, and it stays null until then.
        /// </summary>
        public View ActiveView { get; set; }
        public BindingMap ParameterBindings { get; } = new BindingMap();
        public ProjectLocation ActiveProjectLocation { get; set; } = new ProjectLocation(new ProjectPosition(0, 0));

        /// <summary>Adds an element to the model and gives it the next id.</summary>
        public T Add<T>(T element) where T : Element
        {
            element.Id = new ElementId(m_nextId++);
            element.Document = this;
            m_elements.Add(element.Id.IntegerValue, element);
            return element;
        }

        /// <summary>Places a linked model in this one.</summary>
        public void AddLink(Document linked, Transform transform)
        {
            m_links.Add(new LinkNode(linked, transform));
        }

        public Element GetElement(ElementId id)
        {
            Element element;
            return id != null && m_elements.TryGetValue(id.IntegerValue, out element) ? element : null;
        }

        internal IEnumerable<Element> Elements { get { return m_elements.Values; } }
        internal IEnumerable<LinkNode> Links { get { return m_links; } }

        /// <summary>Revit's own FBX exporter, which this stand-in does not have: writes nothing.</summary>
        public bool Export(string folder, string name, ViewSet views, FBXExportOptions options)
        {
            return false;
        }
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> m_elements;

        public FilteredElementCollector(Document document) { m_elements = document.Elements; }

        public FilteredElementCollector OfClass(Type type)
        {
            m_elements = m_elements.Where(type.IsInstanceOfType).ToList();
            return this;
        }

        public IList<Element> ToElements() { return m_elements.ToList(); }

        public IEnumerator<Element> GetEnumerator() { return m_elements.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class Category
    {
        public Category(string name) { Name = name; }

        public string Name { get; }
    }

    public class Element
    {
        private readonly List<GeometryObject> m_geometry = new List<GeometryObject>();

        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
        public Document Document { get; internal set; }
        public string Name { get; set; } = string.Empty;
        public Category Category { get; set; }
        public ElementId TypeId { get; set; } = ElementId.InvalidElementId;
        public ParameterSet Parameters { get; } = new ParameterSet();

        public ElementId GetTypeId() { return TypeId; }

        /// <summary>Adds geometry (meshes, curves) to the element.</summary>
        public void AddGeometry(params GeometryObject[] objects) { m_geometry.AddRange(objects); }

        /// <summary>
        /// The options are ignored here. The result holds only what AddGeometry put in, or is null
        /// when that was nothing. In Revit the options choose the detail level and view, and the
        /// geometry may also hold solids and nested instances.
        /// </summary>
        public GeometryElement get_Geometry(Options options)
        {
            return m_geometry.Count == 0 ? null : new GeometryElement(m_geometry);
        }

        internal IEnumerable<Mesh> Meshes { get { return m_geometry.OfType<Mesh>(); } }

        /// <summary>The materials of the element's geometry.</summary>
        public ICollection<ElementId> GetMaterialIds(bool returnPaintMaterials)
        {
            // The returnPaintMaterials flag is ignored here: the ids come from the meshes'
            // materials, with invalid ids dropped and each id listed once. Revit returns only
            // painted materials when the flag is true and only the others when it is false.
            return Meshes.Select(m => m.MaterialElementId).Where(id => id != ElementId.InvalidElementId).Distinct().ToList();
        }
    }

    public class ElementType : Element
    {
    }

    public class FamilyInstance : Element
    {
        public Transform Transform { get; set; } = Transform.Identity;

        public Transform GetTransform() { return Transform; }
    }

    public class Level : Element
    {
        /// <summary>Elevation in feet.</summary>
        public double Elevation { get; set; }
    }

    public class BasePoint : Element
    {
        public bool IsShared { get; set; }
    }

    public class ProjectPosition
    {
        public ProjectPosition(double eastWest, double northSouth)
        {
            EastWest = eastWest; NorthSouth = northSouth;
        }

        public double EastWest { get; }
        public double NorthSouth { get; }
    }

    public class ProjectLocation
    {
        private readonly ProjectPosition m_position;

        public ProjectLocation(ProjectPosition position) { m_position = position; }

        /// <summary>The shared position of the project's origin (the stand-in places the whole project at one position).</summary>
        public ProjectPosition GetProjectPosition(XYZ point) { return m_position; }
    }

    public enum ParameterType { Invalid, Text, Number, Length, YesNo }

    public enum StorageType { None, Integer, Double, String, ElementId }

    public enum BuiltInParameterGroup
    {
        PG_IDENTITY_DATA = -5000100,
        PG_GEOMETRY = -5000101,
        PG_GRAPHICS = -5000104,
        PG_TEXT = -5000174,
    }

    public class Definition
    {
        public Definition(string name, BuiltInParameterGroup group = BuiltInParameterGroup.PG_IDENTITY_DATA, ParameterType type = ParameterType.Text)
        {
            Name = name; ParameterGroup = group; ParameterType = type;
        }

        public string Name { get; }
        public BuiltInParameterGroup ParameterGroup { get; }
        public ParameterType ParameterType { get; }
    }

    /// <summary>A parameter's value: string, double, int or ElementId after its storage type; the display text for AsValueString.</summary>
    public class Parameter
    {
        private readonly object m_value;
        private readonly string m_valueString;

        public Parameter(Definition definition, StorageType storageType, object value, string valueString = null)
        {
            Definition = definition; StorageType = storageType; m_value = value; m_valueString = valueString;
        }

        public Definition Definition { get; }
        public StorageType StorageType { get; }

        public string AsString() { return m_value as string; }
        public double AsDouble() { return m_value is double ? (double)m_value : 0; }
        public int AsInteger() { return m_value is int ? (int)m_value : 0; }
        public ElementId AsElementId() { return m_value as ElementId ?? ElementId.InvalidElementId; }

        public string AsValueString()
        {
            // Without a given text the raw value is printed, a double in invariant culture (2.5
            // gives "2.5"). Revit formats the value in the document's display units.
            if (m_valueString != null)
                return m_valueString;
            return m_value is double ? ((double)m_value).ToString(System.Globalization.CultureInfo.InvariantCulture) : Convert.ToString(m_value);
        }
    }

    public class ParameterSet : IEnumerable<Parameter>
    {
        private readonly List<Parameter> m_parameters = new List<Parameter>();

        public bool Insert(Parameter parameter)
        {
            m_parameters.Add(parameter);
            return true;
        }

        public IEnumerator<Parameter> GetEnumerator() { return m_parameters.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>The project's parameter bindings (shared and project parameters), by definition.</summary>
    public class BindingMap
    {
        private readonly List<Definition> m_definitions = new List<Definition>();

        /// <summary>
        /// Only the definition is kept, as Insert takes no binding here. In Revit an insert also
        /// takes the binding, and the iterator gives it back through Current.
        /// </summary>
        public bool Insert(Definition key)
        {
            m_definitions.Add(key);
            return true;
        }

        public DefinitionBindingMapIterator ForwardIterator() { return new DefinitionBindingMapIterator(m_definitions); }
    }

    public class DefinitionBindingMapIterator
    {
        private readonly IEnumerator<Definition> m_enumerator;

        internal DefinitionBindingMapIterator(IEnumerable<Definition> definitions) { m_enumerator = definitions.GetEnumerator(); }

        public bool MoveNext() { return m_enumerator.MoveNext(); }
        public Definition Key { get { return m_enumerator.Current; } }
    }

    public class Color
    {
        private readonly bool m_isValid;

        public Color(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; m_isValid = true; }

        private Color() { }

        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
        public bool IsValid { get { return m_isValid; } }

        public static Color InvalidColorValue { get { return new Color(); } }
    }

    public class Material : Element
    {
        public Color Color { get; set; } = new Color(127, 127, 127);
        /// <summary>0 (opaque) to 100.</summary>
        public int Transparency { get; set; }
        public int Shininess { get; set; }
        public ElementId AppearanceAssetId { get; set; } = ElementId.InvalidElementId;
    }

    public class AppearanceAssetElement : Element
    {
        private readonly Visual.Asset m_asset;

        public AppearanceAssetElement(Visual.Asset asset) { m_asset = asset; }

        public Visual.Asset GetRenderingAsset() { return m_asset; }
    }

    public class View : Element
    {
        private readonly Dictionary<ElementId, OverrideGraphicSettings> m_filters = new Dictionary<ElementId, OverrideGraphicSettings>();

        public void AddFilter(ElementId filterId) { m_filters[filterId] = new OverrideGraphicSettings(); }
        public void SetFilterOverrides(ElementId filterId, OverrideGraphicSettings settings) { m_filters[filterId] = settings; }
        public ICollection<ElementId> GetFilters() { return m_filters.Keys.ToList(); }
        public OverrideGraphicSettings GetFilterOverrides(ElementId filterId) { return m_filters[filterId]; }
    }

    public class View3D : View
    {
        /// <summary>
        /// Both are read-only in Revit, which works them out from the view itself. Here a host sets
        /// them, and a new view counts as printable and not a template.
        /// </summary>
        public bool CanBePrinted { get; set; } = true;
        public bool IsTemplate { get; set; }
    }

    public class OverrideGraphicSettings
    {
        public Color SurfaceForegroundPatternColor { get; private set; } = Color.InvalidColorValue;

        public OverrideGraphicSettings SetSurfaceForegroundPatternColor(Color color)
        {
            SurfaceForegroundPatternColor = color;
            return this;
        }
    }

    public class ViewSet
    {
        private readonly List<View> m_views = new List<View>();

        public bool Insert(View view)
        {
            m_views.Add(view);
            return true;
        }
    }

    public class FBXExportOptions
    {
    }

    public enum DisplayUnitType { DUT_UNDEFINED, DUT_MILLIMETERS, DUT_CENTIMETERS, DUT_METERS, DUT_DECIMAL_INCHES, DUT_DECIMAL_FEET }
}
