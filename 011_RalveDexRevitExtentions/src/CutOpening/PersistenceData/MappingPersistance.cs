/*
 * Stores fire-damper mapping data, a MappingInfo, in a Revit document's extensible storage as one
 * XML string inside a single-field schema identified by a fixed GUID. Writing reuses the
 * DataStorage element that already carries an entity of this schema or creates a new one, then
 * replaces its entity with freshly serialized data. Reading fetches the schema entity and
 * deserializes the string, returning null on any failure. Writing and deleting change the
 * document, so the caller needs an open transaction.
 */
using System;
using RalveDex.ElementUtils;
using RalveDex.ElementUtils.ExtensibleStorageUtils;
using RalveDex.Utilities;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB;
using System.Xml.Serialization;
using RalveDex.Revit.Extentions.MappingUtilities.Persistance;
using RalveDex.Revit.Extentions.Utilities;
using RalveDex.ElementUtils.PersistanceUtils;

namespace RalveDex.Revit.Extentions.CutOpening.PersistenceData
{
    public class MappingPersistance
    {
        [XmlIgnore()]
        public static string Schema_Name = "CutOpeningDampersMappingDataSchema";
        [XmlIgnore()]
        public static string FieldName = "CutOpeningDampersMappingDataField";
        [XmlIgnore()]
        public static string Schema_Documentation = "Schema for fire dampers mapping with host element types";
        /// <summary>
        /// Lookups match on this GUID, so data written under a different GUID is not found by these
        /// methods.
        /// </summary>
        [XmlIgnore()]
        public static string Schema_GUID = "2DDA1726-52F5-4CA5-A34C-9BA9D5CC30C4";

        private MappingInfo _dampersMappingInfo;

        /// <summary>
        /// The getter creates an empty MappingInfo on first access, so it never returns null even
        /// after null is assigned.
        /// </summary>
        public MappingInfo DampersMappingInfo
        {
            get
            {
                if(_dampersMappingInfo == null)
                    _dampersMappingInfo = new MappingInfo();
                return _dampersMappingInfo;
            }
            set
            {
                _dampersMappingInfo = value;
            }
        }

        public MappingPersistance()
        {
        }
        public MappingPersistance(MappingInfo dampersMapingInfo)
        {
            this.DampersMappingInfo = dampersMapingInfo;
        }
        #region static members
        /// <summary>
        /// Returns null when no valid entity exists or when the stored string cannot be
        /// deserialized; exceptions are swallowed here.
        /// </summary>
        public static MappingInfo ReadDampertMappingInfoForDocument(Document doc)
        {
            try
            {
                Entity oExtEntity = GetSchemaEntity(doc);
                if (oExtEntity != null && oExtEntity.IsValid())
                {
                    return RalveDex.Utilities.SerializationUtils.Serializer.DeserializeXml(oExtEntity.Get<String>(MappingPersistance.FieldName).ToString(), typeof(MappingInfo)) as MappingInfo;
                }
            }
            catch { }
            return null;
        }
        public static Schema GetOrCreateSchema()
        {
            return SchemaUtils.GetOrCreateSchema(MappingPersistance.Schema_Name, new Guid(MappingPersistance.Schema_GUID), MappingPersistance.FieldName, MappingPersistance.Schema_Documentation);
        }
        /// <summary>
        /// Unlike the read path, this method does not catch exceptions, so a failure to create
        /// storage or to serialize reaches the caller.
        /// </summary>
        public static void WriteElementPairCollectionForDocument(Document doc, MappingInfo dampersMapingInfo)
        {
            DataStorage oDataStorage = GetSettingsDataStorage(doc);
            // Reusing an existing storage element keeps one DataStorage per document for this
            // schema instead of adding a new one on every save.
            if (oDataStorage == null)
            {
                oDataStorage = DataStorage.Create(doc);
            }
            Entity oExtEntity = new Entity(MappingPersistance.GetOrCreateSchema());
            oExtEntity.Set<String>(MappingPersistance.FieldName, RalveDex.Revit.Extentions.Utilities.Serializer.SerializeXml(dampersMapingInfo));
            // Setting an entity of the same schema replaces the previous one, so each write
            // overwrites the whole stored mapping.
            oDataStorage.SetEntity(oExtEntity);
        }

        /// <summary>
        /// Scans every DataStorage element and returns the first whose entity is valid and whose
        /// schema GUID matches, compared case-insensitively by lowercasing both strings; returns
        /// null if none match.
        /// </summary>
        private static DataStorage GetSettingsDataStorage(Document doc)
        {
            FilteredElementCollector oCol = new FilteredElementCollector(doc);
            FilteredElementCollector oDataStorageCol = oCol.OfClass(typeof(DataStorage));
            foreach (DataStorage oDataStorage in oDataStorageCol)
            {
                Entity oExtEntity = oDataStorage.GetEntity(MappingPersistance.GetOrCreateSchema());
                if (oExtEntity != null)
                {
                    if ((oExtEntity != null && oExtEntity.IsValid()) && String.Compare(oExtEntity.SchemaGUID.ToString().ToLower(), MappingPersistance.Schema_GUID.ToString().ToLower()) == 0)
                    {
                        return oDataStorage;
                    }
                }
            }
            return null;
        }

        public static Entity GetSchemaEntity(Document doc)
        {
            Schema oCutOpSchema = MappingPersistance.GetOrCreateSchema();

            // A null schema makes this return null, and DeleteSchema below does nothing in that
            // case.
            if (oCutOpSchema != null)
            {
                return DataStorageUtils.GetSchemaEntity(doc, oCutOpSchema);
            }
            return null;
        }

        public static void DeleteSchema(Document doc)
        {
            Schema oCutOpSchema = MappingPersistance.GetOrCreateSchema();

            if (oCutOpSchema != null)
            {
                DataStorageUtils.DeleteSchemaEntity(doc, oCutOpSchema);
            }
        }
        #endregion
    }

}
