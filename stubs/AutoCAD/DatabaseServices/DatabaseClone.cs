// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Database
    {
        /// <summary>
        /// Makes (or redefines) the block blockName from the model space of another database; the
        /// layers, linetypes, styles and blocks its entities use come along unless this database has
        /// records of those names already.
        /// </summary>
        public ObjectId Insert(string blockName, Database dataBase, bool preserveSourceDatabase)
        {
            // preserveSourceDatabase is never read in this stub, so the source database is handled
            // the same whether it is true or false, whereas AutoCAD takes false to mean the source
            // database may be changed by the insert.
            if (dataBase == null) throw new ArgumentNullException("dataBase");
            if (string.IsNullOrEmpty(blockName)) throw new Runtime.Exception(ErrorStatus.InvalidInput);
            BlockTable bt = BlockTableId.Target as BlockTable;
            BlockTableRecord srcMs = dataBase.ModelSpaceId.Target as BlockTableRecord;
            if (bt == null || srcMs == null) throw new Runtime.Exception(ErrorStatus.NoDatabase);

            BlockTableRecord target;
            ObjectId existing = bt.Find(blockName);
            if (!existing.IsNull)
            {
                target = (BlockTableRecord)existing.Target;
                target.SetOpenMode(OpenMode.ForWrite);
                foreach (ObjectId old in new List<ObjectId>(target.EntityIds))
                {
                    DBObject o = old.Target;
                    if (o != null && !o.IsErased) o.Erase();
                }
                target.EntityIds = new List<ObjectId>();
            }
            else
            {
                target = new BlockTableRecord { Name = blockName };
                bt.SetOpenMode(OpenMode.ForWrite);
                bt.Add(target);
            }

            IdMapping mapping = new IdMapping();
            Cloner cloner = new Cloner(dataBase, this, mapping);
            cloner.PreMap(srcMs.ObjectId, target.ObjectId);
            foreach (ObjectId id in srcMs) cloner.Map(id);
            cloner.Finish();
            target.CopyDynamicFrom(srcMs);
            return target.ObjectId;
        }

        /// <summary>Copies objects of this database into another database under ownerId.</summary>
        public void WblockCloneObjects(ObjectIdCollection identifiers, ObjectId id, IdMapping mapping,
            DuplicateRecordCloning cloning, bool deferTranslation)
        {
            // deferTranslation is never read in this stub: ids in the copies are always translated
            // before the call returns, whereas AutoCAD with true leaves that translation to a
            // later step.
            if (identifiers == null) throw new ArgumentNullException("identifiers");
            if (mapping == null) throw new ArgumentNullException("mapping");
            Database dest = id.Database;
            if (dest == null || id.Target == null) throw new Runtime.Exception(ErrorStatus.NullObjectId);
            Cloner cloner = new Cloner(this, dest, mapping);
            cloner.ClonePrimaries(identifiers, id, cloning);
            cloner.Finish();
        }

        /// <summary>Copies objects of this database under ownerId in the same database.</summary>
        public void DeepCloneObjects(ObjectIdCollection identifiers, ObjectId id, IdMapping mapping, bool deferXlation)
        {
            // deferXlation is never read in this stub: ids in the copies are always translated
            // before the call returns, whereas AutoCAD with true defers that translation.
            if (identifiers == null) throw new ArgumentNullException("identifiers");
            if (mapping == null) throw new ArgumentNullException("mapping");
            if (id.Database != this || id.Target == null) throw new Runtime.Exception(ErrorStatus.WrongObjectType);
            Cloner cloner = new Cloner(this, this, mapping);
            cloner.ClonePrimaries(identifiers, id, DuplicateRecordCloning.Ignore);
            cloner.Finish();
        }

        /// <summary>
        /// The copying behind Insert, WblockCloneObjects and DeepCloneObjects. An object is copied
        /// field by field; an id in its fields is translated: objects it owns are copied with it, a
        /// symbol table record is taken by name from the destination (or copied into it), entries of
        /// the named-objects dictionary likewise by key, and anything else stays as it is within one
        /// database or becomes Null in another.
        /// </summary>
        private sealed class Cloner
        {
            private readonly Database src;
            private readonly Database dest;
            private readonly IdMapping mapping;
            private readonly bool sameDb;
            private readonly HashSet<ObjectId> appendTargets = new HashSet<ObjectId>();
            private readonly List<DBObject> copies = new List<DBObject>();

            public Cloner(Database src, Database dest, IdMapping mapping)
            {
                this.src = src;
                this.dest = dest;
                this.mapping = mapping;
                sameDb = src == dest;
            }

            /// <summary>Maps a source container to an existing destination container that new copies are appended to.</summary>
            public void PreMap(ObjectId srcOwner, ObjectId destOwner)
            {
                if (!mapping.Contains(srcOwner)) mapping.Add(new IdPair(srcOwner, destOwner));
                appendTargets.Add(destOwner);
            }

            public void ClonePrimaries(ObjectIdCollection ids, ObjectId owner, DuplicateRecordCloning cloning)
            {
                DBObject ownerObj = owner.Target;
                foreach (ObjectId id in ids)
                {
                    DBObject o = id.Target;
                    // An entity handed the block table brings only its block's definition.
                    if (ownerObj is BlockTable && !(o is SymbolTableRecord))
                        o = (o as BlockReference)?.BlockTableRecord.Target;
                    if (o == null || mapping.Contains(o.ObjectId)) continue;
                    ObjectId destOwner = owner;
                    DBObject destOwnerObj = destOwner.Target;
                    destOwnerObj.SetOpenMode(OpenMode.ForWrite);

                    SymbolTableRecord rec = o as SymbolTableRecord;
                    SymbolTable table = destOwnerObj as SymbolTable;
                    if (rec != null && table != null)
                    {
                        ObjectId found = table.Find(rec.Name);
                        if (found == o.ObjectId) { mapping.Add(new IdPair(found, found)); continue; }
                        if (!found.IsNull)
                        {
                            if (cloning == DuplicateRecordCloning.Replace)
                            {
                                Replace(rec, (SymbolTableRecord)found.Target);
                                continue;
                            }
                            if (cloning == DuplicateRecordCloning.MangleName || cloning == DuplicateRecordCloning.XrefMangleName)
                            {
                                int n = 0;
                                while (table.Has("$" + n + "$" + rec.Name)) n++;
                                SymbolTableRecord copy = (SymbolTableRecord)Clone(o, destOwner, true);
                                copy.Name = "$" + n + "$" + rec.Name;
                                table.AppendRecordId(copy.ObjectId);
                                continue;
                            }
                            mapping.Add(new IdPair(o.ObjectId, found));
                            continue;
                        }
                    }
                    if (!o.OwnerId.IsNull && !mapping.Contains(o.OwnerId) && !(o is SymbolTableRecord))
                        PreMap(o.OwnerId, destOwner);
                    DBObject c = Clone(o, destOwner, true);
                    AppendTo(destOwnerObj, c, o);
                }
            }

            /// <summary>Replaces the contents of a destination record with those of a source record (same id, same name).</summary>
            private void Replace(SymbolTableRecord from, SymbolTableRecord into)
            {
                into.SetOpenMode(OpenMode.ForWrite);
                BlockTableRecord btr = into as BlockTableRecord;
                if (btr != null)
                    foreach (ObjectId old in new List<ObjectId>(btr.EntityIds))
                    {
                        DBObject o = old.Target;
                        if (o != null && !o.IsErased) o.Erase();
                    }
                mapping.Add(new IdPair(from.ObjectId, into.ObjectId));
                ObjectId owner = into.OwnerId;
                string name = into.Name;
                ObjectId layout = btr != null ? btr.LayoutId : ObjectId.Null;
                ObjectCopier.CopyFields(from, into, Map);
                into.OwnerId = owner;
                into.Name = name;
                if (btr != null) btr.LayoutId = layout;
                copies.Add(into);
            }

            private static void AppendTo(DBObject container, DBObject copy, DBObject source)
            {
                BlockTableRecord btr = container as BlockTableRecord;
                if (btr != null) { btr.AppendEntityId(copy.ObjectId); return; }
                SymbolTable table = container as SymbolTable;
                if (table != null) { table.AppendRecordId(copy.ObjectId); return; }
                DBDictionary dict = container as DBDictionary;
                if (dict != null)
                {
                    DBDictionary srcDict = source.OwnerId.Target as DBDictionary;
                    string key = srcDict != null ? srcDict.NameAt(source.ObjectId) : null;
                    if (key == null) key = "*A" + copy.handle.ToString("X");
                    dict.SetId(key, copy.ObjectId);
                }
            }

            /// <summary>A copy of o in the destination under destOwner (fields translated).</summary>
            private DBObject Clone(DBObject o, ObjectId destOwner, bool primary)
            {
                DBObject copy = (DBObject)ObjectCopier.NewInstance(o.GetType());
                long h = dest.ReserveHandle();
                ObjectId newId = new ObjectId(dest, h);
                mapping.Add(new IdPair(o.ObjectId, newId));
                ObjectCopier.CopyFields(o, copy, Map);
                dest.AddObject(copy, destOwner, h);
                copy.openMode = OpenMode.ForRead;
                copies.Add(copy);
                return copy;
            }

            /// <summary>The destination id for a source id (copying the object when it has to come along).</summary>
            public ObjectId Map(ObjectId id)
            {
                if (id.IsNull) return id;
                ObjectId mapped;
                if (mapping.TryGet(id, out mapped)) return mapped;
                if (id.Database != src) return sameDb ? id : ObjectId.Null;
                DBObject o = id.Target;
                if (o == null) return sameDb ? id : ObjectId.Null;

                SymbolTableRecord rec = o as SymbolTableRecord;
                if (rec != null)
                {
                    if (sameDb) return id;
                    ObjectId destTable = DestTableFor(o.OwnerId);
                    SymbolTable table = destTable.Target as SymbolTable;
                    if (table == null) return ObjectId.Null;
                    ObjectId found = table.Find(rec.Name);
                    if (!found.IsNull)
                    {
                        mapping.Add(new IdPair(id, found));
                        return found;
                    }
                    DBObject c = Clone(o, destTable, false);
                    table.AppendRecordId(c.ObjectId);
                    return c.ObjectId;
                }

                ObjectId destOwner;
                if (!o.OwnerId.IsNull && mapping.TryGet(o.OwnerId, out destOwner) && !destOwner.IsNull)
                {
                    DBObject c = Clone(o, destOwner, false);
                    if (appendTargets.Contains(destOwner)) AppendTo(destOwner.Target, c, o);
                    return c.ObjectId;
                }
                if (sameDb) return id;

                // An entry (at any depth) of the named-objects dictionary: the entry of the same key path.
                List<string> path = new List<string>();
                DBObject cur = o;
                while (cur != null)
                {
                    DBDictionary owner = cur.OwnerId.Target as DBDictionary;
                    if (owner == null) break;
                    string key = owner.NameAt(cur.ObjectId);
                    if (key == null) break;
                    path.Insert(0, key);
                    if (owner.ObjectId == src.NamedObjectsDictionaryId)
                    {
                        DBDictionary destDict = dest.NamedObjectsDictionaryId.Target as DBDictionary;
                        for (int i = 0; i < path.Count - 1 && destDict != null; i++)
                        {
                            if (!destDict.Contains(path[i]))
                            {
                                destDict.SetOpenMode(OpenMode.ForWrite);
                                destDict.SetAt(path[i], new DBDictionary());
                            }
                            destDict = destDict.GetAt(path[i]).Target as DBDictionary;
                        }
                        if (destDict == null) return ObjectId.Null;
                        string last = path[path.Count - 1];
                        if (destDict.Contains(last))
                        {
                            ObjectId existing = destDict.GetAt(last);
                            mapping.Add(new IdPair(id, existing));
                            return existing;
                        }
                        destDict.SetOpenMode(OpenMode.ForWrite);
                        DBObject c = Clone(o, destDict.ObjectId, false);
                        destDict.SetId(last, c.ObjectId);
                        return c.ObjectId;
                    }
                    cur = owner;
                }
                return ObjectId.Null;
            }

            /// <summary>The destination's table of the same kind as a source table.</summary>
            private ObjectId DestTableFor(ObjectId srcTable)
            {
                if (srcTable == src.BlockTableId) return dest.BlockTableId;
                if (srcTable == src.LayerTableId) return dest.LayerTableId;
                if (srcTable == src.LinetypeTableId) return dest.LinetypeTableId;
                if (srcTable == src.TextStyleTableId) return dest.TextStyleTableId;
                if (srcTable == src.RegAppTableId) return dest.RegAppTableId;
                if (srcTable == src.ViewTableId) return dest.ViewTableId;
                if (srcTable == src.DimStyleTableId) return dest.DimStyleTableId;
                return ObjectId.Null;
            }

            /// <summary>
            /// Entities name their layer and linetype: a copy in another database brings those
            /// records along when the destination lacks them; the linetypes of copied layers too.
            /// </summary>
            public void Finish()
            {
                if (sameDb) return;
                for (int i = 0; i < copies.Count; i++)
                {
                    Entity e = copies[i] as Entity;
                    if (e != null)
                    {
                        BringRecord(src.LayerTableId, dest.LayerTableId, e.Layer);
                        BringRecord(src.LinetypeTableId, dest.LinetypeTableId, e.Linetype);
                    }
                }
            }

            private void BringRecord(ObjectId srcTableId, ObjectId destTableId, string name)
            {
                SymbolTable srcTable = srcTableId.Target as SymbolTable;
                SymbolTable destTable = destTableId.Target as SymbolTable;
                if (srcTable == null || destTable == null || string.IsNullOrEmpty(name) || destTable.Has(name)) return;
                ObjectId srcId = srcTable.Find(name);
                if (srcId.IsNull) return;
                destTable.SetOpenMode(OpenMode.ForWrite);
                Map(srcId);
            }
        }
    }
}
