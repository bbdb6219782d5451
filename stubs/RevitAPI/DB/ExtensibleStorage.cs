// Stand-in for Revit's API (RevitAPI.dll): extensible storage. Schemas are registered
// process-wide (a static registry, as in Revit); entities are copied in and out of elements; map
// fields are returned as fresh Dictionary copies. Access levels are not enforced.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    /// <summary>A registered schema. Dispose does nothing (the schema stays registered and usable).</summary>
    public class Schema : IDisposable
    {
        private static readonly Dictionary<Guid, Schema> registry = new Dictionary<Guid, Schema>();

        private readonly List<Field> fields;

        internal Schema(SchemaBuilder builder)
        {
            GUID = builder.Guid;
            fields = builder.FieldBuilders.Select(x => new Field(this, x)).ToList();
        }

        public Guid GUID { get; }

        /// <summary>The registered schema with this GUID, or null.</summary>
        public static Schema Lookup(Guid guid)
        {
            lock (registry)
            {
                return registry.TryGetValue(guid, out Schema schema) ? schema : null;
            }
        }

        /// <summary>
        /// Unregisters the schema (Lookup returns null afterwards) and removes its entities from the
        /// elements of every document that has an open transaction; at least one must have one.
        /// A roll-back of that transaction restores both.
        /// </summary>
        public static void EraseSchemaAndAllEntities(Schema schema, bool overrideWriteAccessWithUserPermission)
        {
            if (schema is null)
            {
                throw new ArgumentNullException(nameof(schema));
            }
            List<Document> documents = Document.LiveDocuments().Where(x => x.IsModifiable).ToList();
            if (documents.Count == 0)
            {
                throw new InvalidOperationException("Attempt to modify the model outside of transaction.");
            }
            Guid guid = schema.GUID;
            lock (registry)
            {
                if (registry.TryGetValue(guid, out Schema registered))
                {
                    registry.Remove(guid);
                    documents[0].RecordChange(() =>
                    {
                        lock (registry)
                        {
                            registry[guid] = registered;
                        }
                    });
                }
            }
            foreach (Document document in documents)
            {
                foreach (Element element in document.AllElements)
                {
                    if (element.entities.ContainsKey(guid))
                    {
                        document.RecordEntryChange(element.entities, guid);
                        element.entities.Remove(guid);
                    }
                }
            }
        }

        /// <summary>The field with that name, or null.</summary>
        public Field GetField(string fieldName)
        {
            return fields.FirstOrDefault(x => x.FieldName == fieldName);
        }

        internal IList<Field> ListFields()
        {
            return fields.ToList();
        }

        public void Dispose()
        {
        }

        /// <summary>Registers the schema, or returns the one already registered under its GUID.</summary>
        internal static Schema Register(Schema schema)
        {
            lock (registry)
            {
                if (registry.TryGetValue(schema.GUID, out Schema registered))
                {
                    return registered;
                }
                registry.Add(schema.GUID, schema);
                return schema;
            }
        }
    }

    public class SchemaBuilder : IDisposable
    {
        public SchemaBuilder(Guid guid)
        {
            Guid = guid;
        }

        internal Guid Guid { get; }

        internal List<FieldBuilder> FieldBuilders { get; } = new List<FieldBuilder>();

        public SchemaBuilder SetReadAccessLevel(AccessLevel readAccessLevel)
        {
            return this;
        }

        public SchemaBuilder SetWriteAccessLevel(AccessLevel writeAccessLevel)
        {
            return this;
        }

        public SchemaBuilder SetApplicationGUID(Guid applicationGUID)
        {
            return this;
        }

        public SchemaBuilder SetVendorId(string vendorId)
        {
            return this;
        }

        public SchemaBuilder SetSchemaName(string schemaName)
        {
            return this;
        }

        public FieldBuilder AddSimpleField(string fieldName, Type fieldType)
        {
            return AddField(new FieldBuilder(fieldName, ContainerType.Simple, null, fieldType));
        }

        public FieldBuilder AddMapField(string fieldName, Type keyType, Type valueType)
        {
            return AddField(new FieldBuilder(fieldName, ContainerType.Map, keyType, valueType));
        }

        /// <summary>
        /// Registers the schema (Schema.Lookup finds it). Stand-in: when the GUID is already
        /// registered, the registered schema is returned (tests may run in parallel and build the
        /// same schema at once).
        /// </summary>
        public Schema Finish()
        {
            return Schema.Register(new Schema(this));
        }

        public void Dispose()
        {
        }

        private FieldBuilder AddField(FieldBuilder fieldBuilder)
        {
            if (FieldBuilders.Any(x => x.FieldName == fieldBuilder.FieldName))
            {
                throw new ArgumentException("A field named " + fieldBuilder.FieldName + " already exists.");
            }
            FieldBuilders.Add(fieldBuilder);
            return fieldBuilder;
        }
    }

    public class FieldBuilder
    {
        internal FieldBuilder(string fieldName, ContainerType containerType, Type keyType, Type valueType)
        {
            FieldName = fieldName;
            ContainerType = containerType;
            KeyType = keyType;
            ValueType = valueType;
        }

        internal string FieldName { get; }

        internal ContainerType ContainerType { get; }

        internal Type KeyType { get; }

        internal Type ValueType { get; }

        public FieldBuilder SetDocumentation(string documentation)
        {
            return this;
        }
    }

    public class Field
    {
        internal Field(Schema schema, FieldBuilder builder)
        {
            Schema = schema;
            FieldName = builder.FieldName;
            ContainerType = builder.ContainerType;
            KeyType = builder.KeyType;
            ValueType = builder.ValueType;
        }

        internal string FieldName { get; }

        public ContainerType ContainerType { get; }

        /// <summary>The key type of a map field; null otherwise.</summary>
        public Type KeyType { get; }

        public Type ValueType { get; }

        internal Schema Schema { get; }
    }

    /// <summary>
    /// Data of one schema. An Entity made with the parameterless constructor (or returned by
    /// GetEntity when the element holds none) is invalid. Fields never set read as 0, false, "" or
    /// an empty map.
    /// </summary>
    public class Entity
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal Entity()
        {
        }

        public Entity(Schema schema)
        {
            Schema = schema ?? throw new ArgumentNullException(nameof(schema));
        }

        internal Schema Schema { get; }

        public bool IsValid()
        {
            return Schema is not null;
        }

        /// <summary>
        /// The field's value. A map field gives a fresh Dictionary copy (so the result of
        /// Get&lt;IDictionary&lt;K, V&gt;&gt; can be cast to Dictionary&lt;K, V&gt;).
        /// </summary>
        public T Get<T>(Field field)
        {
            CheckField(field);
            values.TryGetValue(field.FieldName, out object value);
            switch (field.ContainerType)
            {
                case ContainerType.Map:
                    return (T)CopyMap(field, value as IDictionary);
                default:
                    if (value is null)
                    {
                        if (typeof(T) == typeof(string))
                        {
                            return (T)(object)string.Empty;
                        }
                        return default;
                    }
                    return (T)value;
            }
        }

        /// <summary>Sets the field's value (a map is copied).</summary>
        public void Set<T>(Field field, T value)
        {
            CheckField(field);
            switch (field.ContainerType)
            {
                case ContainerType.Map:
                    values[field.FieldName] = CopyMap(field, value as IDictionary ?? throw new ArgumentException("A map field takes an IDictionary."));
                    break;
                default:
                    if (value is not null && !field.ValueType.IsInstanceOfType(value))
                    {
                        throw new ArgumentException("The value's type does not match field " + field.FieldName + ".");
                    }
                    values[field.FieldName] = value;
                    break;
            }
        }

        internal Entity Copy()
        {
            var copy = Schema is null ? new Entity() : new Entity(Schema);
            foreach (Field field in Schema?.ListFields() ?? new List<Field>())
            {
                if (values.TryGetValue(field.FieldName, out object value))
                {
                    copy.values[field.FieldName] = field.ContainerType == ContainerType.Map ? CopyMap(field, (IDictionary)value) : value;
                }
            }
            return copy;
        }

        private void CheckField(Field field)
        {
            if (field is null)
            {
                throw new ArgumentNullException(nameof(field));
            }
            if (Schema is null)
            {
                throw new InvalidOperationException("The entity is not valid.");
            }
            if (field.Schema.GUID != Schema.GUID)
            {
                throw new ArgumentException("The field " + field.FieldName + " belongs to another schema.");
            }
        }

        private static object CopyMap(Field field, IDictionary source)
        {
            var copy = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(field.KeyType, field.ValueType));
            if (source is not null)
            {
                foreach (DictionaryEntry entry in source)
                {
                    copy.Add(entry.Key, entry.Value);
                }
            }
            return copy;
        }
    }

    public enum AccessLevel
    {
        Public = 1,
        Vendor = 2,
    }

    public enum ContainerType
    {
        Simple = 0,
        Array = 1,
        Map = 2,
    }

    /// <summary>Passes elements that hold an entity of the schema (live data of the open transaction included).</summary>
    public class ExtensibleStorageFilter : ElementFilter
    {
        private readonly Guid schemaGuid;

        public ExtensibleStorageFilter(Guid schemaGuid)
        {
            this.schemaGuid = schemaGuid;
        }

        internal override bool Passes(Element element)
        {
            return element.entities.ContainsKey(schemaGuid);
        }
    }
}
