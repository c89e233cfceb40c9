using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace RalveDex.ElementUtils.ExtensibleStorageUtils
{
    public static partial class SchemaUtils
    {
        /// <summary>The schema with the GUID, made with one text field when it is not there yet.</summary>
        public static Schema GetOrCreateSchema(string schemaName, Guid guid, string fieldName, string documentation)
        {
            var schema = Schema.Lookup(guid);
            if (schema != null) return schema;
            var builder = new SchemaBuilder(guid).SetSchemaName(schemaName).SetDocumentation(documentation);
            builder.SetReadAccessLevel(AccessLevel.Public).SetWriteAccessLevel(AccessLevel.Public);
            builder.AddSimpleField(fieldName, typeof(string));
            return builder.Finish();
        }
    }
}

namespace RalveDex.ElementUtils.PersistanceUtils
{
    public static partial class DataStorageUtils
    {
        static DataStorage Find(Document doc, Schema schema) =>
            new FilteredElementCollector(doc).OfClass(typeof(DataStorage)).Cast<DataStorage>().FirstOrDefault(d => d.GetEntity(schema).IsValid());

        /// <summary>The schema's entity kept in the project's data storage; null when there is none.</summary>
        public static Entity GetSchemaEntity(Document doc, Schema schema) => Find(doc, schema)?.GetEntity(schema);

        public static void DeleteSchemaEntity(Document doc, Schema schema) => Find(doc, schema)?.DeleteEntity(schema);
    }
}
