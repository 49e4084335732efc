/*
 * Writes objects to XmlElement trees by reflecting over their instance fields and reads such trees
 * back into objects; it also holds string parsers, a field-by-field copier and range math helpers.
 * ToXmlElement decides field by field what to save. Simple values become attributes, lists become
 * "List" child elements and other objects become nested elements through recursion. FromXmlElement
 * reverses this: it matches lists by their Name attribute, nested objects by their declared type
 * name and attributes by field name, and parses text with Vector3FromString, Vector2FromString and
 * ColorFromString. The static OmitDefaultValues flag is state shared across the recursive
 * ToXmlElement calls.
 */
using System.Xml;
using System.Reflection;
using System.IO;
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Opts a field into ToXmlElement even when its type is neither one of the simple types nor an
/// IList.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class SaveFieldToXml : System.Attribute
{
}

/// <summary>
/// Save the value as a string (for example UnityEngine.Color -> "Color(0.5f, 0.5f, 0.5f)")
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class SaveAsString : System.Attribute
{
}

/// <summary>
/// When saving to xml, add the field to xml even if it has default value
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class SaveDefaultValues : System.Attribute
{
}

/// <summary>
/// Only used at runtime, no need to save these
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class RuntimeField : System.Attribute
{
}

public class QDUtilities
{
    /// <summary>
    /// While true, ToXmlElement skips a simple-typed field whose value equals its type's default,
    /// unless the field is marked SaveDefaultValues. ToXmlElement sets it to false while
    /// serializing the nested object of a SaveDefaultValues field, so that whole subtree keeps its
    /// defaults. Afterwards it sets the flag back to true rather than to its earlier value.
    /// </summary>
    public static bool OmitDefaultValues = true;

    /// <summary>
    /// The element is named after the runtime type's short Name, without namespace. A null obj
    /// gives null, and the caller appends that result as it is.
    /// </summary>
    public static XmlElement ToXmlElement(object obj, XmlDocument doc)
    {
        if (obj == null)
        {
            return null;
        }

        Type type = obj.GetType();
        // GetFields does not return private fields declared on base classes, so those are never
        // written.
        FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance); // Gets the type fields.

        if (type.IsSubclassOf(typeof(StatusEffect)))
        {
            fields = type.GetFields(BindingFlags.FlattenHierarchy | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        }

        XmlElement rootElement = doc.CreateElement(type.Name); // Create new element.

        foreach (FieldInfo field in fields)
        {
            string fieldName = field.Name;
            // A null field is skipped entirely, so on load that field keeps whatever the
            // constructor gave it.
            object fieldValue = field.GetValue(obj); // Get the object this field has.

            if (fieldValue == null)
            {
                continue;
            }

            // fieldType is the runtime type of the value. The list checks and the default
            // comparison below use the declared field.FieldType instead.
            Type fieldType = fieldValue.GetType();

            bool store = false;

            // Simple types and IList fields are saved automatically, and SaveFieldToXml or
            // SaveAsString opt other fields in. RuntimeField is checked last, so it overrides all
            // of these.
            if (IsSimpleStringSerializable(fieldType) || typeof(IList).IsAssignableFrom(field.FieldType))
            {
                store = true;
            }

            if (field.GetCustomAttributes(typeof(SaveFieldToXml), false).Length > 0)
            {
                store = true;
            }

            if (field.GetCustomAttributes(typeof(SaveAsString), false).Length > 0)
            {
                store = true;
            }

            if (field.GetCustomAttributes(typeof(RuntimeField), false).Length > 0)
            {
                store = false;
            }

            if (!store) // If the field is not marked for saving then skip this member.
            {
                continue;
            }

            if (typeof(IList).IsAssignableFrom(field.FieldType)) // Array or list
            {
                // Produces <List Name="field" ObjectType="element type"> with one child for each
                // non-null item.
                XmlElement list = doc.CreateElement("List");
                list.SetAttribute("Name", field.Name);

                string objType = string.Empty;

                if (field.FieldType.IsArray)
                {
                    objType = field.FieldType.GetElementType().ToString();
                }
                else
                {
                    // A non-array IList takes its element type from the first generic argument;
                    // for example List<int> gives "System.Int32".
                    objType = field.FieldType.GetGenericArguments()[0].ToString();
                }

                list.SetAttribute("ObjectType", objType);

                foreach (object listObj in (fieldValue as IList))
                {
                    // Null entries are dropped, so a list [a, null, b] reads back with two items.
                    if (listObj == null)
                    {
                        continue;
                    }

                    Type listObjType = listObj.GetType();

                    if (IsSimpleStringSerializable(listObjType))
                    {
                        // A simple item becomes an element named after its type, with its ToString
                        // text as content; for example the int 5 becomes <Int32>5</Int32>.
                        XmlElement listElement = doc.CreateElement(listObjType.Name); // Create new element.

                        string elementValue = listObj.ToString();

                        listElement.InnerText = elementValue;

                        list.AppendChild(listElement); // Add element to the list.
                    }
                    else
                    {
                        // A complex item recurses and is named after its own type name. For
                        // generic lists, FromXmlElement later resolves that name with
                        // Type.GetType.
                        XmlElement childElement = ToXmlElement(listObj, doc);

                        list.AppendChild(childElement); // Add element to the list.
                    }
                }

                // An empty list is not written, so on load the field keeps its constructor value
                // instead of getting an empty list.
                if (list != null && list.ChildNodes.Count > 0)
                {
                    rootElement.AppendChild(list); // Add element to the root element.
                }
            }
            else if (fieldValue != null)
            {
                bool saveDefaultValue = false;
                if (field.GetCustomAttributes(typeof(SaveDefaultValues), false).Length > 0)
                {
                    saveDefaultValue = true;
                }

                if (IsSimpleStringSerializable(fieldType)) // These are the easy to store types (the ones that can be easily converted to string and back )
                {
                    // The attribute is written when defaults are not being omitted or when the
                    // value differs from the default. For example, with OmitDefaultValues true an
                    // int field holding 0 is skipped, while 3 is written as "3".
                    if ((OmitDefaultValues && !HasDefaultValue(field.FieldType, fieldValue))
                        || !OmitDefaultValues)
                    {
                        string elementValue = fieldValue.ToString();

                        rootElement.SetAttribute(fieldName, elementValue);
                    }
                    else if (saveDefaultValue) // If the saveDefaultValues is used we add the field even if it has default value
                    {
                            string elementValue = fieldValue.ToString();
                            rootElement.SetAttribute(fieldName, elementValue);
                    }
                }
                else if (field.GetCustomAttributes(typeof(SaveAsString), false).Length > 0)
                {
                    // Only the object's name is stored for Texture2D and GameObject fields;
                    // SaveAsString fields of any other type write nothing here.
                    if (field.FieldType.Equals(typeof(Texture2D)))
                    {
                        Texture2D tex = fieldValue as Texture2D;

                        string value = tex.name;

                        rootElement.SetAttribute(fieldName, value);
                    }
                    if (field.FieldType.Equals(typeof(GameObject)))
                    {
                        GameObject tex = fieldValue as GameObject;

                        string value = tex.name;

                        rootElement.SetAttribute(fieldName, value);
                    }
                }
                else if (!IsMonoBehaviour(fieldType)) // we need to recursively create elements (for example Upgrade class is not a MonoBehaviour)
                {
                    if (saveDefaultValue)
                    {
                        OmitDefaultValues = false;
                    }
                    
                    XmlElement childElement = ToXmlElement(fieldValue, doc);
                    rootElement.AppendChild(childElement); // Add element to the root element.
                    
                    if (saveDefaultValue)
                    {
                        OmitDefaultValues = true;
                    }
                }
            }
        }

        return rootElement;
    }
    /// <summary>
    /// A simple value type is compared with a freshly created default instance, so 0, 0f, false or
    /// Vector3.zero count as default. A reference type such as string counts as default only when
    /// null.
    /// </summary>
    private static bool HasDefaultValue(Type fieldType, object fieldValue)
    {
        if (IsSimpleStringSerializable(fieldType))
        {
            if (fieldType.IsValueType)
            {
                if (Activator.CreateInstance(fieldType).Equals(fieldValue))
                {
                    return true;
                }
            }
            else
            {
                if (fieldValue == null)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Lists the nine kinds of type stored as plain text. The parsing branches in FromXmlElement
    /// cover exactly these same kinds.
    /// </summary>
    private static bool IsSimpleStringSerializable(Type type)
    {
        if (type.Equals(typeof(int)) || type.Equals(typeof(float)) || type.Equals(typeof(double)) || type.Equals(typeof(string)) || type.Equals(typeof(bool))
            || type.IsEnum || type.Equals(typeof(Vector3)) || type.Equals(typeof(Vector2)) || type.Equals(typeof(Color)))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True for MonoBehaviour itself and every subclass.
    /// </summary>
    private static bool IsMonoBehaviour(Type type)
    {
        if (typeof(MonoBehaviour).IsAssignableFrom(type))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Fills the fields of an existing obj; fields with no matching XML keep their current values.
    /// Child elements are handled first and attributes after them.
    /// </summary>
    public static void FromXmlElement(object obj, XmlElement element)
    {
        Type type = obj.GetType();
        FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

        // Records the fields already filled, so repeated child elements of one type go to
        // successive fields of that type, in the order GetFields returns them.
        ArrayList usedFields = new ArrayList();

        // Every child node is cast to XmlElement, so the element must contain only element
        // children.
        foreach (XmlElement fieldElement in element.ChildNodes)
        {
            if (fieldElement.Name.Equals("List"))
            {
                string objType = fieldElement.GetAttribute("ObjectType");
                string name = fieldElement.GetAttribute("Name");
                
                // A List element whose Name matches no field is ignored.
                FieldInfo foundInfo = null;

                foreach (FieldInfo field in fields)
                {
                    if (field.Name.Equals(name))
                    {
                        foundInfo = field;
                        break;
                    }
                }

                Type elementType = null;

                if (foundInfo != null)
                {
                    if (foundInfo.FieldType.IsArray)
                    {
                        elementType = foundInfo.FieldType.GetElementType();

                        // The array is sized from the child count, with one slot per child
                        // element.
                        Array refToField = Array.CreateInstance(elementType, fieldElement.ChildNodes.Count);

                        for (int i = 0; i < fieldElement.ChildNodes.Count; i++)
                        {
                            XmlElement listElement = (XmlElement)fieldElement.ChildNodes[i];

                            // The text is parsed by the declared element type. int, float, double
                            // and bool here use the current culture, whereas the vector and color
                            // helpers use the invariant culture.
                            if (IsSimpleStringSerializable(elementType))
                            {
                                string t = listElement.InnerText;

                                if (elementType.Equals(typeof(string)))
                                {
                                    refToField.SetValue(t, i);
                                }

                                if (elementType.Equals(typeof(int)))
                                {
                                    refToField.SetValue(int.Parse(t), i);
                                }

                                if (elementType.Equals(typeof(float)))
                                {
                                    refToField.SetValue(float.Parse(t), i);
                                }

                                if (elementType.Equals(typeof(double)))
                                {
                                    refToField.SetValue(double.Parse(t), i);
                                }

                                if (elementType.Equals(typeof(bool)))
                                {
                                    refToField.SetValue(bool.Parse(t), i);
                                }

                                if (elementType.IsEnum)
                                {
                                    refToField.SetValue(Enum.Parse(elementType, t), i);
                                }

                                if (elementType.Equals(typeof(Vector3)))
                                {
                                    refToField.SetValue(Vector3FromString(t), i);
                                }

                                if (elementType.Equals(typeof(Vector2)))
                                {
                                    refToField.SetValue(Vector2FromString(t), i);
                                }

                                if (elementType.Equals(typeof(Color)))
                                {
                                    refToField.SetValue(ColorFromString(t), i);
                                }
                            }
                            else
                            {
                                // Array items are created from the declared element type, which
                                // needs a parameterless constructor.
                                object listObj = Activator.CreateInstance(elementType); // Create new instance of the field type.

                                FromXmlElement(listObj, listElement);

                                refToField.SetValue(listObj, i);
                            }
                        }

                        foundInfo.SetValue(obj, refToField); // Assign this field.
                    }
                    else
                    {
                        elementType = foundInfo.FieldType.GetGenericArguments()[0];

                        // A new list is created from the field's type and replaces whatever list
                        // the object held.
                        IList refToField = (Activator.CreateInstance(foundInfo.FieldType) as IList);

                        foreach (XmlElement listElement in fieldElement.ChildNodes)
                        {
                            if (IsSimpleStringSerializable(elementType))
                            {
                                string t = listElement.InnerText;

                                if (elementType.Equals(typeof(string)))
                                {
                                    refToField.Add( t );
                                }

                                if (elementType.Equals(typeof(int)))
                                {
                                    refToField.Add(int.Parse(t));
                                }

                                if (elementType.Equals(typeof(float)))
                                {
                                    refToField.Add(float.Parse(t));
                                }

                                if (elementType.Equals(typeof(double)))
                                {
                                    refToField.Add(double.Parse(t));
                                }

                                if (elementType.Equals(typeof(bool)))
                                {
                                    refToField.Add(bool.Parse(t));
                                }

                                if (elementType.IsEnum)
                                {
                                    refToField.Add( Enum.Parse(elementType, t));
                                }

                                if (elementType.Equals(typeof(Vector3)))
                                {
                                    refToField.Add(Vector3FromString(t));
                                }

                                if (elementType.Equals(typeof(Vector2)))
                                {
                                    refToField.Add(Vector2FromString(t));
                                }

                                if (elementType.Equals(typeof(Color)))
                                {
                                    refToField.Add(ColorFromString(t));
                                }
                            }
                            else
                            {
                                // Type.GetType receives only the short type name written by
                                // ToXmlElement. That finds types without a namespace in the
                                // calling assembly or mscorlib.
                                Type objectType = Type.GetType(listElement.Name);
                                object listObj = Activator.CreateInstance(objectType); // Create new instance of the field type.

                                FromXmlElement(listObj, listElement);

                                refToField.Add(listObj);
                            }
                        }

                        foundInfo.SetValue(obj, refToField); // Assign this field.
                    }
                }
            }
            else
            {
                // A nested element is matched by the field's declared type name, because
                // ToXmlElement names it after the value's type. An element named after a subclass
                // therefore matches no field and is skipped.
                string nodeName = fieldElement.Name;
                FieldInfo foundField = null;

                foreach (FieldInfo field in fields)
                {
                    string fieldName = field.FieldType.Name;

                    if (fieldName.Equals(nodeName) && !usedFields.Contains(field))
                    {
                        foundField = field;
                        break;
                    }
                }

                if (foundField != null)
                {
                    // A fresh instance, which needs a parameterless constructor, is filled
                    // recursively and then replaces the field's value.
                    object refToField = Activator.CreateInstance(foundField.FieldType); // Create new instance of the field type.

                    FromXmlElement(refToField, fieldElement);

                    foundField.SetValue(obj, refToField); // Assign this field.
                    usedFields.Add(foundField);
                }
            }
        }

        foreach (XmlAttribute att in element.Attributes)
        {
            string fieldName = att.Name;
            // Turns escaped less-than signs back into "<" and removes escaped carriage returns
            // before the text is parsed.
            string fieldValue = att.Value.Replace("&lt;", "<").Replace("&#xD;", string.Empty);

            // Logs values containing this marker text; loading itself is unaffected.
            if (fieldValue.Contains("tavern_shop"))
            {
                Debug.Log(fieldValue);
            }

            foreach (FieldInfo field in fields)
            {
                if (field.Name.Equals(fieldName))
                {
                    Type objectFieldType = field.FieldType;
                    // Vectors and colors are parsed from their ToString forms by the helpers
                    // below.
                    if (objectFieldType.Equals(typeof(Vector3)))
                    {
                        field.SetValue(obj, Vector3FromString(fieldValue));
                    }
                    else if (objectFieldType.Equals(typeof(Vector2)))
                    {
                        field.SetValue(obj, Vector2FromString(fieldValue));
                    }
                    else if (objectFieldType.Equals(typeof(Color)))
                    {
                        field.SetValue(obj, ColorFromString(fieldValue));
                    }
                    else
                    {
                        if (objectFieldType.IsEnum)
                        {
                            // A name that is not in the enum makes Enum.Parse throw, and that is
                            // not caught here.
                            field.SetValue(obj, Enum.Parse(objectFieldType, fieldValue));
                        }
                        else
                        {
                            try
                            {
                                // Other types, such as int, float, bool and string, go through
                                // Convert.ChangeType. A value that fails to convert is ignored and
                                // the field keeps its previous value.
                                field.SetValue(obj, Convert.ChangeType(fieldValue, field.FieldType));
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Loads the script data to a specific island based on the passed raw data.
    /// </summary>
    /// <param name="rawData"></param>
    public static void IslandDataFromOptimizedIslandData(string rawData)
    {
        // rawData is split on '/' with empty segments dropped. Segment 3 holds the pirate records
        // and segments from 8 on are tile records.
        BetterList<string> results = new BetterList<string>();
        string[] temp = rawData.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        int remainingCount = IslandGenerator.instance.RawIslandData.size - 1;
        for (int i = 0; i < temp.Length; i++)
            results.Add(temp[i]);

        IslandData newIsland = new IslandData();

        Debug.Log("[Island Generator] - Loading Defined map from memory");
        // Tile records start at index 8. Other segments are not read here, apart from index 3.
        for (int i = 8; i < results.size; i++)
        {
            // A tile record is comma-separated: X, Y, GridTop, GridBottom, Offset, then a sixth
            // part that is not read, then a seventh part that marks empty tiles. Any record with a
            // non-empty first part must have at least seven parts.
            string[] lItem = results[i].Split(',');
            if (lItem[0] != string.Empty)
            {
                bool cData = true;
                // A record whose seventh part is "empty" adds no tile.
                if (lItem[6].Length > 0)
                    if (lItem[6] == "empty") cData = false;

                if (cData)
                {
                    int X = int.Parse(lItem[0]);
                    int Y = int.Parse(lItem[1]);
                    Vector3 GridTop = STATE.instance.ConvertStringToV3(lItem[2]);
                    Vector3 GridBottom = STATE.instance.ConvertStringToV3(lItem[3]);
                    Vector3 Offset = STATE.instance.ConvertStringToV3(lItem[4]);

                    // Each loaded tile is created with both boolean flags false.
                    IslandTileData newIslandTileData = new IslandTileData(X, Y, GridTop, GridBottom, Offset, false, false);

                    newIsland.IslandTiles.Add(newIslandTileData);
                }
            }
        }

        if (results[3] != "empty")
        {
            // Cached ship positions are refreshed before any pirate is loaded.
            Engine.instance.OurShipDATA.RefreshCachedPositions();
            if (Engine.instance.UseTestingDebugLogs)
            {
                Debug.Log("IslandGenerator.cs -> GenerateIslandMemory() -> SpawnIslandPirates(true)");
            }

            //This will load our last known Pirate Details
            string[] loadedPirates = results[3].Split(new char[] { '?' }, StringSplitOptions.RemoveEmptyEntries);
            // Pirate records are separated by '?', and each is passed to STATE.instance.LoadPirate
            // together with "&".
            for (int i = 0; i < loadedPirates.Length; i++)
            {
                STATE.instance.LoadPirate(loadedPirates[i], "&");
            }
        }

        // The island is added only after all its tiles have been collected.
        IslandGenerator.instance.Islands.Add(newIsland);
    }

    /// <summary>
    /// Expects the Vector3.ToString form. For example, "(1.0, 2.5, 3.0)" has its first and last
    /// characters removed, is split on ',' and parses to (1, 2.5, 3); the spaces are allowed by
    /// float.Parse. Strings shorter than two characters log an error and give Vector3.zero. Fewer
    /// than three components throw.
    /// </summary>
    public static Vector3 Vector3FromString(string vectorString)
    {
        if (vectorString.Length < 2)
        {
            Debug.LogError("Failed to convert string to Vector3!");
            return Vector3.zero;
        }

        string parsedString = vectorString.Substring(1, vectorString.Length - 2);

        string[] sArray = parsedString.Split(',');

        float x = float.Parse(sArray[0], CultureInfo.InvariantCulture);
        float y = float.Parse(sArray[1], CultureInfo.InvariantCulture);
        float z = float.Parse(sArray[2], CultureInfo.InvariantCulture);

        Vector3 vector = new Vector3(x, y, z);

        return vector;
    }

    /// <summary>
    /// Same format with two components. There is no length guard, so a string shorter than two
    /// characters throws.
    /// </summary>
    public static Vector2 Vector2FromString(string vectorString)
    {
        string parsedString = vectorString.Substring(1, vectorString.Length - 2);

        string[] sArray = parsedString.Split(',');

        float x = float.Parse(sArray[0], CultureInfo.InvariantCulture);
        float y = float.Parse(sArray[1], CultureInfo.InvariantCulture);

        Vector2 vector = new Vector2(x, y);

        return vector;
    }

    /// <summary>
    /// Expects the Color.ToString form "RGBA(r, g, b, a)". Substring(5, length - 6) drops the
    /// five-character prefix and the closing parenthesis. For example, "RGBA(1.000, 0.500, 0.000,
    /// 1.000)" has length 32, giving start 5 and length 26, which yields "1.000, 0.500, 0.000,
    /// 1.000".
    /// </summary>
    public static Color ColorFromString(string colorString)
    {
        string parsedString = colorString.Substring(5, colorString.Length - 2 - 4);

        string[] sArray = parsedString.Split(',');

        float r = float.Parse(sArray[0], CultureInfo.InvariantCulture);
        float g = float.Parse(sArray[1], CultureInfo.InvariantCulture);
        float b = float.Parse(sArray[2], CultureInfo.InvariantCulture);
        float a = float.Parse(sArray[3], CultureInfo.InvariantCulture);

        Color color = new Color(r, g, b, a);

        return color;
    }

    /// <summary>
    /// Copies into a new instance of the same runtime type, which needs a parameterless
    /// constructor. RuntimeField members are skipped, except that list fields are copied anyway.
    /// Value types are copied by value and other references are shared.
    /// </summary>
    public static T Clone<T>(T other)
    {
        Type type = other.GetType();
        FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

        T result = (T)Activator.CreateInstance(type);

        foreach (FieldInfo field in fields)
        {
            string fieldName = field.Name;
            object fieldValue = field.GetValue(other);

            bool store = false;

            if (field.GetCustomAttributes(typeof(RuntimeField), false).Length == 0)
            {
                store = true;
            }

            if (typeof(IList).IsAssignableFrom(field.FieldType)) // Array or list
            {
                store = true;
            }

            if (!store) // If the field is runtime only then skip this member.
            {
                continue;
            }

            if (field.FieldType.IsPrimitive || field.FieldType.IsValueType || field.FieldType.IsEnum)
            {
                field.SetValue(result, fieldValue);
            }
            else if (typeof(IList).IsAssignableFrom(field.FieldType)) // Array or list
            {
                // A non-array list field must be generic here, because its first generic argument
                // is read.
                Type elementType = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType.GetGenericArguments()[0];

                // Arrays and lists of primitives, value types, enums or strings get new
                // containers. Lists of other element types are not assigned, so the clone keeps
                // what its constructor created.
                if (elementType.IsPrimitive || elementType.IsValueType || elementType.IsEnum || elementType == typeof(string))
                {
                    IList list = (field.GetValue(other) as IList);

                    if (field.FieldType.IsArray)
                    {
                        field.SetValue(result, ((Array)list).Clone());
                        continue;
                    }

                    IList listCopy = (Activator.CreateInstance(field.FieldType) as IList);

                    foreach (object listObj in list)
                    {
                        listCopy.Add(listObj);
                    }

                    field.SetValue(result, listCopy);
                }
            }
            else // String or other reference
            {
                field.SetValue(result, fieldValue);
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the launch velocity for a projectile fired at the given elevation angle to reach
    /// target under Physics.gravity. It uses the range formula v = sqrt(R·g / sin 2a), where the
    /// horizontal range R is adjusted by h / tan(a). For example, a target 10 units away at equal
    /// height with a 45° angle gives a speed of sqrt(10 × 9.81) ≈ 9.9 along a 45° direction. The
    /// angle must lie strictly between 0 and 90 degrees.
    /// </summary>
    public Vector3 BallisticVel(Transform origin, Transform target, float angle)
    {
        Vector3 dir = target.position - origin.transform.position;  // get target direction
        float h = dir.y;  // get height difference
        dir.y = 0;  // retain only the horizontal direction
        float dist = dir.magnitude;  // get horizontal distance
        float a = angle * Mathf.Deg2Rad;  // convert angle to radians
        dir.y = dist * Mathf.Tan(a);  // set dir to the elevation angle
        dist += h / Mathf.Tan(a);  // correct for small height differences
        // calculate the velocity magnitude
        float vel = Mathf.Sqrt(dist * Physics.gravity.magnitude / Mathf.Sin(2 * a));
        return vel * dir.normalized;
    }

    /// <summary>
    /// Application.dataPath is the data folder beside the executable on most players, and the
    /// Contents folder inside the .app bundle on macOS. So one Parent step gives the executable's
    /// folder, and two Parent steps on macOS give the folder that holds the bundle. If dataPath
    /// does not exist, the result is string.Empty.
    /// </summary>
    public static string GetExecutableDirectory()
    {
        string dataPath = Application.dataPath;
        DirectoryInfo parentDirInfo = new DirectoryInfo(dataPath);

        if (parentDirInfo.Exists)
        {
            if (Application.platform == RuntimePlatform.OSXPlayer)
            {
                return parentDirInfo.Parent.Parent.FullName;
            }
            else
            {
                return parentDirInfo.Parent.FullName;
            }
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Returns where num lies along min..max as an unclamped fraction. For example, num 15 with
    /// range 10..20 gives 0.5, and num 25 gives 1.5. When min equals max the division by zero gives
    /// infinity or NaN.
    /// </summary>
    public static float PrcBetween
    (
    float num,
    float min,
    float max
    )
    {
        float diff = max - min;
        float minNum = num - min;

        return (minNum / diff);
    }

    /// <summary>
    /// Inverse of PrcBetween, working in either direction; for example prc 0.25 with min 10 and max
    /// 20 gives 12.5. prc is not clamped, so values outside 0..1 extrapolate past the ends.
    /// </summary>
    public static float PrcValue
    (
    float prc,
    float min,
    float max
    )
    {
        // Get the actual diff regardless if its positive or negative
        float diff = Mathf.Abs(max - min);

        // if the min is greater than the max, then we reverse the diff value
        // -- > Min: 3 | Max: 2 | PRC = 0.5 == 2.5
        // -- = SO: 2.5 is halfway between 3 and 2
        if (min > max)
        {
            return min - (diff * prc);
        }
        else
        {
            return min + (diff * prc);
        }

    }

    /// <summary>
    /// Maps a value from one range onto another, clamping it to the first range. For example, 5 on
    /// 0..10 gives 0.5, which becomes 150 on 100..200. A value of 15 clamps to 1 and becomes 200,
    /// and a reversed second range 200..100 turns 0.2 into 180.
    /// </summary>
    public static float RemapValue
    (
    float scale1Value,
    float scale1Min,
    float scale1Max,

    float scale2Min,
    float scale2Max
    )
    {

        // A float value of 0 - 1 mapping the mid point for the scale1 min and max values
        float scale1Prc = Mathf.Clamp01(PrcBetween(scale1Value, scale1Min, scale1Max));

        // Plug the scale 1 prc value into the min - max values for scale 2 to get the "scale 2" value
        float scale2Value = PrcValue(scale1Prc, scale2Min, scale2Max);

        return scale2Value;

    }
}
