// Stand-in for Revit's API (Autodesk.Revit.DB.Visual appearance assets): Revit is the host program and can't be had here.
// An asset is a named list of properties; a property may have connected assets (a texture on a colour, say).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Visual
{
    public enum AssetPropertyType
    {
        APT_Unknown, APT_Boolean, APT_Enum, APT_Integer, APT_Int64, APT_UInt64, APT_Float, APT_Double, APT_String,
        APT_Time, APT_Distance, APT_DoubleArray2d, APT_DoubleArray3d, APT_DoubleArray4d, APT_DoubleMatrix44,
        APT_FloatArray, APT_List, APT_Reference, APT_Asset, APT_Properties,
    }

    public enum AssetType { Appearance }

    public class AssetProperty
    {
        private readonly List<AssetProperty> m_connected = new List<AssetProperty>();

        public AssetProperty(string name, AssetPropertyType type) { Name = name; Type = type; }

        public string Name { get; }
        public AssetPropertyType Type { get; }
        public int NumberOfConnectedProperties { get { return m_connected.Count; } }

        public AssetProperty GetConnectedProperty(int index) { return m_connected[index]; }

        /// <summary>Connects an asset (a bitmap, say) to this property.</summary>
        public void AddConnectedProperty(Asset asset) { m_connected.Add(asset); }
    }

    public class AssetProperties : AssetProperty
    {
        private readonly List<AssetProperty> m_properties;

        public AssetProperties(string name, AssetPropertyType type, IEnumerable<AssetProperty> properties) : base(name, type)
        {
            m_properties = properties.ToList();
        }

        public int Size { get { return m_properties.Count; } }

        public AssetProperty Get(int index) { return m_properties[index]; }
    }

    public class Asset : AssetProperties
    {
        public Asset(string name, params AssetProperty[] properties) : base(name, AssetPropertyType.APT_Asset, properties) { }

        /// <summary>
        /// Always Appearance here, and LibraryName is always empty, whatever the asset. Revit
        /// reports the asset's real type and the library it came from.
        /// </summary>
        public AssetType AssetType { get { return AssetType.Appearance; } }
        public string LibraryName { get { return string.Empty; } }
    }

    public class AssetPropertyBoolean : AssetProperty
    {
        public AssetPropertyBoolean(string name, bool value) : base(name, AssetPropertyType.APT_Boolean) { Value = value; }

        public bool Value { get; }
    }

    public class AssetPropertyDouble : AssetProperty
    {
        public AssetPropertyDouble(string name, double value) : base(name, AssetPropertyType.APT_Double) { Value = value; }

        public double Value { get; }
    }

    public class AssetPropertyString : AssetProperty
    {
        public AssetPropertyString(string name, string value) : base(name, AssetPropertyType.APT_String) { Value = value; }

        public string Value { get; }
    }

    public class AssetPropertyDistance : AssetProperty
    {
        public AssetPropertyDistance(string name, double value, DisplayUnitType unit) : base(name, AssetPropertyType.APT_Distance)
        {
            Value = value; DisplayUnitType = unit;
        }

        public double Value { get; }
        public DisplayUnitType DisplayUnitType { get; }
    }

    public class AssetPropertyDoubleArray4d : AssetProperty
    {
        /// <summary>
        /// Holds no value here, unlike Revit's, whose four numbers (a colour, say) can be read
        /// through its getters.
        /// </summary>
        public AssetPropertyDoubleArray4d(string name) : base(name, AssetPropertyType.APT_DoubleArray4d) { }
    }

    public class AssetPropertyList : AssetProperty
    {
        private readonly List<AssetProperty> m_value;

        public AssetPropertyList(string name, params AssetProperty[] value) : base(name, AssetPropertyType.APT_List) { m_value = value.ToList(); }

        public IList<AssetProperty> GetValue() { return m_value; }
    }

    // Property kinds the add-in names but never reads.
    public class AssetPropertyEnum : AssetProperty { public AssetPropertyEnum(string name) : base(name, AssetPropertyType.APT_Enum) { } }
    public class AssetPropertyInteger : AssetProperty { public AssetPropertyInteger(string name) : base(name, AssetPropertyType.APT_Integer) { } }
    public class AssetPropertyInt64 : AssetProperty { public AssetPropertyInt64(string name) : base(name, AssetPropertyType.APT_Int64) { } }
    public class AssetPropertyUInt64 : AssetProperty { public AssetPropertyUInt64(string name) : base(name, AssetPropertyType.APT_UInt64) { } }
    public class AssetPropertyFloat : AssetProperty { public AssetPropertyFloat(string name) : base(name, AssetPropertyType.APT_Float) { } }
    public class AssetPropertyTime : AssetProperty { public AssetPropertyTime(string name) : base(name, AssetPropertyType.APT_Time) { } }
    public class AssetPropertyDoubleArray2d : AssetProperty { public AssetPropertyDoubleArray2d(string name) : base(name, AssetPropertyType.APT_DoubleArray2d) { } }
    public class AssetPropertyDoubleArray3d : AssetProperty { public AssetPropertyDoubleArray3d(string name) : base(name, AssetPropertyType.APT_DoubleArray3d) { } }
    public class AssetPropertyDoubleMatrix44 : AssetProperty { public AssetPropertyDoubleMatrix44(string name) : base(name, AssetPropertyType.APT_DoubleMatrix44) { } }
    public class AssetPropertyFloatArray : AssetProperty { public AssetPropertyFloatArray(string name) : base(name, AssetPropertyType.APT_FloatArray) { } }
    public class AssetPropertyReference : AssetProperty { public AssetPropertyReference(string name) : base(name, AssetPropertyType.APT_Reference) { } }
}
