/*
 * Copies a few settings out of a Revit rendering asset into a MATERIAL_ASSET_INFO: texture repeat,
 * bitmap file path, real-world scale and rotation angle. DumpAssetElement is the entry point. It
 * hands the asset to DumpAssetProperties, which loops over the children, and DumpAssetProperty
 * then dispatches each child by type. Lists, nested assets, property groups and connected
 * properties all lead back into the same recursion, so the whole tree is visited depth first. Only
 * properties with a small set of names are read, and when one name turns up more than once, the
 * last one visited sets the result. Every method swallows its exceptions, so a failure leaves
 * curMatAsset with whatever values were already written.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;
using System;
using System.IO;

namespace RevitExporter._03_Tool
{
    class ExportMaterialAsset
    {
        /// <summary>
        /// Entry point for one asset. It is also called again for each nested asset found inside a
        /// property, so curMatAsset is passed by ref and every level of the recursion writes into
        /// the caller's same value.
        /// </summary>
        internal static void DumpAssetElement(ref MATERIAL_ASSET_INFO curMatAsset, Autodesk.Revit.DB.Visual.Asset asset)
        {
            try
            {
                if (asset != null)
                {
                    string assetName = asset.Name;
                    string assetType = asset.AssetType.ToString();
                    string assetLibrary = asset.LibraryName.ToString();

                    // An Asset is itself an AssetProperties, so this walks the asset's own child
                    // properties. A null asset produces no writes at all.
                    DumpAssetProperties(ref curMatAsset, asset);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Visits children by index from 0 to Size minus 1. If the properties are null, or the loop
        /// throws partway, the remaining children are skipped and the values written so far are
        /// kept.
        /// </summary>
        private static void DumpAssetProperties(ref MATERIAL_ASSET_INFO curMatAsset, AssetProperties properties)
        {
            try
            {
                if (properties != null)
                {
                    for (int i = 0; i < properties.Size; i++)
                    {
                        DumpAssetProperty(ref curMatAsset, properties.Get(i));
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Walks the properties connected to prop, such as a texture asset plugged into a colour
        /// slot. Each one goes back through DumpAssetProperty, so matching names inside connected
        /// textures also update curMatAsset.
        /// </summary>
        private static void DumpConnectedProperties(ref MATERIAL_ASSET_INFO curMatAsset, AssetProperty prop)
        {
            try
            {
                int connectedProps = prop.NumberOfConnectedProperties;
                for (int i = 0; i < connectedProps; i++)
                {
                    DumpAssetProperty(ref curMatAsset, prop.GetConnectedProperty(i));
                }
            }
            catch (Exception)
            {
            }
        }

        //提取单个属性
        private static void DumpAssetProperty(ref MATERIAL_ASSET_INFO curMatAsset, AssetProperty prop)
        {
            try
            {
                // A null child produces no output and does not stop its siblings, because the
                // caller's loop simply moves on to the next index.
                if (null == prop)
                    return;
                string assetPropertyName = prop.Name;

                AssetPropertyBoolean booleanProp;
                AssetPropertyDistance distanceProp;
                AssetPropertyDouble doubleProp;
                AssetPropertyString stringProp;

                Asset pAsset;
                AssetPropertyReference pAssetPropertyRef;
                AssetPropertyDoubleArray3d doubleArray3dProp;
                AssetPropertyDoubleArray4d doubleArray4dProp;
                AssetPropertyList PropList;
                AssetPropertyFloatArray PropFloatArray;

                // The type tag picks the cast. Only boolean, double, string and distance values
                // are written into curMatAsset. List, asset and property-group values are recursed
                // into.
                switch (prop.Type)
                {
                    case AssetPropertyType.APT_Boolean:
                        booleanProp = prop as AssetPropertyBoolean;//反光
                        GetBoolPropertyValue(ref curMatAsset, assetPropertyName, booleanProp);
                        break;
                    // For enum, integer, 64-bit, float, time, array, matrix and reference types,
                    // the value is cast here but nothing is written to curMatAsset.
                    case AssetPropertyType.APT_Enum:
                        AssetPropertyEnum enumProp = prop as AssetPropertyEnum;
                        break;
                    case AssetPropertyType.APT_Integer:
                        AssetPropertyInteger IntProp = prop as AssetPropertyInteger;
                        break;
                    case AssetPropertyType.APT_Int64:
                        AssetPropertyInt64 Int64prop = prop as AssetPropertyInt64;
                        break;
                    case AssetPropertyType.APT_UInt64:
                        AssetPropertyUInt64 UInt64prop = prop as AssetPropertyUInt64;
                        break;
                    case AssetPropertyType.APT_Float:
                        AssetPropertyFloat Floatprop = prop as AssetPropertyFloat;
                        break;
                    case AssetPropertyType.APT_Double:
                        doubleProp = prop as AssetPropertyDouble;
                        GetDoublePropertyValue(ref curMatAsset, assetPropertyName, doubleProp);
                        break;
                    case AssetPropertyType.APT_String:
                        stringProp = prop as AssetPropertyString;
                        GetStringPropertyValue(ref curMatAsset, assetPropertyName, stringProp);
                        break;
                    case AssetPropertyType.APT_Time:
                        AssetPropertyTime timeProp = prop as AssetPropertyTime;
                        break;
                    case AssetPropertyType.APT_Distance:
                        distanceProp = prop as AssetPropertyDistance;
                        GetDistancePropertyValue(ref curMatAsset, assetPropertyName, distanceProp);
                        break;
                    case AssetPropertyType.APT_DoubleArray2d:
                        AssetPropertyDoubleArray2d doubleArray2dProp = prop as AssetPropertyDoubleArray2d;
                        break;
                    case AssetPropertyType.APT_DoubleArray3d:
                        doubleArray3dProp = prop as AssetPropertyDoubleArray3d;
                        break;
                    case AssetPropertyType.APT_DoubleArray4d:
                        doubleArray4dProp = prop as AssetPropertyDoubleArray4d;
                        break;
                    case AssetPropertyType.APT_DoubleMatrix44:
                        AssetPropertyDoubleMatrix44 dArray44Prop = prop as AssetPropertyDoubleMatrix44;
                        break;
                    case AssetPropertyType.APT_FloatArray:
                        PropFloatArray = prop as AssetPropertyFloatArray;
                        break;
                    // Each list element is sent back through DumpAssetProperty, so a list of
                    // assets reaches DumpAssetElement one more level down.
                    case AssetPropertyType.APT_List:
                        PropList = prop as AssetPropertyList;
                        if (PropList.GetValue().Count > 0)
                        {
                            foreach (AssetProperty assetPro in PropList.GetValue())
                            {
                                DumpAssetProperty(ref curMatAsset, assetPro);
                            }
                        }
                        break;
                    case AssetPropertyType.APT_Reference:
                        pAssetPropertyRef = prop as AssetPropertyReference;
                        if (pAssetPropertyRef != null)
                        {
                        }
                        break;
                    // A nested asset starts a full walk of its own. Its matching properties can
                    // overwrite values set by the outer asset.
                    case AssetPropertyType.APT_Asset:
                        pAsset = prop as Asset;
                        if (pAsset != null)
                        {
                            DumpAssetElement(ref curMatAsset, pAsset);
                        }
                        break;
                    // A property group is walked like an asset's own children, through
                    // DumpAssetProperties.
                    case AssetPropertyType.APT_Properties:
                        AssetProperties pAssetProperties = prop as AssetProperties;
                        if (pAssetProperties != null)
                        {
                            DumpAssetProperties(ref curMatAsset, pAssetProperties);
                        }
                        break;
                    default:
                        break;
                }

                // This runs after the type-specific branch, so a property's own value is read
                // first and its connected assets are read afterwards. That order lets connected
                // values overwrite the property's own.
                bool hasConnectedProps = (prop.NumberOfConnectedProperties > 0);
                if (hasConnectedProps)
                {
                    DumpConnectedProperties(ref curMatAsset, prop);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Both the texture and unified-bitmap names write the same field, so whichever of them is
        /// visited last decides isRepeated.
        /// </summary>
        private static void GetBoolPropertyValue(ref MATERIAL_ASSET_INFO curMatAsset, string propName, AssetPropertyBoolean prop)
        {
            try
            {
                if ((propName == "texture_URepeat" || propName == "unifiedbitmap_URepeat"))
                {
                    curMatAsset.isRepeated = prop.Value;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Reads the bitmap path only from the property named unifiedbitmap_Bitmap. An empty value
        /// leaves filePath untouched.
        /// </summary>
        private static void GetStringPropertyValue(ref MATERIAL_ASSET_INFO curMatAsset, string propName, AssetPropertyString prop)
        {
            try
            {
                if ((propName == "unifiedbitmap_Bitmap"))
                {
                    //字符的最后一个字段是文件名，其他是路径
                    if (string.IsNullOrEmpty(prop.Value)) { return; }
                    // The value may list several entries separated by '|', and only the last is
                    // used. For example, "a.png|maps\b.png" gives "maps\b.png".
                    String[] fileNameDirs = prop.Value.Split('|');
                    if (fileNameDirs.Length < 1) { return; }
                    String fileName = fileNameDirs[fileNameDirs.Length - 1];
                    // This can store an empty string or null when GetTexturePath finds no usable
                    // folder. AddMaterialInfo in CommonData treats both as "no texture".
                    curMatAsset.filePath = GetTexturePath(fileName);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Turns a bitmap reference into a path. It returns an empty string when there is no file
        /// name or the final folder does not exist, and null if an exception is thrown.
        /// </summary>
        private static string GetTexturePath(string textureName)
        {
            try
            {
                string texturePath = String.Empty;

                string fileName = Path.GetFileName(textureName);
                if (String.IsNullOrEmpty(fileName))
                {
                    return String.Empty;
                }
                // A bare file name such as "wood.png" has no directory part. That sends it to the
                // fixed Mats folder under the shared Autodesk textures directory.
                string dirName = Path.GetDirectoryName(textureName);
                if (String.IsNullOrEmpty(dirName))
                {
                    //路径为空则取Revit的贴图路径作为默认取贴图的路径
                    texturePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86)
                        + Path.DirectorySeparatorChar + @"Autodesk Shared" + Path.DirectorySeparatorChar
                        + @"Materials" + Path.DirectorySeparatorChar + @"Textures" + Path.DirectorySeparatorChar
                        + @"1" + Path.DirectorySeparatorChar + @"Mats" + Path.DirectorySeparatorChar
                        + fileName;
                    // This branch returns without checking that the folder exists, unlike the
                    // branch below.
                    return texturePath;
                }
                //如果有路径，检查路径是否存在，不存在则依旧用连接的方式取默认地址
                bool exists = System.IO.Directory.Exists(dirName);
                // An existing directory keeps the reference exactly as given.
                if (exists)
                {
                    texturePath = textureName;
                }
                else
                {
                    string texturesDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86)
                        + Path.DirectorySeparatorChar + @"Autodesk Shared" + Path.DirectorySeparatorChar
                        + @"Materials" + Path.DirectorySeparatorChar + @"Textures";
                    // Path.Combine returns textureName unchanged when it is rooted, so in practice
                    // only a relative name such as "1\Mats\x.png" lands under the shared Textures
                    // folder.
                    texturePath = Path.Combine(texturesDir, textureName);
                }
                // The final check looks only at the folder, not the file. A missing file in an
                // existing folder still returns the path.
                if (Directory.Exists(Path.GetDirectoryName(texturePath)))
                {
                    return texturePath;

                }
                else
                {
                    return string.Empty;
                }
            }
            catch (Exception)
            {
                // A null result here differs from the empty string returned above. Callers that
                // test with IsNullOrEmpty treat the two the same way.
                return null;
            }
        }
        /// <summary>
        /// Converts a real-world texture size to a scale and stores both. The scale is 0.9973632
        /// divided by the converted size, so a size equal to that constant gives a scale of 1.
        /// </summary>
        private static void GetDistancePropertyValue(ref MATERIAL_ASSET_INFO curMatAsset, string propName, AssetPropertyDistance prop)
        {
            try
            {
                // The factor is 1 for any unit other than inches or centimetres. For example, 12
                // inches gives 12 × 0.0833 = 0.9996 and a uScale of about 0.99776. 100 cm gives
                // 3.2804 and a uScale of about 0.30404.
                double unitCoef = 1;
                if (prop.DisplayUnitType == DisplayUnitType.DUT_DECIMAL_INCHES)
                {
                    unitCoef = 0.0833;
                }
                else if (prop.DisplayUnitType == DisplayUnitType.DUT_CENTIMETERS)
                {
                    unitCoef = 0.032804;
                }

                var val = prop.Value;
                // A zero size is replaced before the division below. Here 304 × 0.0032808 =
                // 0.9973632, so xReal becomes 0.9973632 and the scale comes out as exactly 1
                // instead of infinity.
                if (val == 0)
                {
                    val = 304;
                    unitCoef = 0.0032808;
                }
                // The X and Y names are handled separately, so an asset that only has X leaves
                // yReal and vScale as they were.
                if (propName == "texture_RealWorldScaleX" || propName == "unifiedbitmap_RealWorldScaleX")
                {
                    curMatAsset.xReal = val * unitCoef;
                    curMatAsset.uScale = 0.9973632 / curMatAsset.xReal;
                }
                else if (propName == "texture_RealWorldScaleY" || propName == "unifiedbitmap_RealWorldScaleY")
                {
                    curMatAsset.yReal = val * unitCoef;
                    curMatAsset.vScale = 0.9973632 / curMatAsset.yReal;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Only the name texture_WAngle is read. The unified-bitmap rotation name is not matched,
        /// so angle stays unchanged for those assets.
        /// </summary>
        private static void GetDoublePropertyValue(ref MATERIAL_ASSET_INFO curMatAsset, string propName, AssetPropertyDouble prop)
        {
            try
            {
                if ((propName == "texture_WAngle"))
                {
                    curMatAsset.angle = prop.Value;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
