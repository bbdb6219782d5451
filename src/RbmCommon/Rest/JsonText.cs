using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace RbmCommon.Rest
{
    /// <summary>
    /// The small JSON the REST client needs. Write turns any object into JSON: its public readable
    /// properties (names starting in lower case), lists as arrays, dictionaries as objects, enums
    /// by name and dates as ISO-8601 UTC. Read gives the members of a JSON object as an XElement.
    /// </summary>
    internal static class JsonText
    {
        private const int MaxDepth = 32;

        internal static string Write(object value)
        {
            StringBuilder builder = new StringBuilder();
            WriteValue(builder, value, 0);
            return builder.ToString();
        }

        /// <summary>
        /// Reads a JSON text; a member of an object is root.Element("name")?.Value.
        /// </summary>
        internal static XElement Read(string json)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(json ?? string.Empty);
            using (XmlDictionaryReader reader = JsonReaderWriterFactory.CreateJsonReader(bytes, XmlDictionaryReaderQuotas.Max))
            {
                return XElement.Load(reader);
            }
        }

        private static void WriteValue(StringBuilder builder, object value, int depth)
        {
            if (depth > MaxDepth)
            {
                throw new InvalidOperationException("The data is nested too deeply to be written as JSON.");
            }

            switch (value)
            {
                case null:
                    builder.Append("null");
                    break;
                case string text:
                    WriteString(builder, text);
                    break;
                case bool flag:
                    builder.Append(flag ? "true" : "false");
                    break;
                case Enum enumValue:
                    WriteString(builder, enumValue.ToString());
                    break;
                case DateTime date:
                    WriteString(builder, date.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture));
                    break;
                case double number:
                    builder.Append(double.IsNaN(number) || double.IsInfinity(number) ? "null" : number.ToString("R", CultureInfo.InvariantCulture));
                    break;
                case float number:
                    builder.Append(float.IsNaN(number) || float.IsInfinity(number) ? "null" : number.ToString("R", CultureInfo.InvariantCulture));
                    break;
                case int _:
                case long _:
                case short _:
                case byte _:
                case sbyte _:
                case uint _:
                case ulong _:
                case ushort _:
                case decimal _:
                    builder.Append(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
                    break;
                case IDictionary dictionary:
                    WriteDictionary(builder, dictionary, depth);
                    break;
                case IEnumerable items:
                    WriteArray(builder, items, depth);
                    break;
                default:
                    if (value.GetType().IsPrimitive || value is IFormattable)
                    {
                        WriteString(builder, Convert.ToString(value, CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        WriteObject(builder, value, depth);
                    }
                    break;
            }
        }

        private static void WriteDictionary(StringBuilder builder, IDictionary dictionary, int depth)
        {
            builder.Append('{');
            bool first = true;
            foreach (DictionaryEntry entry in dictionary)
            {
                if (!first)
                {
                    builder.Append(',');
                }
                first = false;
                WriteString(builder, Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                builder.Append(':');
                WriteValue(builder, entry.Value, depth + 1);
            }
            builder.Append('}');
        }

        private static void WriteArray(StringBuilder builder, IEnumerable items, int depth)
        {
            builder.Append('[');
            bool first = true;
            foreach (object item in items)
            {
                if (!first)
                {
                    builder.Append(',');
                }
                first = false;
                WriteValue(builder, item, depth + 1);
            }
            builder.Append(']');
        }

        private static void WriteObject(StringBuilder builder, object value, int depth)
        {
            builder.Append('{');
            bool first = true;
            foreach (PropertyInfo property in value.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0 || property.GetGetMethod() == null)
                {
                    continue;
                }
                if (!first)
                {
                    builder.Append(',');
                }
                first = false;
                WriteString(builder, char.ToLowerInvariant(property.Name[0]) + property.Name.Substring(1));
                builder.Append(':');
                WriteValue(builder, property.GetValue(value, null), depth + 1);
            }
            builder.Append('}');
        }

        private static void WriteString(StringBuilder builder, string text)
        {
            builder.Append('"');
            foreach (char character in text)
            {
                switch (character)
                {
                    case '"':
                        builder.Append("\\\"");
                        break;
                    case '\\':
                        builder.Append("\\\\");
                        break;
                    case '\n':
                        builder.Append("\\n");
                        break;
                    case '\r':
                        builder.Append("\\r");
                        break;
                    case '\t':
                        builder.Append("\\t");
                        break;
                    default:
                        if (character < ' ')
                        {
                            builder.Append("\\u").Append(((int)character).ToString("x4", CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            builder.Append(character);
                        }
                        break;
                }
            }
            builder.Append('"');
        }
    }
}
